/*
 * Kind of wired input, either analog (zero, the default) or digital.
 */
namespace EVLAZA.PDMObjects
{
    public enum WiredInputType
    {
        Analog = 0,
        Digital = 1,
    }
}
