/*
 * Defines how one kind of object is simulated: a behavior reports its object type and whether it
 * is supported, lists the IDs of objects it reads from, resets its per-object state and evaluates
 * one tick. The generic base narrows objects to a concrete type and derives dependencies from
 * input links. The unsupported variant does nothing and has no dependencies.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation;

internal interface ISimulationObjectBehavior
{
    PDMObjectType ObjectType { get; }

    bool IsSupported { get; }

    string UnsupportedReason { get; }

    IEnumerable<int> GetDependencies(PDMobjBaseClass obj, IReadOnlyDictionary<int, PDMobjBaseClass> objectsById);

    void Reset(PDMobjBaseClass obj, SimulationRuntimeStateStore runtime);

    void Evaluate(PDMobjBaseClass obj, SimulationTickContext context);
}

internal abstract class SimulationObjectBehavior<TObject> : ISimulationObjectBehavior
    where TObject : PDMobjBaseClass
{
    public abstract PDMObjectType ObjectType { get; }

    public virtual bool IsSupported => true;

    public virtual string UnsupportedReason => string.Empty;

    public virtual IEnumerable<int> GetDependencies(PDMobjBaseClass obj, IReadOnlyDictionary<int, PDMobjBaseClass> objectsById)
    {
        // A null input link list is treated as empty, so the object has no dependencies.
        foreach (InputLink inputLink in obj.getInputLinks() ?? new List<InputLink>())
        {
            int sourceId = inputLink.triggerSource?.SourceObjectID ?? 0;
            // Unconnected links (ID 0), links back to the object itself and IDs absent from the
            // map are skipped; a source linked twice is yielded twice.
            if (sourceId != 0 && sourceId != obj.ObjectID && objectsById.ContainsKey(sourceId))
                yield return sourceId;
        }
    }

    public virtual void Reset(PDMobjBaseClass obj, SimulationRuntimeStateStore runtime)
    {
    }

    public void Evaluate(PDMobjBaseClass obj, SimulationTickContext context)
    {
        // An object of another type is ignored without error.
        if (obj is TObject typed)
        {
            Evaluate(typed, context);
        }
    }

    protected abstract void Evaluate(TObject obj, SimulationTickContext context);
}

internal sealed class UnsupportedSimulationObjectBehavior : ISimulationObjectBehavior
{
    public UnsupportedSimulationObjectBehavior(PDMObjectType objectType)
    {
        ObjectType = objectType;
    }

    public PDMObjectType ObjectType { get; }

    public bool IsSupported => false;

    public string UnsupportedReason => $"{ObjectType} is not supported in the simulator yet";

    public IEnumerable<int> GetDependencies(PDMobjBaseClass obj, IReadOnlyDictionary<int, PDMobjBaseClass> objectsById)
    {
        return Enumerable.Empty<int>();
    }

    public void Reset(PDMobjBaseClass obj, SimulationRuntimeStateStore runtime)
    {
    }

    public void Evaluate(PDMobjBaseClass obj, SimulationTickContext context)
    {
    }
}
