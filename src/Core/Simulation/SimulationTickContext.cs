/*
 * Passed to a behavior's Evaluate for one tick. It carries the object repository, stimuli,
 * environment, per-object runtime state, elapsed milliseconds and CPU load, and reads upstream
 * values through trigger links.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation;

internal sealed class SimulationTickContext
{
    public SimulationTickContext(
        PDMObjectRepository repository,
        SimulationStimulusStore stimuli,
        SimulationEnvironment environment,
        SimulationRuntimeStateStore runtime,
        float deltaMs,
        float cpuLoadPercent = 0f)
    {
        Repository = repository;
        Stimuli = stimuli;
        Environment = environment;
        Runtime = runtime;
        DeltaMs = deltaMs;
        CpuLoadPercent = cpuLoadPercent;
    }

    public PDMObjectRepository Repository { get; }

    public SimulationStimulusStore Stimuli { get; }

    public SimulationEnvironment Environment { get; }

    public SimulationRuntimeStateStore Runtime { get; }

    public float DeltaMs { get; }

    public float CpuLoadPercent { get; }

    /// <summary>
    /// State is keyed by the object's ID, so it persists across ticks until the runtime store is
    /// cleared.
    /// </summary>
    public TState GetState<TState>(PDMobjBaseClass obj)
        where TState : class, new()
    {
        return Runtime.Get<TState>(obj.ObjectID);
    }

    public bool IsHigh(TriggerSource triggerSource)
    {
        // A value of 0.5 or more counts as high.
        return ReadTriggerValue(triggerSource) >= 0.5f;
    }

    public float ReadTriggerValue(TriggerSource? triggerSource)
    {
        // An absent trigger or a source ID of 0 means unconnected and reads as 0.
        if (triggerSource == null || triggerSource.SourceObjectID == 0)
            return 0f;

        return ReadOutputValue(triggerSource.SourceObjectID, triggerSource.OutputLinkID);
    }

    public float ReadOutputValue(int sourceObjectId, int outputLinkId)
    {
        // If the repository yields no object or no value, the result is 0.
        return Repository.GetById(sourceObjectId)?.GetOutputValue(outputLinkId) ?? 0f;
    }
}
