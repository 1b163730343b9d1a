/*
 * Header pin roles: unused, always-active ground, supply, ignition and CAN lines, or one of the
 * assignable output and input kinds.
 */
namespace EVLAZA.UI.VisualElements
{
    public enum HeaderPinCategory
    {
        Unused,
        AlwaysActive_Ground,
        AlwaysActive_Supply,
        AlwaysActive_Ignition,
        AlwaysActive_CAN,
        PowerOutput,
        DigitalInput,
        AnalogInput,
        FreqInput,
    }
}
