/*
 * Estimates an input frequency from a simulated pulse train. The configured frequency is turned
 * into pulses by carrying a phase across ticks. Pulses that come sooner than the filter time after
 * the last accepted pulse are ignored, and the frequency is taken from the gap to the last
 * accepted pulse. After 10 s without an accepted pulse the reading drops to 0.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimFreqInput : SimulationObjectBehavior<objFreqInput>
{
    public override PDMObjectType ObjectType => PDMObjectType.FreqInput;

    protected override void Evaluate(objFreqInput obj, SimulationTickContext context)
    {
        var state = context.GetState<FrequencyInputState>(obj);
        var stimulus = context.Stimuli.GetFrequencyInputStimulus(obj.ObjectID);
        // A zero, negative or non-finite tick length is replaced with 0.5 ms.
        var deltaMs = context.DeltaMs > 0f && !float.IsNaN(context.DeltaMs) && !float.IsInfinity(context.DeltaMs) ? context.DeltaMs : 0.5f;

        // FilterLevel is clamped to 0..100 and scaled to a minimum pulse gap of 0 to 50 ms.
        var configuredMs = Math.Max(0f, Math.Min(100f, obj.FilterLevel)) * 0.5f;

        if (stimulus.Mode != SimulationFrequencyInputStimulusMode.Pulsing || stimulus.FrequencyHz <= 0f)
        {
            AdvanceTimeoutOnly(state, deltaMs);
            obj.UpdateRealTimeValue(0, state.CurrentFrequencyHz);
            obj.UpdateRealTimeValue(1, state.TimeSinceLastPulseMs);
            return;
        }

        // Example: at 200 Hz the period is 5 ms. A filter gap of 10 ms (FilterLevel 20) rejects
        // every other pulse, so 100 Hz is reported.
        var periodMs = 1000f / stimulus.FrequencyHz;
        state.TimeSinceLastPulseMs += deltaMs;
        state.SignalPhaseMs += deltaMs;

        while (state.SignalPhaseMs >= periodMs && periodMs > 0)
        {
            state.SignalPhaseMs -= periodMs;

            // The pulse fell SignalPhaseMs before the end of this tick, so the gap is measured to
            // it, not to the tick; several pulses in one 50 ms tick then still give their rate.
            var gapMs = state.TimeSinceLastPulseMs - state.SignalPhaseMs;
            // A rejected pulse leaves TimeSinceLastPulseMs running, so the next accepted pulse is
            // measured from the last accepted one.
            if (gapMs >= configuredMs)
            {
                // The frequency comes from the time since the last accepted pulse.
                state.CurrentFrequencyHz = gapMs > 0 ? 1000f / gapMs : 0f;
                state.TimeSinceLastPulseMs = state.SignalPhaseMs;
            }
        }

        // Passing 0 applies only the 10 s cap, because the elapsed time was already added above.
        AdvanceTimeoutOnly(state, 0f);
        obj.UpdateRealTimeValue(0, state.CurrentFrequencyHz);
        obj.UpdateRealTimeValue(1, state.TimeSinceLastPulseMs);
    }

    /// <summary>
    /// Once the time since the last accepted pulse passes 10000 ms, the frequency is zeroed and the
    /// timer is held at 10000.
    /// </summary>
    private static void AdvanceTimeoutOnly(FrequencyInputState state, float deltaMs)
    {
        state.TimeSinceLastPulseMs += deltaMs;
        if (state.TimeSinceLastPulseMs > 10000f)
        {
            state.CurrentFrequencyHz = 0f;
            state.TimeSinceLastPulseMs = 10000f;
        }
    }

    private sealed class FrequencyInputState
    {
        public float TimeSinceLastPulseMs;
        public float CurrentFrequencyHz;
        public float SignalPhaseMs;
    }
}
