/*
 * Holds the event hub given at construction, exposed read-only as Hub.
 */
namespace EVLAZA.Core
{
    public sealed class MainFormPresenter
    {
        public MainFormEventHub Hub { get; }
        public MainFormPresenter(MainFormEventHub hub) => Hub = hub;
    }
}
