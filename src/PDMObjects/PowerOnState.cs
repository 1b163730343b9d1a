/*
 * Power-on setting with two states, where Off is zero, the default.
 */
namespace EVLAZA.PDMObjects
{
    public enum PowerOnState
    {
        Off = 0,
        On = 1
    }
}
