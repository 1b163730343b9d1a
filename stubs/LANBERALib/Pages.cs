// Stand-in for LANBERALib, the vendor's page library: the page types that Core/MainFormEventHub.cs
// and Core/PageService.cs name. The program reads no member of them.
namespace LANBERALib
{
    /// <summary>A page of the designer, passed along when the shown page changes.</summary>
    public class MasterExpanderPage
    {
    }

    /// <summary>One runtime page of a design, as held in PageService.DcbPages.</summary>
    public class PageParameter
    {
    }
}
