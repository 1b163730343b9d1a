/*
 * Runs one simulation step over every PDM object and its children, in an order that puts each
 * object after the objects it depends on. Each object type's behavior comes from
 * SimulationBehaviorRegistry, which supplies its dependencies, reset and evaluation. All behaviors
 * share one runtime state store. Reset clears that store and zeroes every output link. Tick builds
 * a context holding the repository, stimuli, environment, runtime store and the CPU load measured
 * on the previous tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation;

public sealed class SimulationEngine
{
    private readonly PDMObjectRepository _repository;
    private readonly SimulationStimulusStore _stimuli;
    private readonly SimulationEnvironment _environment;
    /// <summary>
    /// Per-object runtime state shared across ticks. Only Reset clears it.
    /// </summary>
    private readonly SimulationRuntimeStateStore _runtime = new();
    /// <summary>
    /// Measured at the end of one tick and handed to the next tick's context, so behaviors see the
    /// load with a one-tick lag.
    /// </summary>
    private float _lastCpuLoadPercent;

    public SimulationEngine(
        PDMObjectRepository repository,
        SimulationStimulusStore stimuli,
        SimulationEnvironment environment)
    {
        _repository = repository;
        _stimuli = stimuli;
        _environment = environment;
    }

    public void Reset()
    {
        // Cleared before any behavior's Reset runs, so behaviors start from empty state.
        _runtime.Clear();
        foreach (var obj in GetSimulationObjects())
        {
            SimulationBehaviorRegistry.GetBehavior(obj.ObjectType).Reset(obj, _runtime);
            if (obj.OutputLinks != null)
            {
                foreach (var link in obj.OutputLinks)
                {
                    link.CurrentValue = 0f;
                }
            }
        }
    }

    public void Tick(TimeSpan elapsed)
    {
        // A tick shorter than 1 ms is treated as 1 ms, which also keeps the load division below
        // from dividing by zero.
        var elapsedMs = Math.Max(1f, (float)elapsed.TotalMilliseconds);
        var context = new SimulationTickContext(
            _repository,
            _stimuli,
            _environment,
            _runtime,
            elapsedMs,
            _lastCpuLoadPercent);
        var stopwatch = Stopwatch.StartNew();

        foreach (var obj in GetEvaluationOrder())
        {
            SimulationBehaviorRegistry.GetBehavior(obj.ObjectType).Evaluate(obj, context);
        }

        // Example: evaluation taking 2 ms of a 10 ms tick gives 20%. A slow tick is capped at 100.
        _lastCpuLoadPercent = Math.Min(
            100f,
            (float)stopwatch.Elapsed.TotalMilliseconds / elapsedMs * 100f);
    }

    public static bool IsSupportedObject(PDMObjectType objectType)
    {
        return SimulationBehaviorRegistry.IsSupported(objectType);
    }

    public static string GetUnsupportedReason(PDMObjectType objectType)
    {
        return SimulationBehaviorRegistry.GetUnsupportedReason(objectType);
    }

    /// <summary>
    /// Sorts the objects in repeated passes. Each pass adds every object whose dependencies have
    /// all been placed already. A dependency ID outside the object set never blocks. Objects left
    /// in a cycle, or that depend on themselves, are appended in list order after the passes stop.
    /// </summary>
    private IReadOnlyList<PDMobjBaseClass> GetEvaluationOrder()
    {
        var objects = GetSimulationObjects();
        // ToDictionary cannot hit a duplicate key here because GetSimulationObjects keeps only the
        // first object for each ID.
        var byId = objects.ToDictionary(o => o.ObjectID, o => o);
        var dependencies = objects.ToDictionary(
            o => o.ObjectID,
            o => GetDependencies(o, byId));
        var result = new List<PDMobjBaseClass>();
        var remaining = new HashSet<int>(objects.Select(o => o.ObjectID));

        bool changed;
        do
        {
            changed = false;
            foreach (var obj in objects.Where(o => remaining.Contains(o.ObjectID)))
            {
                if (!dependencies[obj.ObjectID].Any(remaining.Contains))
                {
                    result.Add(obj);
                    remaining.Remove(obj.ObjectID);
                    changed = true;
                }
            }
        }
        while (changed);

        // Evaluate any remaining objects deterministically so reset/tick remains bounded.
        foreach (var obj in objects.Where(o => remaining.Contains(o.ObjectID)))
        {
            result.Add(obj);
        }

        return result;
    }

    /// <summary>
    /// Turns the behavior's dependency IDs into a set, dropping repeats.
    /// </summary>
    private static HashSet<int> GetDependencies(
        PDMobjBaseClass obj,
        IReadOnlyDictionary<int, PDMobjBaseClass> byId)
    {
        return SimulationBehaviorRegistry.GetBehavior(obj.ObjectType)
            .GetDependencies(obj, byId)
            .ToHashSet();
    }

    /// <summary>
    /// Flattens the repository into a list of each object followed by its GetChildObjects results.
    /// An ID seen again is skipped.
    /// </summary>
    private List<PDMobjBaseClass> GetSimulationObjects()
    {
        var objects = new List<PDMobjBaseClass>();
        var seen = new HashSet<int>();

        void AddObject(PDMobjBaseClass obj)
        {
            if (seen.Add(obj.ObjectID))
            {
                objects.Add(obj);
            }
        }

        foreach (var obj in _repository.GetAll())
        {
            AddObject(obj);
            foreach (var child in obj.GetChildObjects())
            {
                AddObject(child);
            }
        }

        return objects;
    }
}
