/*
 * Holds lazily created per-object simulation state, keyed by object ID and state type, so
 * different state classes for one object never collide.
 */
namespace EVLAZA.Core.Simulation;

internal sealed class SimulationRuntimeStateStore
{
    private readonly Dictionary<(int ObjectId, Type StateType), object> _states = new();

    public TState Get<TState>(int objectId)
        where TState : class, new()
    {
        var key = (objectId, typeof(TState));
        if (!_states.TryGetValue(key, out var state))
        {
            state = new TState();
            _states[key] = state;
        }

        return (TState)state;
    }

    public void Clear()
    {
        // After clearing, Get hands out fresh instances.
        _states.Clear();
    }
}
