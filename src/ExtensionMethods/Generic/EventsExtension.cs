/*
 * Raises an event's handlers one at a time, so that an exception in one handler is logged and the
 * remaining handlers still run. The obj receiver is never read; it only makes the methods callable
 * as extensions.
 */
using EVLAZA.Util.Log;
using System;
using System.Net.NetworkInformation;

namespace EVLAZA.ExtensionMethods.Generic
{
    public static class EventsExtension
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        public static void InvokeSafe(this object obj, Delegate ev, object sender, EventArgs data)
        {
            if (ev == null)
                return;
            // Walking the invocation list, rather than calling ev directly, is what isolates each
            // handler's exception from the rest.
            foreach (Delegate del in ev.GetInvocationList())
                try
                {
                    // DynamicInvoke wraps a handler's exception in TargetInvocationException, so
                    // the logged text shows that wrapper with the handler's exception inside it.
                    del?.DynamicInvoke(new object[] { sender, data });
                }
                catch (Exception ex)
                {
                    Logger.LogError($"{nameof(EventsExtension)}:{nameof(InvokeSafe)}:{ex.ToString()}");
                }
        }

        public static void InvokeSafe<T>(this object obj, EventHandler<T> ev, object sender, T data)
        {
            if (ev == null)
                return;
            foreach (EventHandler<T> del in ev.GetInvocationList())
                try
                {
                    del?.Invoke(sender, data);
                }
                catch (Exception ex)
                {
                    Logger.LogError($"{nameof(EventsExtension)}:{nameof(InvokeSafe)}<T>:{ex.ToString()}");
                }
        }
    }
}
