/*
 * Simulates a blinker module in steps: each tick resolves the requested mode from the left, right
 * and hazard triggers, advances an on/off phase timer, and publishes lamp and status values.
 * Per-object state comes from the tick context, so the phase and the current mode carry over
 * between ticks. EvaluateRequestedState picks the mode and Evaluate handles mode changes, the
 * optional halving of blink times on low lamp current, and phase toggling. PublishOutputs then
 * combines the phase with the brake trigger into the six real-time values. Fault is never entered
 * here, but once the state holds it, trigger changes no longer move it.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimModuleBlinker : SimulationObjectBehavior<objModuleBlinker>
{
    public override PDMObjectType ObjectType => PDMObjectType.ModuleBlinker;

    protected override void Evaluate(objModuleBlinker obj, SimulationTickContext context)
    {
        // The state object is stored per module by the context, so timer and phase survive from
        // one tick to the next.
        var state = context.GetState<BlinkerState>(obj);
        var desiredState = EvaluateRequestedState(obj, context);

        // A mode change restarts the cycle in the off phase with a zeroed timer, so a new side
        // always begins dark. The Fault check makes Fault sticky against trigger changes.
        if (state.State != objModuleBlinker.OutputStates.Fault && desiredState != state.State)
        {
            state.State = desiredState;
            state.OutputsOn = false;
            state.PhaseTimerMs = 0f;
        }

        // Off and Fault still publish, so the brake override and the zeroed indicator values are
        // applied, but the phase timer is left untouched.
        if (state.State == objModuleBlinker.OutputStates.Off || state.State == objModuleBlinker.OutputStates.Fault)
        {
            PublishOutputs(obj, context, state);
            return;
        }

        float blinkTimeOn = obj.BlinkTimeOn;
        float blinkTimeOff = obj.BlinkTimeOff;

        float leftCurrent = context.ReadTriggerValue(obj.LeftCurSource);
        float rightCurrent = context.ReadTriggerValue(obj.RightCurSource);
        // Low current on a flashing side halves both phase lengths. For example, 0.5 s on and 0.5
        // s off become 0.25 s each. In hazard mode either side being low is enough.
        if (obj.FastOnFault)
        {
            bool lowCurrentFault = state.State switch
            {
                objModuleBlinker.OutputStates.LeftFlashing => leftCurrent < obj.TypicalLowTriggerAmps,
                objModuleBlinker.OutputStates.RightFlashing => rightCurrent < obj.TypicalLowTriggerAmps,
                objModuleBlinker.OutputStates.HazardsFlashing => leftCurrent < obj.TypicalLowTriggerAmps || rightCurrent < obj.TypicalLowTriggerAmps,
                _ => false
            };

            if (lowCurrentFault)
            {
                blinkTimeOn *= 0.5f;
                blinkTimeOff *= 0.5f;
            }
        }

        // On a toggle the timer resets to zero rather than keeping the overshoot, so each phase
        // lasts at least its duration, rounded up to the next tick.
        state.PhaseTimerMs += context.DeltaMs;
        float phaseDurationMs = MsFromSeconds(state.OutputsOn ? blinkTimeOn : blinkTimeOff);
        if (state.PhaseTimerMs >= phaseDurationMs)
        {
            state.OutputsOn = !state.OutputsOn;
            state.PhaseTimerMs = 0f;
        }

        PublishOutputs(obj, context, state);
    }

    /// <summary>
    /// Hazards win when the hazard trigger is set or when both sides are requested at once. A
    /// single side maps to its own mode, and no trigger gives Off.
    /// </summary>
    private static objModuleBlinker.OutputStates EvaluateRequestedState(objModuleBlinker obj, SimulationTickContext context)
    {
        bool leftTriggered = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.LeftTrigger));
        bool rightTriggered = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.RightTrigger));
        bool hazardTriggered = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.HazardTrigger));

        if (hazardTriggered || (leftTriggered && rightTriggered))
            return objModuleBlinker.OutputStates.HazardsFlashing;
        if (leftTriggered && !rightTriggered)
            return objModuleBlinker.OutputStates.LeftFlashing;
        if (rightTriggered && !leftTriggered)
            return objModuleBlinker.OutputStates.RightFlashing;

        return objModuleBlinker.OutputStates.Off;
    }

    /// <summary>
    /// Value 0 carries the mode as its integer. Values 1 and 2 are the left and right lamps
    /// including the brake override. Values 3 and 4 are the bare indicator phase without brake.
    /// Value 5 is the hazard lamp phase.
    /// </summary>
    private static void PublishOutputs(objModuleBlinker obj, SimulationTickContext context, BlinkerState state)
    {
        obj.UpdateRealTimeValue(0, (int)state.State);

        bool leftSideOutputs = state.State == objModuleBlinker.OutputStates.LeftFlashing ||
                               state.State == objModuleBlinker.OutputStates.HazardsFlashing;
        bool rightSideOutputs = state.State == objModuleBlinker.OutputStates.RightFlashing ||
                                state.State == objModuleBlinker.OutputStates.HazardsFlashing;
        bool hazardSideOutputs = state.State == objModuleBlinker.OutputStates.HazardsFlashing;

        bool brakeTriggered = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.BrakeTrigger));

        bool leftOutput = leftSideOutputs && state.OutputsOn;
        bool rightOutput = rightSideOutputs && state.OutputsOn;
        bool hazardLampsOutput = hazardSideOutputs && state.OutputsOn;

        // With the brake pressed outside hazard mode, the side not flashing is held steadily on.
        // In Off both sides are held on. In Fault none of these branches match, so the brake has
        // no effect.
        if (brakeTriggered && state.State != objModuleBlinker.OutputStates.HazardsFlashing)
        {
            if (state.State == objModuleBlinker.OutputStates.LeftFlashing)
            {
                rightOutput = true;
            }
            else if (state.State == objModuleBlinker.OutputStates.RightFlashing)
            {
                leftOutput = true;
            }
            else if (state.State == objModuleBlinker.OutputStates.Off)
            {
                leftOutput = true;
                rightOutput = true;
            }
        }

        obj.UpdateRealTimeValue(1, leftOutput ? 1f : 0f);
        obj.UpdateRealTimeValue(2, rightOutput ? 1f : 0f);

        obj.UpdateRealTimeValue(3, leftSideOutputs && state.OutputsOn ? 1f : 0f);
        obj.UpdateRealTimeValue(4, rightSideOutputs && state.OutputsOn ? 1f : 0f);

        obj.UpdateRealTimeValue(5, hazardLampsOutput ? 1f : 0f);
    }

    /// <summary>
    /// Rounds to the nearest whole millisecond by adding 0.5 before truncating, so 0.3333 s gives
    /// 333.8, which truncates to 333 ms.
    /// </summary>
    private static float MsFromSeconds(float seconds) => (uint)(seconds * 1000f + 0.5f);

    /// <summary>
    /// Holds the active mode, whether the lamps are in the on phase, and the milliseconds elapsed
    /// in the current phase.
    /// </summary>
    private sealed class BlinkerState
    {
        public objModuleBlinker.OutputStates State;
        public bool OutputsOn;
        public float PhaseTimerMs;
    }
}
