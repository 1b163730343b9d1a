/*
 * Simulates a timer object on each tick, keeping its progress in state that the context returns
 * for that object. Start, stop and reset triggers act only on rising edges, compared against the
 * previous tick's values. While the timer is running, time advances by the tick's DeltaMs
 * according to one of four modes. Each tick publishes four real-time values: the running flag, the
 * current time, the remaining time and the elapsed count.
 */
using System;
using System.Linq;

namespace EVLAZA.Core.Simulation.SimObjects
{
    internal sealed class SimTimer : SimulationObjectBehavior<PDMObjects.objTimer>
    {
        public override PDMObjects.PDMObjectType ObjectType => PDMObjects.PDMObjectType.Timer;

        /// <summary>
        /// Returned by context.GetState for each object, so the fields carry over from one tick to
        /// the next.
        /// </summary>
        private sealed class TimerState
        {
            public bool Initialised;
            public bool Running;
            public float CurrentMs;
            public int ElapsedCount;
            public bool PrevStart;
            public bool PrevStop;
            public bool PrevReset;
        }

        protected override void Evaluate(PDMObjects.objTimer obj, SimulationTickContext context)
        {
            var state = context.GetState<TimerState>(obj);
            // On the first tick, count-down modes start at ResetTimeMs and count-up modes start at
            // zero.
            if (!state.Initialised)
            {
                ResetTimerState(obj, state);
                state.Initialised = true;
            }

            bool startPressed = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.StartTriggerSource));
            bool stopPressed = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.StopTriggerSource));
            bool resetPressed = FirmwareSimulationHelpers.IsNonZero(context.ReadTriggerValue(obj.ResetTriggerSource));

            // Only rising edges act, so a trigger that stays high does not fire again. Stop is
            // checked after start, so stop wins when both rise on the same tick; reset changes
            // only the time and leaves Running as it is.
            if (startPressed && !state.PrevStart) state.Running = true;
            if (stopPressed && !state.PrevStop) state.Running = false;
            if (resetPressed && !state.PrevReset) ResetCurrentTime(obj, state);

            // Advancing comes after reset, so on a tick where a running timer is reset it has
            // already moved: CountUp with DeltaMs 100 shows 100, not 0.
            if (state.Running)
                AdvanceTimer(obj, state, context.DeltaMs);

            state.PrevStart = startPressed;
            state.PrevStop = stopPressed;
            state.PrevReset = resetPressed;

            // In count-down modes the current value is the time remaining; in count-up modes it is
            // ResetTimeMs minus current, so 1000 - 300 gives 700. Both are clamped at zero.
            float remainingMs = (obj.Mode == PDMObjects.objTimer.TimerMode.CountDown ||
                                 obj.Mode == PDMObjects.objTimer.TimerMode.CountDownLooping)
                ? Math.Max(0f, state.CurrentMs)
                : Math.Max(0f, obj.ResetTimeMs - state.CurrentMs);

            // Output slots are 0 for running as 1 or 0, 1 for current ms, 2 for remaining ms and 3
            // for elapsed count.
            obj.UpdateRealTimeValue(0, state.Running ? 1f : 0f);
            obj.UpdateRealTimeValue(1, state.CurrentMs);
            obj.UpdateRealTimeValue(2, remainingMs);
            obj.UpdateRealTimeValue(3, state.ElapsedCount);
        }

        /// <summary>
        /// Full reset, used only on the first tick: stops the timer, clears the count and reloads
        /// the start time.
        /// </summary>
        private static void ResetTimerState(PDMObjects.objTimer obj, TimerState state)
        {
            state.Running = false;
            state.ElapsedCount = 0;
            state.CurrentMs = (obj.Mode == PDMObjects.objTimer.TimerMode.CountDown ||
                               obj.Mode == PDMObjects.objTimer.TimerMode.CountDownLooping)
                ? obj.ResetTimeMs
                : 0f;
        }

        /// <summary>
        /// Reloads only the start time, keeping Running and ElapsedCount, so a reset trigger does
        /// not stop or zero the counter.
        /// </summary>
        private static void ResetCurrentTime(PDMObjects.objTimer obj, TimerState state)
        {
            state.CurrentMs = (obj.Mode == PDMObjects.objTimer.TimerMode.CountDown ||
                               obj.Mode == PDMObjects.objTimer.TimerMode.CountDownLooping)
                ? obj.ResetTimeMs
                : 0f;
        }

        /// <summary>
        /// At most one elapse is counted per tick, and any overshoot is dropped. For example,
        /// CountUpLooping with ResetTimeMs 1000 at 950 plus 100 goes to 0, not 50.
        /// </summary>
        private static void AdvanceTimer(PDMObjects.objTimer obj, TimerState state, float deltaMs)
        {
            switch (obj.Mode)
            {
                // Clamps at ResetTimeMs and stops; restarting without a reset moves past the limit
                // again on the next tick, adding another elapse and stopping once more.
                case PDMObjects.objTimer.TimerMode.CountUp:
                    state.CurrentMs += deltaMs;
                    if (state.CurrentMs >= obj.ResetTimeMs)
                    {
                        state.CurrentMs = obj.ResetTimeMs;
                        state.ElapsedCount += 1;
                        state.Running = false;
                    }
                    break;

                case PDMObjects.objTimer.TimerMode.CountUpLooping:
                    state.CurrentMs += deltaMs;
                    if (state.CurrentMs >= obj.ResetTimeMs)
                    {
                        state.CurrentMs = 0f;
                        state.ElapsedCount += 1;
                    }
                    break;

                // Clamps at zero and stops, so the remaining-time output reads 0 until a reset
                // reloads ResetTimeMs.
                case PDMObjects.objTimer.TimerMode.CountDown:
                    state.CurrentMs -= deltaMs;
                    if (state.CurrentMs <= 0f)
                    {
                        state.CurrentMs = 0f;
                        state.ElapsedCount += 1;
                        state.Running = false;
                    }
                    break;

                case PDMObjects.objTimer.TimerMode.CountDownLooping:
                    state.CurrentMs -= deltaMs;
                    if (state.CurrentMs <= 0f)
                    {
                        state.CurrentMs = obj.ResetTimeMs;
                        state.ElapsedCount += 1;
                    }
                    break;
            }
        }
    }
}
