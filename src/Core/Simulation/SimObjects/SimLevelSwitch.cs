/*
 * Compares the input with Threshold using the configured mode and publishes 1 or 0 in slot 0.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimLevelSwitch : SimulationObjectBehavior<objLevelSwitch>
{
    public override PDMObjectType ObjectType => PDMObjectType.LevelSwitch;

    protected override void Evaluate(objLevelSwitch obj, SimulationTickContext context)
    {
        var inputValue = context.ReadTriggerValue(obj.InputSource);

        bool result = obj.Mode switch
        {
            objLevelSwitch.ComparisonMode.Above => inputValue > obj.Threshold,
            objLevelSwitch.ComparisonMode.Below => inputValue < obj.Threshold,
            objLevelSwitch.ComparisonMode.Equal => Math.Abs(inputValue - obj.Threshold) < 0.0001f,
            objLevelSwitch.ComparisonMode.GreaterOrEqual => inputValue >= obj.Threshold,
            objLevelSwitch.ComparisonMode.LessOrEqual => inputValue <= obj.Threshold,
            _ => false
        };

        obj.UpdateRealTimeValue(0, result ? 1f : 0f);
    }
}
