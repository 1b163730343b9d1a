/*
 * Bounds how long a caller waits on a task, either by a timeout or by a cancellation token,
 * without cancelling the task itself. WithTimeout races the task against a delay. The
 * WithCancellation overloads block a thread-pool thread on the task with the token, log any
 * failure and rethrow it to the awaiting caller.
 */
using EVLAZA.Util.Log;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EVLAZA.ExtensionMethods.Threading
{
    public static class TaskExtension
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        public static async Task<TResult> WithTimeout<TResult>(
            this Task<TResult> task, TimeSpan timeout)
        {
            var timeoutTask = Task.Delay(timeout);
            var resultTask = await Task.WhenAny(task, timeoutTask);
            // WhenAny returns whichever task finishes first. On timeout the original task keeps
            // running, and its later result or exception is not observed here.
            if (resultTask == timeoutTask) throw new TimeoutException();
            // Awaiting the finished task again yields its result or rethrows the task's own
            // exception.
            return await task;
        }
        public static async Task<TResult> WithCancellation<TResult>(this Task<TResult> task,
            CancellationToken cancelToken)
        {
            Exception exception = null;
            var result = await Task.Run(() =>
            {
                try
                {
                    // Wait throws OperationCanceledException when the token fires, and
                    // AggregateException when the task faults. A fault therefore reaches the
                    // second catch wrapped in an AggregateException.
                    task.Wait(cancelToken);
                    return task.Result;
                }
                catch (OperationCanceledException ex)
                {
                    Logger.LogError("{0}:{1}:Task wait canceled.", nameof(TaskExtension), nameof(WithCancellation));
                    exception = ex;
                    // This default result is discarded, because exception is set and rethrown
                    // after the Task.Run completes.
                    return default;
                }
                catch (Exception ex)
                {
                    Logger.LogError("{0}:{1}:Exception: {2}", nameof(TaskExtension), nameof(WithCancellation), ex.ToString());
                    exception = ex;
                    return default;
                }
            });
            if (exception != null)
            {
                // Rethrowing with "throw exception" resets the captured exception's stack trace to
                // this point.
                throw exception;
            }
            return result;
        }

        public static async Task WithCancellation(this Task task,
            CancellationToken cancelToken)
        {
            Exception exception = null;
            await Task.Run(() =>
            {
                try
                {
                    // Waits and logs the same way as the generic overload, but has no result to
                    // return.
                    task.Wait(cancelToken);
                }
                catch (OperationCanceledException ex)
                {
                    Logger.LogError("{0}:{1}:Task wait canceled.", nameof(TaskExtension), nameof(WithCancellation));
                    exception = ex;
                }
                catch (Exception ex)
                {
                    Logger.LogError("{0}:{1}:Exception: {2}", nameof(TaskExtension), nameof(WithCancellation), ex.ToString());
                    exception = ex;
                }
            });
            if (exception != null)
            {
                throw exception;
            }
        }
    }
}
