/*
 * Handle around a dispatched callback whose only operation is cancelling it.
 */
namespace EVLAZA.UI.Dispatcher
{
    public interface ISendOrPostCallbackWrapper
    {
        void Cancel();
    }
}
