/*
 * Marks types that expose a TaskDispatcher, so other code can dispatch work through it.
 */
namespace EVLAZA.UI.Dispatcher;

public interface ITaskDispatchable
{
    public TaskDispatcher TaskDispatcher { get; }
}
