/*
 * Reproduces the trigger input on slot 0 after DelayTimeMs. Each change of input is queued with an
 * age, and every entry is aged by each tick's DeltaMs. Entries whose age reaches the delay are
 * released in order, and the last one released becomes the output. State persists per object
 * across ticks.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimDelay : SimulationObjectBehavior<objDelay>
{
    /// <summary>
    /// When the queue is full, the oldest pending change is dropped to make room for a new one.
    /// </summary>
    private const int MaxQueueSize = 64;

    public override PDMObjectType ObjectType => PDMObjectType.Delay;

    protected override void Evaluate(objDelay obj, SimulationTickContext context)
    {
        var state = context.GetState<DelayState>(obj);
        var inputValue = context.ReadTriggerValue(obj.Trigger);

        if (!state.Initialised)
        {
            state.PreviousInput = inputValue;
            // The first input is queued as well, so the output follows it once the delay has
            // passed. Until then CurrentOutput stays 0.
            state.Entries.Enqueue(new DelayEntry(0, inputValue));
            state.Initialised = true;
        }

        if (inputValue != state.PreviousInput)
        {
            if (state.Entries.Count >= MaxQueueSize)
            {
                state.Entries.Dequeue();
            }

            state.Entries.Enqueue(new DelayEntry(0, inputValue));
            state.PreviousInput = inputValue;
        }

        var count = state.Entries.Count;
        // A new entry is aged on the same tick it is queued. Example: with DeltaMs 10 and
        // DelayTimeMs 30, a change queued at tick n reaches age 30 and is output at tick n+2.
        for (var i = 0; i < count; i++)
        {
            var entry = state.Entries.Dequeue();
            entry.AgeMs += context.DeltaMs;
            state.Entries.Enqueue(entry);
        }

        // Several entries can mature on one tick; only the newest of them is left as the output.
        while (state.Entries.Count > 0 && state.Entries.Peek().AgeMs >= obj.DelayTimeMs)
        {
            state.CurrentOutput = state.Entries.Dequeue().Value;
        }

        obj.UpdateRealTimeValue(0, state.CurrentOutput);
    }

    private sealed class DelayState
    {
        public bool Initialised;
        public float PreviousInput;
        public float CurrentOutput;
        public Queue<DelayEntry> Entries { get; } = new();
    }

    private sealed class DelayEntry
    {
        public DelayEntry(float ageMs, float value)
        {
            AgeMs = ageMs;
            Value = value;
        }

        public float AgeMs { get; set; }
        public float Value { get; }
    }
}
