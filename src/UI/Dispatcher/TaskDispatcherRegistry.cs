/*
 * Holds one process-wide pair of TaskDispatchers on a SynchronizationContext: a high speed one
 * that ticks every 100 ms and a low speed one that ticks every 500 ms. Init must run first, or the
 * getters return null.
 */
using System;

using System.Windows;
using System.Threading;
using System.Linq.Expressions;

namespace EVLAZA.UI.Dispatcher
{
	public class TaskDispatcherRegistry
	{

		#region Properties

		public static TaskDispatcherRegistry INSTANCE = new TaskDispatcherRegistry();
		private TaskDispatcher UIHighSpeedDispatcher { get; set; }

		private TaskDispatcher UILowSpeedDispatcher { get; set; }

		#endregion // Properties

		#region Constructor / Destructor

		private TaskDispatcherRegistry()
		{
		}

		#endregion // Constructor / Destructor

		#region Public Methods

		public TaskDispatcher GetHighSpeedDispatcher()
		{
			return this.UIHighSpeedDispatcher;
		}

		public TaskDispatcher GetLowSpeedDispatcher()
		{
			return this.UILowSpeedDispatcher;
		}

		/// <summary>
		/// Creates both dispatchers when either is missing; a null context throws
		/// ArgumentNullException before the first one is created. Once both exist, further calls do
		/// nothing.
		/// </summary>
		public void Init(SynchronizationContext context)
		{
			if (this.UIHighSpeedDispatcher == null || this.UILowSpeedDispatcher == null)
			{
				lock (this)
				{
					this.UIHighSpeedDispatcher = new TaskDispatcher(context ?? throw new ArgumentNullException("SynchronizationContext is null"), 100);
					this.UILowSpeedDispatcher = new TaskDispatcher(context ?? throw new ArgumentNullException("SynchronizationContext is null"), 500);
				}
			}
		}

		#endregion // Public Methods
	}
	
}
