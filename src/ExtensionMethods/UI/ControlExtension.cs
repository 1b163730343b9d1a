/*
 * Runs code on a control's UI thread and skips it once the control is disposed or disposing. The
 * InvokeIfRequired overloads run the delegate synchronously and marshal through Invoke only when
 * called from another thread. InvokeAsync posts from a thread-pool task, so the caller never
 * waits.
 */
using EVLAZA.Util.Log;
using System;
using System.Windows.Forms;

namespace EVLAZA.ExtensionMethods.UI
{
    public static class ControlExtension
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        public static bool IsInFront(this Control control)
        {
            // Child index 0 is the front of the parent's z-order; a control with no parent counts
            // as not in front.
            return control.Parent != null && control.Parent.Controls.GetChildIndex(control) == 0;
        }

        /// <summary>
        /// Safe invoke: Usefull for events fired by not owner thread
        /// </summary>
        /// <param name="control">The UI control</param>
        /// <param name="del">The delegate to be invoked</param>
        public static void InvokeIfRequired(this Control control, Action del)
        {
            if (control != null)
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new MethodInvoker(() =>
                    {
                        // Disposal is checked again on the UI thread, because the control can be
                        // disposed between the InvokeRequired test and the moment the marshalled
                        // call runs.
                        if (!control.IsDisposed && !control.Disposing)
                        {
                            del();
                        }
                    }));
                }
                else
                {
                    if (!control.IsDisposed && !control.Disposing)
                    {
                        del();
                    }
                }
            }
        }

        public static T InvokeIfRequired<T>(this Control control, Func<T> del)
        {
            // Returns default(T) when the control is disposed or disposing, so callers cannot tell
            // that case from a real default result. Here control must be non-null, whereas the
            // Action overload returns quietly on null.
            T res = default(T);
            if (control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(() =>
                {
                    if (!control.IsDisposed && !control.Disposing)
                    {
                        res = del();
                    }
                }));
            }
            else
            {
                if (!control.IsDisposed && !control.Disposing)
                {
                    res = del();
                }
            }

            return res;
        }

        public static void InvokeAsync(this Control control, Action del)
        {
            System.Threading.Tasks.Task.Run(()
                =>
            {
                // Invoke blocks the pool thread, not the caller, until the UI thread runs the
                // delegate. Exceptions thrown there land in the Task.Run task, which nothing
                // awaits.
                control.Invoke(new MethodInvoker(() =>
                {
                    if (!control.IsDisposed && !control.Disposing)
                    {
                        del();
                    }
                }));
            });
        }
    }
}
