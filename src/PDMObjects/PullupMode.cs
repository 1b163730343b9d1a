/*
 * Pull resistor setting for an input, where zero, the default, means no pull.
 */
namespace EVLAZA.PDMObjects
{
    public enum PullupMode
    {
        NoPullup = 0,
        PullUp = 1,
        PullDown = 2,
    }
}
