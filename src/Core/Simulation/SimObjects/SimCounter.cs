/*
 * Counts rising edges of the step-up and step-down triggers each tick, and returns to ResetValue
 * on a rising reset edge or when the count reaches ResetWhenValue. The count and the previous
 * trigger levels persist per object, so edge detection depends on ticks running in sequence.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimCounter : SimulationObjectBehavior<objCounter>
{
    public override PDMObjectType ObjectType => PDMObjectType.Counter;

    protected override void Evaluate(objCounter obj, SimulationTickContext context)
    {
        var state = context.GetState<CounterState>(obj);
        // The first evaluation seeds the count with ResetValue. The previous flags start false, so
        // a trigger that is already high on this tick counts as an edge.
        if (!state.Initialised)
        {
            state.Value = obj.ResetValue;
            state.Initialised = true;
        }

        var up = context.ReadTriggerValue(obj.StepUpTriggerSource);
        var down = context.ReadTriggerValue(obj.StepDownTriggerSource);
        var reset = context.ReadTriggerValue(obj.ResetTriggerSource);

        var upHigh = FirmwareSimulationHelpers.IsNonZero(up);
        var downHigh = FirmwareSimulationHelpers.IsNonZero(down);
        var resetHigh = FirmwareSimulationHelpers.IsNonZero(reset);

        // Up and down edges on the same tick cancel out. A reset edge is applied after both and
        // overrides them.
        if (upHigh && !state.PrevUp)
        {
            state.Value += 1;
        }

        if (downHigh && !state.PrevDown)
        {
            state.Value -= 1;
        }

        if (resetHigh && !state.PrevReset)
        {
            state.Value = obj.ResetValue;
        }

        // Example: with ResetValue 0 and ResetWhenValue 5, an up edge at 4 reaches 5 and is reset
        // to 0 on the same tick, so 5 is never published.
        if (state.Value == obj.ResetWhenValue)
        {
            state.Value = obj.ResetValue;
        }

        state.PrevUp = upHigh;
        state.PrevDown = downHigh;
        state.PrevReset = resetHigh;

        obj.UpdateRealTimeValue(0, state.Value);
    }

    private sealed class CounterState
    {
        public bool Initialised;
        public int Value;
        public bool PrevUp;
        public bool PrevDown;
        public bool PrevReset;
    }
}
