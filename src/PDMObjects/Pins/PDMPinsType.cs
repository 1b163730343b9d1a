/*
 * Pin kinds with explicit values, where Unknown is zero, the default.
 */
namespace EVLAZA.PDMObjects.Pins
{
    public enum PDMPinsType
    {
        Unknown = 0,
        PowerOutput = 1,
        AnalogInput = 2,
        NC = 3,
    }
}
