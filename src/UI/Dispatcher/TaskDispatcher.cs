/*
 * Queues callbacks from any thread and runs them one at a time on a SynchronizationContext. A long
 * running task sleeps on a shared lock until a timer pulses it each period. It then drains the
 * pending list, calling Send for each wrapper, which blocks until that callback has run. Recurrent
 * wrappers are parked after they run and put back on the next tick, so each gets at most one run
 * per period. Wrappers compare equal by Target, the caller's delegate, so scheduling the same
 * delegate again replaces its pending entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Threading;
using Timer = System.Threading.Timer;
using System.Threading.Tasks;
using EVLAZA.Util.Log;

namespace EVLAZA.UI.Dispatcher
{
	/// <summary>
	/// One scheduled callback plus the key used to find it again: Target holds the delegate the
	/// caller passed, and Callback is the lambda that binds its parameters.
	/// </summary>
	internal class SendOrPostCallbackWrapper : ISendOrPostCallbackWrapper
	{

		#region Member Variables

		public TaskDispatcher Dispatcher { get; set; }
		public SendOrPostCallback Callback { get; private set; }
		public object Target { get; set; }
		public bool Recurrent { get; private set; }

		#endregion // Member Variables

		#region Constructor / Destructor

		public SendOrPostCallbackWrapper(TaskDispatcher dispatcher, SendOrPostCallback callback, object target, bool recurrent)
		{
			this.Dispatcher = dispatcher;
			this.Callback = callback;
			this.Target = target;
			this.Recurrent = recurrent;
		}

		#endregion // Constructor / Destructor

		#region Methods

		/// <summary>
		/// Hashing and equality both go through Target only, so List.IndexOf and Remove treat two
		/// wrappers for the same delegate as one entry, whatever their parameters or recurrence.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Target.GetHashCode(); 
		}


		/// <summary>
		/// When compared with something that is not a wrapper, the object is matched against Target
		/// directly.
		/// </summary>
		public override bool Equals(object obj)
		{
			SendOrPostCallbackWrapper other = obj as SendOrPostCallbackWrapper;
			if (other != null)
			{
				return this.Target.Equals(other.Target);               
			}
			else
			{
				return this.Target.Equals(obj); 
			}

		}


		/// <summary>
		/// Removes this entry from both the pending list and the parked recurrent list; a callback
		/// already taken for execution still runs.
		/// </summary>
		public void Cancel()
		{
			this.Dispatcher.Remove(this);
		}

		#endregion // Methods

	}

	public class TaskDispatcher : IDisposable
	{
		protected static ILogger Logger = LogRepository.Instance["Core"];

		#region Member Variables
		/// <summary>
		/// Guards both lists and IsRunning, and is also the monitor the timer pulses and the
		/// refresh task waits on.
		/// </summary>
		object Lock = new object();
		bool disposedValue;
		/// <summary>
		/// Callbacks waiting to run, in insertion order; equal wrappers share one slot.
		/// </summary>
		List<SendOrPostCallbackWrapper> RefreshActions = new List<SendOrPostCallbackWrapper>();

		#endregion // Member Variables

		#region Properties

		private SynchronizationContext SynchronizationContext { get; set; }

		private Task RefreshTask { get; set; }

		private Timer Timer { get; set; }

		private bool IsRunning { get; set; }

		#endregion // Properties

		#region Constructor / Destructor

		/// <summary>
		/// period is the timer interval in milliseconds; the refresh task starts before the timer,
		/// and the first tick fires at once.
		/// </summary>
		public TaskDispatcher(SynchronizationContext synchronizationContext, int period)
		{

			this.IsRunning = true;
			this.SynchronizationContext = synchronizationContext;
			this.RefreshTask = new Task(Refresh, TaskCreationOptions.LongRunning);
			this.RefreshTask.Start();

			this.Timer = new Timer(TimerCallback);
			this.Timer.Change(0, period);

		}

		/// <summary>
		/// Each tick wakes the refresh task. A pulse sent while it is draining finds no waiter, and
		/// the loop only waits again once the list is empty.
		/// </summary>
		protected virtual void TimerCallback(Object state)
		{
			lock (this.Lock)
			{
				Monitor.Pulse(this.Lock); 
			}

		}

		/// <summary>
		/// Runs on the long running task until Dispose clears IsRunning. While the list is empty it
		/// waits for a tick, and after each wake-up parked recurrent wrappers are moved back into
		/// the list. It then takes wrappers one by one under the lock and runs each outside the
		/// lock, so other threads can schedule or cancel while a callback executes.
		/// </summary>
		protected virtual void Refresh()
		{
			do
			{
				lock (this.Lock)
				{
					while (this.RefreshActions.Count == 0 && this.IsRunning)
					{

						Monitor.Wait(this.Lock);

						// Recurrent entries come back only here, after a tick, so with a period of
						// 100 a recurrent action runs about once every 100 ms instead of looping
						// without pause.
						if (this.IsRunning && recurrent.Count != 0)
						{
							AddRange(recurrent);
							recurrent.Clear();
						}

					}
				}

				// Count is read without the lock; the FirstOrDefault check inside the lock covers
				// an entry removed in the meantime.
				while (this.RefreshActions.Count > 0 && this.IsRunning)
				{

					SendOrPostCallbackWrapper actionWrapper = null;
					lock (this.Lock)
					{
						actionWrapper = this.RefreshActions.FirstOrDefault();
						if (actionWrapper == null)
						{
							continue;
						}
						// A recurrent wrapper is parked before its callback runs, so a Cancel
						// during the callback removes it from the parked list and it does not
						// return.
						this.RefreshActions.Remove(actionWrapper);

						if (actionWrapper.Recurrent)
						{
							recurrent.Add(actionWrapper);
						}
					}

					try
					{
						// Send blocks this task until the callback has finished on the context's
						// thread; an exception is logged and the loop moves on to the next entry.
						this.SynchronizationContext.Send(actionWrapper.Callback, null);
					}
					catch (Exception exc)
					{
						Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI callback" +
								$" failed. Exception:{Environment.NewLine}{exc.ToString()}");
					}

				}
			} while (this.IsRunning);
		}

		/// <summary>
		/// Merges parked recurrent wrappers back into the pending list; where an equal wrapper is
		/// already pending, the parked one replaces it in place.
		/// </summary>
		private void AddRange(List<SendOrPostCallbackWrapper> list)
		{
			if (list == null || list.Count == 0)
			{
				return;
			}

			lock (this.Lock)
			{
				foreach (var recurrent in list)
				{
					var idx = this.RefreshActions.IndexOf(recurrent);
					if (idx >= 0)
					{
						this.RefreshActions[idx] = recurrent;
					}
					else
					{
						this.RefreshActions.Add(recurrent);
					}
				}

			}
		}

		/// <summary>
		/// Creates the wrapper and either replaces an equal pending entry in place, keeping its
		/// queue position, or appends it. Adding does not pulse the lock, so on an idle dispatcher
		/// the callback waits for the next tick, at most one period.
		/// </summary>
		private SendOrPostCallbackWrapper Add(SendOrPostCallback callback, object action, bool recurrent)
		{
			lock (this.Lock)
			{
				var actionWrapper = new SendOrPostCallbackWrapper(this, callback, action, recurrent);
				if (recurrent)
				{
					// Re-scheduling a recurrent delegate drops its parked copy, so that old
					// wrapper cannot overwrite the new parameters when parked entries are merged
					// back.
					this.recurrent.Remove(actionWrapper);
				}
				var idx = this.RefreshActions.IndexOf(actionWrapper);
				if (idx >= 0)
				{
					this.RefreshActions[idx] = actionWrapper;
				}
				else
				{
					this.RefreshActions.Add(actionWrapper);
				}

				return actionWrapper; 
			}
		}

		/// <summary>
		/// Matching is by Target, so this removes the entry for that delegate from both lists.
		/// </summary>
		internal void Remove(SendOrPostCallbackWrapper task)
		{
			lock (this.Lock)
			{
				this.RefreshActions.Remove(task);
				this.recurrent.Remove(task); 
			}
		}

		#region Refresh Actions
		/// <summary>
		/// Recurrent wrappers that have run and are waiting for the next tick to be queued again.
		/// </summary>
		List<SendOrPostCallbackWrapper> recurrent = new List<SendOrPostCallbackWrapper>();

		public ISendOrPostCallbackWrapper ScheduleRecurrentAction<T1>(Action<T1> action, T1 param1)
		{
			// Target is action, not the lambda, so calling this again with the same action and
			// another param replaces the pending call instead of adding a second one.
			return Add((data) => action(param1), action, true);
		}

		public ISendOrPostCallbackWrapper ScheduleRecurrentAction(Action action)
		{
			return Add((data) => action(), action, true);
		}

		/// <summary>
		/// The one-shot overloads bind their arguments into a lambda; the returned handle can
		/// cancel the call before it runs.
		/// </summary>
		public ISendOrPostCallbackWrapper ScheduleAction<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 param1, T2 param2, T3 param3, T4 param4)
		{
			return Add((data) => action(param1, param2, param3, param4), action, false);
		}

		public ISendOrPostCallbackWrapper ScheduleAction<T1, T2, T3>(Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
		{
			return Add((data) => action(param1, param2, param3), action, false);
		}

		public ISendOrPostCallbackWrapper ScheduleAction<T1, T2>(Action<T1, T2> action, T1 param1, T2 param2)
		{
			return Add((data) => action(param1, param2), action, false);
		}
		public ISendOrPostCallbackWrapper ScheduleAction<T1>(Action<T1> action, T1 param1)
		{
			return Add((data) => action(param1), action, false);
		}

		public ISendOrPostCallbackWrapper ScheduleAction(Action action)
		{
			return Add((data) => action(), action, false);
		}

		#endregion // Refresh Actions

		#region UI Thread Change Actions

		/// <summary>
		/// Runs the action synchronously on the context, bypassing the queue and the timer; a
		/// thrown exception is logged and not passed on.
		/// </summary>
		public void ExecuteAction(Action action)
		{
			try
			{
				this.SynchronizationContext.Send((data) => action(), null);
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI action" +
							$" failed [Method = {action}]. Exception:{Environment.NewLine}{exc.ToString()}");
			}
		}

		public void ExecuteAction<T>(Action<T> action, T param1)
		{
			try
			{
				this.SynchronizationContext.Send((data) => action(param1), null);
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI action" +
							$" failed [Method = {action}]. Exception:{Environment.NewLine}{exc.ToString()}");
			}
		}

		public void ExecuteAction<T1, T2>(Action<T1, T2> action, T1 param1, T2 param2)
		{
			try
			{
				this.SynchronizationContext.Send((data) => action(param1, param2), null);
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI action" +
							$" failed [Method = {action}]. Exception:{Environment.NewLine}{exc.ToString()}");
			}
		}

		public void ExecuteAction<T1, T2, T3>(Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
		{
			try
			{
				this.SynchronizationContext.Send((data) => action(param1, param2, param3), null);
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI action" +
							$" failed [Method = {action}]. Exception:{Environment.NewLine}{exc.ToString()}");
			}
		}

		/// <summary>
		/// The function overloads return the value captured inside Send; unlike the action
		/// overloads, they log the exception and then rethrow it.
		/// </summary>
		public TResult ExecuteAction<TResult>(Func<TResult> func)
		{
			try
			{
				var result = default(TResult);
				// The lambda writes to the captured local, which Send has filled in by the time it
				// returns.
				this.SynchronizationContext.Send((data) => result = func(), null);
				return result;
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI function" +
							$" failed [Method = {func}]. Exception:{Environment.NewLine}{exc.ToString()}");
				throw exc;
			}
		}

		public TResult ExecuteAction<T1, TResult>(Func<T1, TResult> func, T1 param1)
		{
			try
			{
				var result = default(TResult);
				this.SynchronizationContext.Send((data) => result = func(param1), null);
				return result;
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI function" +
							$" failed [Method = {func}]. Exception:{Environment.NewLine}{exc.ToString()}");
				throw exc;
			}
		}

		public TResult ExecuteAction<T1, T2, TResult>(Func<T1, T2, TResult> func, T1 param1, T2 param2)
		{
			try
			{
				var result = default(TResult);
				this.SynchronizationContext.Send((data) => result = func(param1, param2), null);
				return result;
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI function" +
							$" failed [Method = {func}]. Exception:{Environment.NewLine}{exc.ToString()}");
				throw exc;
			}
		}

		public TResult ExecuteAction<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T1 param1, T2 param2, T3 param3)
		{
			try
			{
				var result = default(TResult);
				this.SynchronizationContext.Send((data) => result = func(param1, param2, param3), null);
				return result;
			}
			catch (Exception exc)
			{
				Logger.LogError($"{nameof(TaskDispatcher)}:{nameof(ExecuteAction)}: Executing UI function" +
							$" failed [Method = {func}]. Exception:{Environment.NewLine}{exc.ToString()}");
				throw exc;
			}
		}

		#endregion // UI Thread Change Actions


		/// <summary>
		/// Stops the loop once: under the lock it clears IsRunning, stops the timer and drops
		/// pending work. PulseAll then wakes the waiting refresh task so its loops see IsRunning
		/// false and end. Parked recurrent wrappers stay in their list but are never queued again.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				if (disposing)
				{
					lock (this.Lock)
					{
						if (this.IsRunning)
						{
							this.IsRunning = false;
							this.Timer.Dispose();
							this.RefreshActions.Clear();
							Monitor.PulseAll(this.Lock); 
						}
					}
				}

				this.disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}
		#endregion // Constructor / Destructor
	}
}
