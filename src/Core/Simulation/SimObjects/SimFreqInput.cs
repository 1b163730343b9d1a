using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimFreqInput : SimulationObjectBehavior<objFreqInput>
{
    public override PDMObjectType ObjectType => PDMObjectType.FreqInput;

    protected override void Evaluate(objFreqInput obj, SimulationTickContext context)
    {
        var state = context.GetState<FrequencyInputState>(obj);
        var stimulus = context.Stimuli.GetFrequencyInputStimulus(obj.ObjectID);
        // A delta that is zero, negative or not finite is replaced by 0.5 ms.
        var deltaMs = context.DeltaMs > 0f && !float.IsNaN(context.DeltaMs) && !float.IsInfinity(context.DeltaMs) ? context.DeltaMs : 0.5f;

        // FilterLevel is clamped to 0..100 and halved, giving a minimum pulse gap of 0..50 ms.
        var configuredMs = Math.Max(0f, Math.Min(100f, obj.FilterLevel)) * 0.5f;

        if (stimulus.Mode != SimulationFrequencyInputStimulusMode.Pulsing || stimulus.FrequencyHz <= 0f)
        {
            // With no pulsing input the last frequency is held until 10 s without a pulse, and
            // then it reads 0.
            AdvanceTimeoutOnly(state, deltaMs);
            obj.UpdateRealTimeValue(0, state.CurrentFrequencyHz);
            obj.UpdateRealTimeValue(1, state.TimeSinceLastPulseMs);
            return;
        }

        // One period is counted per simulated pulse edge. Example: 50 Hz gives 20 ms.
        var periodMs = 1000f / stimulus.FrequencyHz;
        state.TimeSinceLastPulseMs += deltaMs;
        state.SignalPhaseMs += deltaMs;

        while (state.SignalPhaseMs >= periodMs && periodMs > 0)
        {
            state.SignalPhaseMs -= periodMs;

            // Pulses that come sooner than the filter gap are ignored, and the gap keeps growing
            // until a later pulse is accepted.
            if (state.TimeSinceLastPulseMs >= configuredMs)
            {
                // The frequency comes from the time since the last accepted pulse, so with 1 ms
                // ticks it is quantised to the tick.
                state.CurrentFrequencyHz = state.TimeSinceLastPulseMs > 0 ? 1000f / state.TimeSinceLastPulseMs : 0f;
                state.TimeSinceLastPulseMs = 0f;
            }
        }

        AdvanceTimeoutOnly(state, 0f);
        obj.UpdateRealTimeValue(0, state.CurrentFrequencyHz);
        obj.UpdateRealTimeValue(1, state.TimeSinceLastPulseMs);
    }

    /// <summary>
    /// Caps the pulse age at 10 s and zeroes the frequency when it passes that.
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
