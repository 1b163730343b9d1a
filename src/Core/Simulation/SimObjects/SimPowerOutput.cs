/*
 * Simulates a power output channel each tick. It decides from the trigger mode whether the channel
 * is requested on, derives a PWM duty with an optional linear soft-start ramp, and then checks the
 * ignition, accessory and battery-voltage conditions that force it off. When on, a load current is
 * computed from battery voltage, the stimulated load resistance and duty, and compared against an
 * inrush or fuse limit; repeated overcurrent intervals latch a fault. PowerOutputState carries
 * on-time, retry and ramp progress between ticks, ResetRuntimeState lets other objects clear the
 * retry and latch fields, and every outcome is published through WritePowerOutput.
 */
using EVLAZA.Core.Simulation;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimPowerOutput : SimulationObjectBehavior<objPowerOutput>
{
    private sealed class PowerOutputState
    {
        public float OnTimeMs;
        public int RetryCount;
        public float RetryMs;
        public bool FaultLatched;
        // Soft-start (ramp) state
        public bool SoftStartActive;
        public float SoftStartElapsedMs;
        public float SoftStartFromDuty;
        public float SoftStartToDuty;
        public float CurrentActualDuty;
    }

    public override PDMObjectType ObjectType => PDMObjectType.PowerOutput;

    /// <summary>
    /// Clears only the retry counters and the fault latch. On-time and ramp progress are kept.
    /// </summary>
    public static void ResetRuntimeState(objPowerOutput obj, SimulationRuntimeStateStore runtime)
    {
        var state = runtime.Get<PowerOutputState>(obj.ObjectID);
        state.RetryCount = 0;
        state.RetryMs = 0f;
        state.FaultLatched = false;
    }

    protected override void Evaluate(objPowerOutput obj, SimulationTickContext context)
    {
        var state = context.GetState<PowerOutputState>(obj);
        var triggerValue = context.ReadTriggerValue(obj.Trigger);
        var active = obj.TriggerMode == TriggerMode.AlwaysOn
            ? true
            : obj.TriggerMode == TriggerMode.AlwaysOff
                ? false
                : FirmwareSimulationHelpers.IsNonZero(triggerValue);
        // Duty is computed before the forced-off checks, so the soft-start state is updated on
        // every tick, including ticks where the output is forced off.
        var dutyPercent = CalculateDuty(obj, state, triggerValue, context.DeltaMs);
        // For PWM outputs the duty decides on or off, so a trigger that scales to 0 % counts as
        // off.
        var effectiveActive = obj.PWMType == PowerOutputType.PWM
            ? dutyPercent > 0f
            : active;

        // Forced-off paths publish zero current but keep the on-time and retry state unchanged.
        if (!context.Environment.IgnitionOn && !obj.AllowWithIgnOff)
        {
            WritePowerOutput(obj, 0f, objPowerOutput.OutputStates.Off, objPowerOutput.ErrorStates.ForcedOff, state);
            return;
        }

        // AllowWithIgnOff also permits operation while the accessory is off.
        if (!context.Environment.AccessoryOn && !obj.AllowInAccMode && !obj.AllowWithIgnOff)
        {
            WritePowerOutput(obj, 0f, objPowerOutput.OutputStates.Off, objPowerOutput.ErrorStates.ForcedOff, state);
            return;
        }

        if (context.Environment.BatteryVoltage > 20f)
        {
            WritePowerOutput(obj, 0f, objPowerOutput.OutputStates.Off, objPowerOutput.ErrorStates.ForcedOff, state);
            return;
        }

        // Turning the output off clears a latched fault here, as ResetRuntimeState also does. A
        // latched output that stays requested publishes Fault with zero current.
        if (!effectiveActive || state.FaultLatched)
        {
            if (!effectiveActive)
            {
                state.RetryCount = 0;
                state.RetryMs = 0f;
                state.FaultLatched = false;
                state.OnTimeMs = 0f;
                state.SoftStartActive = false;
                state.SoftStartElapsedMs = 0f;
                state.CurrentActualDuty = 0f;
            }

            WritePowerOutput(
                obj,
                0f,
                state.FaultLatched ? objPowerOutput.OutputStates.Fault : objPowerOutput.OutputStates.Off,
                state.FaultLatched ? objPowerOutput.ErrorStates.Overcurrent : objPowerOutput.ErrorStates.Normal,
                state);
            return;
        }

        var current = CalculateCurrent(context.Environment.BatteryVoltage, context.Stimuli.GetPowerOutputLoad(obj.ObjectID),
            obj.PWMType == PowerOutputType.PWM ? dutyPercent : 100f);
        // The inrush limit applies until OnTimeMs reaches InrushTimerMs. OnTimeMs only advances on
        // ticks without overcurrent, so an overcurrent during inrush keeps the inrush limit in
        // force.
        var overcurrentLimit = state.OnTimeMs < obj.InrushTimerMs ? obj.InrushLimit : obj.FuseCurrent;
        var overcurrent = current > overcurrentLimit;
        var underCurrent = current < obj.MinCurrent;

        if (overcurrent)
        {
            // Each RetryIntervalMs of overcurrent counts one retry, and the fault latches once the
            // count exceeds RetryAttempts. Example: 3 attempts, a 1000 ms interval and 100 ms
            // ticks latch on the 40th consecutive overcurrent tick.
            state.RetryMs += context.DeltaMs;
            if (state.RetryMs >= obj.RetryIntervalMs)
            {
                state.RetryMs = 0f;
                state.RetryCount++;
                if (state.RetryCount > obj.RetryAttempts)
                {
                    state.FaultLatched = true;
                }
            }

            // The computed overcurrent is still published on this tick. Once latched, zero current
            // is published from the next tick.
            WritePowerOutput(
                obj,
                current,
                state.FaultLatched ? objPowerOutput.OutputStates.Fault : objPowerOutput.OutputStates.OvercurrentRetryTimeout,
                objPowerOutput.ErrorStates.Overcurrent,
                state);
            return;
        }

        // A tick within the limit clears retry progress, so only consecutive overcurrent intervals
        // lead to a latch.
        state.RetryMs = 0f;
        state.RetryCount = 0;
        state.OnTimeMs += context.DeltaMs;

        var outputState = state.OnTimeMs < obj.InrushTimerMs
            ? objPowerOutput.OutputStates.InRushTmr
            : objPowerOutput.OutputStates.On;

        WritePowerOutput(
            obj,
            current,
            outputState,
            underCurrent ? objPowerOutput.ErrorStates.Undercurrent : objPowerOutput.ErrorStates.Normal,
            state);
    }

    private static float CalculateCurrent(float batteryVoltage, float loadOhms)
        => CalculateCurrent(batteryVoltage, loadOhms, 100f);

    private static float CalculateCurrent(float batteryVoltage, float loadOhms, float dutyPercent)
    {
        // An infinite load resistance models an open circuit with no current.
        if (float.IsPositiveInfinity(loadOhms))
        {
            return 0f;
        }

        // Duty is clamped to 0..100 % and the resistance is floored at 0.001 Ω, which keeps the
        // divisor above zero. Example: 12 V over 4 Ω at 50 % gives 1.5 A.
        var duty = Math.Max(0f, Math.Min(100f, dutyPercent)) / 100f;
        return (batteryVoltage / Math.Max(0.001f, loadOhms)) * duty;
    }

    private static float CalculateDuty(objPowerOutput obj, PowerOutputState state, float triggerValue, float elapsedMs)
    {
        // Non-PWM outputs are treated as 100 % duty and have their ramp state reset.
        if (obj.PWMType != PowerOutputType.PWM)
        {
            state.SoftStartActive = false;
            state.CurrentActualDuty = 0f;
            return 100f;
        }

        float targetDuty = obj.TriggerMode switch
        {
            TriggerMode.AlwaysOff => 0f,
            TriggerMode.AlwaysOn => obj.PWMDutyFixed,
            _ => CalculateTriggerDrivenDuty(triggerValue, obj.PWMMaxScale)
        };

        return CalculateRampedDuty(obj, state, targetDuty, elapsedMs);
    }

    private static float CalculateTriggerDrivenDuty(float inputValue, float maxScale)
    {
        // Example: input 2.5 with maxScale 5 gives 50 %. Negative input or a non-positive scale
        // gives 0, and input above the scale gives 100.
        if (inputValue < 0f || maxScale <= 0f)
        {
            return 0f;
        }

        if (inputValue > maxScale)
        {
            return 100f;
        }

        return inputValue * 100f / maxScale;
    }

    private static float CalculateRampedDuty(objPowerOutput obj, PowerOutputState state, float targetDuty, float elapsedMs)
    {
        // No soft-start configured – output immediately.
        if (!obj.SoftStart || obj.SoftStartDurationMs <= 0)
        {
            state.SoftStartActive = false;
            state.CurrentActualDuty = targetDuty;
            return targetDuty;
        }

        // Going to zero – snap off instantly (no soft-stop).
        if (targetDuty <= 0f)
        {
            state.SoftStartActive = false;
            state.SoftStartElapsedMs = 0f;
            state.CurrentActualDuty = 0f;
            return 0f;
        }

        // Transition to non-zero from off – start a new ramp.
        if (!state.SoftStartActive && state.CurrentActualDuty <= 0f)
        {
            // A ramp that starts from off always begins at 0 %.
            state.SoftStartActive = true;
            state.SoftStartElapsedMs = 0f;
            state.SoftStartFromDuty = 0f;
            state.SoftStartToDuty = targetDuty;
        }
        // Target changed mid-ramp – start a new ramp from current position.
        else if (state.SoftStartActive && Math.Abs(targetDuty - state.SoftStartToDuty) > 0.01f)
        {
            // Changes of 0.01 % or less are ignored, so tiny target changes do not restart the
            // ramp.
            state.SoftStartElapsedMs = 0f;
            state.SoftStartFromDuty = state.CurrentActualDuty;
            state.SoftStartToDuty = targetDuty;
        }

        // Hold at exact target if not ramping.
        if (!state.SoftStartActive)
        {
            // After a ramp has finished, later target changes apply at once without a new ramp.
            state.CurrentActualDuty = targetDuty;
            return targetDuty;
        }

        state.SoftStartElapsedMs += elapsedMs;
        var dutyRange     = state.SoftStartToDuty - state.SoftStartFromDuty;
        // Ramp time scales with the distance covered, so the slope is always 100 % per
        // SoftStartDurationMs. Example: 0 to 50 % with 1000 ms takes 500 ms, and after 100 ms the
        // duty is 10 %.
        var fullRangeDuration = Math.Abs(dutyRange) / 100f * obj.SoftStartDurationMs;

        // Ramps shorter than 1 ms jump straight to the target.
        if (fullRangeDuration < 1f)
        {
            state.SoftStartActive     = false;
            state.CurrentActualDuty = targetDuty;
            return targetDuty;
        }

        // A ramp toward a lower target works the same way, because dutyRange is then negative.
        var progress  = Math.Max(0f, Math.Min(1f, state.SoftStartElapsedMs / fullRangeDuration));
        var currentDuty = state.SoftStartFromDuty + progress * dutyRange;

        if (progress >= 1f)
        {
            state.SoftStartActive     = false;
            currentDuty             = state.SoftStartToDuty;
        }

        state.CurrentActualDuty = currentDuty;
        return currentDuty;
    }

    private static void WritePowerOutput(objPowerOutput obj,
        float current,
        objPowerOutput.OutputStates outputState,
        objPowerOutput.ErrorStates errorState,
        PowerOutputState state)
    {
        // SimStatusReporting and SimSystemStats read these slot indices with GetOutputValue, and
        // SimSystemStats overwrites slots 2 and 4 when clearing faults. On-time is published in
        // seconds.
        obj.UpdateRealTimeValue(0, current);
        obj.UpdateRealTimeValue(1, (int)outputState);
        obj.UpdateRealTimeValue(2, (int)errorState);
        obj.UpdateRealTimeValue(3, state.OnTimeMs / 1000f);
        obj.UpdateRealTimeValue(4, state.RetryCount);
    }
}
