/*
 * Simulates a wired digital input. The stimulus voltage is smoothed with an exponential filter and
 * compared with a trip level offset by hysteresis. The result is published as a momentary level, a
 * toggled latch or a rising-edge count, with the filtered voltage in slot 1. Filter, latch and
 * counter state persist per object across ticks.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimDigitalInput : SimulationObjectBehavior<objDigitalInput>
{
    public override PDMObjectType ObjectType => PDMObjectType.DigitalInput;

    protected override void Evaluate(objDigitalInput obj, SimulationTickContext context)
    {
        var inputVoltage = context.Stimuli.GetDigitalVoltage(obj.ObjectID);
        var state = context.GetState<DigitalInputState>(obj);

        if (!state.FilterInitialised)
        {
            // The filter is seeded with the first reading, so it does not ramp up from 0.
            state.FilteredVoltage = inputVoltage;
            state.FilterInitialised = true;
        }
        else
        {
            var alpha = FirmwareSimulationHelpers.ComputeWiredInputEmaAlpha(obj.FilterLevel);
            // Exponential moving average: a higher alpha follows the input faster. The alpha is
            // derived from FilterLevel by the shared helper.
            state.FilteredVoltage = (alpha * inputVoltage) + ((1f - alpha) * state.FilteredVoltage);
        }

        // Example: with TripLevel 5 and Hysteresis 0.5, the default going-high mode is true above
        // 5.5 and GoingLow is true below 4.5. Both modes are false between those bounds.
        var rawState = obj.TriggerDir switch
        {
            objDigitalInput.DigitalInputTriggerDir.GoingLow => state.FilteredVoltage < (obj.TripLevel - obj.Hysteresis),
            objDigitalInput.DigitalInputTriggerDir.Both =>
                state.FilteredVoltage > (obj.TripLevel + obj.Hysteresis) ||
                state.FilteredVoltage < (obj.TripLevel - obj.Hysteresis),
            _ => state.FilteredVoltage > (obj.TripLevel + obj.Hysteresis)
        };

        // Only a false-to-true transition counts, whatever the trigger direction.
        var rawChanged = rawState && !state.LastRawState;

        float publishedValue;
        switch (obj.Type)
        {
            case objDigitalInput.DigitalType.Toggle:
                if (rawChanged)
                {
                    state.LatchedState = !state.LatchedState;
                }

                publishedValue = state.LatchedState ? 1f : 0f;
                break;

            case objDigitalInput.DigitalType.Incrementer:
                if (rawChanged)
                {
                    state.IncrementCount++;
                    // A positive incResetVal wraps the count back to 0 when it is reached. Zero or
                    // less lets it grow without limit.
                    if (obj.incResetVal > 0 && state.IncrementCount >= obj.incResetVal)
                    {
                        state.IncrementCount = 0;
                    }
                }

                publishedValue = state.IncrementCount;
                break;

            case objDigitalInput.DigitalType.PushMomentary:
            default:
                publishedValue = rawState ? 1f : 0f;
                break;
        }

        obj.UpdateRealTimeValue(1, state.FilteredVoltage);
        obj.UpdateRealTimeValue(0, publishedValue);

        // Stored last, so the next tick's edge test compares against this tick's state.
        state.LastRawState = rawState;
    }

    private sealed class DigitalInputState
    {
        public bool FilterInitialised;
        public float FilteredVoltage;
        public bool LastRawState;
        public bool LatchedState;
        public int IncrementCount;
    }
}
