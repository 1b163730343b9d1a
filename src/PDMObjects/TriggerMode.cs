/*
 * Trigger behaviour: driven by the trigger, forced off or forced on, with trigger-driven as zero.
 */
namespace EVLAZA.PDMObjects
{
    public enum TriggerMode
    {
        TriggerDriven = 0,
        AlwaysOff = 1,
        AlwaysOn = 2,
    }
}
