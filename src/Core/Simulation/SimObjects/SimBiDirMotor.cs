/*
 * Simulates a two-direction motor driven through a direction relay, as a per-object state machine
 * kept in the runtime store. Each tick reads the forward, reverse, stop and enable triggers plus a
 * current value. It advances timers by the tick's elapsed milliseconds and moves between idle,
 * running, deadtime, stalled and fault states. The relay changes direction only at the end of a
 * deadtime, while the motor is off. The resulting state is written to seven output slots.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimBiDirMotor : SimulationObjectBehavior<objBiDirMotor>
{
    public override PDMObjectType ObjectType => PDMObjectType.BiDirMotor;

    protected override void Evaluate(objBiDirMotor obj, SimulationTickContext context)
    {
        var state = context.GetState<MotorState>(obj);
        bool relayOffIsFwd = obj.RelayPolarity == objBiDirMotor.DirectionPolarity.RelayOffIsForward;
        // On first use the relay direction is set to the one reached with the relay off, so the
        // relay starts de-energised.
        if (!state.Initialised)
        {
            state.CurrentRelayFwd = relayOffIsFwd;
            state.Initialised = true;
        }

        bool cmdFwd = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.CmdForward));
        bool cmdRev = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.CmdReverse));
        bool cmdStop = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.CmdStop));
        bool enable = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.Enable));
        float currentSense = context.ReadTriggerValue(obj.CurrentSense);

        // Swapping here means every later step sees the inverted commands.
        if (obj.InvertCommand)
            (cmdFwd, cmdRev) = (cmdRev, cmdFwd);

        // Losing enable or asserting stop overrides every state, including stalled and fault.
        // Timers and the stall flag are cleared, the motor is off, and the relay keeps its last
        // direction.
        if (!enable || cmdStop)
        {
            if (state.State != MotorRunState.Idle)
            {
                state.State = MotorRunState.Idle;
                state.RunTimerMs = 0;
                state.DeadtimeTimerMs = 0;
                state.StallTimerMs = 0;
                state.StallDetected = false;
            }
            WriteOutputs(obj, state, relayOffIsFwd, motorOn: false);
            return;
        }

        switch (state.State)
        {
            case MotorRunState.Idle:
                state.StallDetected = false;
                // If both directions are commanded, forward wins.
                if (cmdFwd || cmdRev)
                {
                    bool targetFwd = cmdFwd;
                    // Running in the relay's current direction starts at once. The other direction
                    // first goes through deadtime, so the relay can switch with the motor off.
                    if (targetFwd == state.CurrentRelayFwd)
                    {
                        state.State = targetFwd ? MotorRunState.RunningFwd : MotorRunState.RunningRev;
                        state.RunTimerMs = 0;
                        state.StallTimerMs = 0;
                    }
                    else
                    {
                        state.TargetFwd = targetFwd;
                        state.DeadtimeTimerMs = 0;
                        state.StallDetected = false;
                        state.State = MotorRunState.Deadtime;
                    }
                }
                break;

            case MotorRunState.RunningFwd:
            case MotorRunState.RunningRev:
            {
                bool runningFwd = state.State == MotorRunState.RunningFwd;
                state.RunTimerMs += context.DeltaMs;

                // A MaxRunTimeMs of 0 disables the limit. Exceeding it latches Fault, and the
                // break leaves the switch, skipping the stall and command handling below.
                if (obj.MaxRunTimeMs > 0 && state.RunTimerMs >= obj.MaxRunTimeMs)
                {
                    state.State = MotorRunState.Fault;
                    break;
                }

                // Current at or above the threshold must persist for StallTimeMs, and a single
                // tick below it restarts the count. For example, StallTimeMs 100 with 20 ms ticks
                // needs five consecutive high ticks.
                if (obj.EnableStallDetection && obj.StallCurrentThreshold > 0f)
                {
                    if (currentSense >= obj.StallCurrentThreshold)
                    {
                        state.StallTimerMs += context.DeltaMs;
                        if (state.StallTimerMs >= obj.StallTimeMs)
                        {
                            state.StallDetected = true;
                            // Reverse-on-stall takes precedence over auto-stop. With neither set,
                            // the motor keeps running with StallDetected raised.
                            if (obj.ReverseOnStall)
                            {
                                state.TargetFwd = !runningFwd;
                                state.DeadtimeTimerMs = 0;
                                state.State = MotorRunState.Deadtime;
                                break;
                            }
                            if (obj.AutoStopOnStall)
                            {
                                state.State = MotorRunState.Stalled;
                                break;
                            }
                        }
                    }
                    else
                    {
                        state.StallTimerMs = 0;
                    }
                }

                // If the opposite direction is requested, even together with the current one, and
                // reversing while running is allowed, the motor goes through deadtime. If
                // reversing is not allowed, it keeps running in its current direction.
                bool reqSameDir = runningFwd ? cmdFwd : cmdRev;
                bool reqOppDir = runningFwd ? cmdRev : cmdFwd;

                if (!reqSameDir && !reqOppDir)
                {
                    state.State = MotorRunState.Idle;
                    state.RunTimerMs = 0;
                    state.StallTimerMs = 0;
                }
                else if (reqOppDir && obj.AllowReverseWhileRunning)
                {
                    state.TargetFwd = !runningFwd;
                    state.DeadtimeTimerMs = 0;
                    state.StallDetected = false;
                    state.State = MotorRunState.Deadtime;
                }
                break;
            }

            // Direction commands are not read during deadtime; only disable or stop can interrupt
            // it.
            case MotorRunState.Deadtime:
                state.DeadtimeTimerMs += context.DeltaMs;
                // For example, DirectionChangeDeadtimeMs 100 with 20 ms ticks flips the relay on
                // the fifth tick.
                if (state.DeadtimeTimerMs >= obj.DirectionChangeDeadtimeMs)
                {
                    state.CurrentRelayFwd = state.TargetFwd;
                    // After a stall reversal the motor runs the other way for one deadtime period,
                    // then stops as Stalled.
                    if (state.StallDetected && obj.ReverseOnStall)
                    {
                        state.ReverseFromStallTimerMs = 0;
                        state.State = MotorRunState.ReversingFromStall;
                    }
                    else
                    {
                        state.State = state.TargetFwd ? MotorRunState.RunningFwd : MotorRunState.RunningRev;
                        state.RunTimerMs = 0;
                        state.StallTimerMs = 0;
                    }
                }
                break;

            case MotorRunState.ReversingFromStall:
                state.ReverseFromStallTimerMs += context.DeltaMs;
                if (state.ReverseFromStallTimerMs >= obj.DirectionChangeDeadtimeMs)
                    state.State = MotorRunState.Stalled;
                break;

            // Stalled and Fault stay latched until both direction commands are released, so a held
            // command cannot restart the motor.
            case MotorRunState.Stalled:
                if (!cmdFwd && !cmdRev)
                {
                    state.State = MotorRunState.Idle;
                    state.StallDetected = false;
                    state.StallTimerMs = 0;
                }
                break;

            case MotorRunState.Fault:
                if (!cmdFwd && !cmdRev)
                {
                    state.State = MotorRunState.Idle;
                    state.RunTimerMs = 0;
                    state.StallTimerMs = 0;
                }
                break;
        }

        // The motor is driven while running and during the timed reverse after a stall, but not
        // during deadtime.
        bool motorOn = state.State is MotorRunState.RunningFwd or MotorRunState.RunningRev or MotorRunState.ReversingFromStall;
        WriteOutputs(obj, state, relayOffIsFwd, motorOn);
    }

    private static void WriteOutputs(objBiDirMotor obj, MotorState state, bool relayOffIsFwd, bool motorOn)
    {
        // Slots 0 and 2 both carry motor-on. Slot 1 is the relay coil, energised when the current
        // direction differs from the relay-off direction. Slots 3 and 4 show direction only while
        // the motor is on, and slots 5 and 6 are the stall and fault flags.
        obj.UpdateRealTimeValue(0, motorOn ? 1f : 0f);
        bool relayOn = state.CurrentRelayFwd != relayOffIsFwd;
        obj.UpdateRealTimeValue(1, relayOn ? 1f : 0f);
        obj.UpdateRealTimeValue(2, motorOn ? 1f : 0f);
        obj.UpdateRealTimeValue(3, motorOn && state.CurrentRelayFwd ? 1f : 0f);
        obj.UpdateRealTimeValue(4, motorOn && !state.CurrentRelayFwd ? 1f : 0f);
        obj.UpdateRealTimeValue(5, state.StallDetected ? 1f : 0f);
        obj.UpdateRealTimeValue(6, state.State == MotorRunState.Fault ? 1f : 0f);
    }

    private sealed class MotorState
    {
        public bool Initialised;
        public MotorRunState State;
        public float DeadtimeTimerMs;
        public float RunTimerMs;
        public float StallTimerMs;
        public float ReverseFromStallTimerMs;
        /// <summary>
        /// CurrentRelayFwd is overwritten on the first Evaluate, and TargetFwd is always set before
        /// a deadtime reads it.
        /// </summary>
        public bool TargetFwd = true;
        public bool CurrentRelayFwd = true;
        public bool StallDetected;
    }

    private enum MotorRunState
    {
        Idle,
        RunningFwd,
        RunningRev,
        Deadtime,
        Stalled,
        ReversingFromStall,
        Fault,
    }
}
