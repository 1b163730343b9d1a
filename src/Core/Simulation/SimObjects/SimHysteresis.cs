/*
 * Latches a boolean that turns on when the input reaches RisingThreshold for RisingDelayMs, and
 * turns off when it drops to FallingThreshold for FallingDelayMs. The on/off state, the pending
 * timers and the time since the last change persist per object. The output in slot 0 may be
 * inverted, and slot 1 holds the time since the last change.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimHysteresis : SimulationObjectBehavior<objHysteresis>
{
    public override PDMObjectType ObjectType => PDMObjectType.Hysteresis;

    protected override void Evaluate(objHysteresis obj, SimulationTickContext context)
    {
        var state = context.GetState<HysteresisState>(obj);
        if (!state.Initialised)
        {
            state.State = obj.InitialState;
            state.Initialised = true;
        }

        var inputValue = context.ReadTriggerValue(obj.Input);

        if (!state.State)
        {
            if (inputValue >= obj.RisingThreshold)
            {
                if (!state.PendingOn)
                {
                    // The delay is loaded on the first qualifying tick and counted down from the
                    // next. Example: with RisingDelayMs 100 and DeltaMs 50 it reads 100, 50, 0,
                    // and the state turns on at the third tick. A delay of 0 turns it on at once.
                    state.OnDelayRemainingMs = Math.Max(0, obj.RisingDelayMs);
                    state.PendingOn = true;
                }
                else
                {
                    state.OnDelayRemainingMs = Math.Max(0, state.OnDelayRemainingMs - context.DeltaMs);
                }

                state.PendingOff = false;
                state.OffDelayRemainingMs = 0;

                if (state.OnDelayRemainingMs <= 0)
                {
                    state.State = true;
                    state.PendingOn = false;
                    state.LastChangeMs = 0;
                }
            }
            else
            {
                // Dropping below the rising threshold cancels a pending turn-on, so the full delay
                // restarts next time.
                state.PendingOn = false;
                state.OnDelayRemainingMs = 0;
            }
        }
        else if (inputValue <= obj.FallingThreshold)
        {
            if (!state.PendingOff)
            {
                state.OffDelayRemainingMs = Math.Max(0, obj.FallingDelayMs);
                state.PendingOff = true;
            }
            else
            {
                state.OffDelayRemainingMs = Math.Max(0, state.OffDelayRemainingMs - context.DeltaMs);
            }

            state.PendingOn = false;
            state.OnDelayRemainingMs = 0;

            if (state.OffDelayRemainingMs <= 0)
            {
                state.State = false;
                state.PendingOff = false;
                state.LastChangeMs = 0;
            }
        }
        else
        {
            // While on, an input between the thresholds cancels a pending turn-off.
            state.PendingOff = false;
            state.OffDelayRemainingMs = 0;
        }

        // Added after any reset to 0, so slot 1 shows one DeltaMs on the tick the state changes.
        state.LastChangeMs += context.DeltaMs;

        // Inversion applies only to the published value; thresholds act on the uninverted state.
        var output = obj.InvertOutput ? !state.State : state.State;
        obj.UpdateRealTimeValue(0, output ? 1f : 0f);
        obj.UpdateRealTimeValue(1, state.LastChangeMs);
    }

    private sealed class HysteresisState
    {
        public bool Initialised;
        public bool State;
        public bool PendingOn;
        public bool PendingOff;
        public float OnDelayRemainingMs;
        public float OffDelayRemainingMs;
        public float LastChangeMs;
    }
}
