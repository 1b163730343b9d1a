using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace EVLAZA.Core
{
    /// <summary>
    /// Watches PropertyChanged on every repository object and, after a quiet period per object,
    /// sends that object to the device through the coordinator.
    /// </summary>
    public class PDMObjectChangeHandler : IDisposable
    {
        private readonly IReadOnlyPDMObjectRepository _repository;
        private readonly PDMCommunicationService _commService;
        /// <summary>
        /// One timer per ObjectID, so a burst of edits to one object yields a single send.
        /// </summary>
        private readonly Dictionary<int, System.Windows.Forms.Timer> _debounceTimers = new();
        private readonly HashSet<int> _subscribedObjectIds = new HashSet<int>();
        /// <summary>
        /// E.g. edits at 0, 200 and 400 ms give one send at about 900 ms.
        /// </summary>
        private const int DebounceIntervalMs = 500;


        public PDMObjectChangeHandler(IReadOnlyPDMObjectRepository repository, PDMCommunicationService commService)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _commService = commService ?? throw new ArgumentNullException(nameof(commService));

            // Subscribe to repository changes for new/removed objects
            _repository.ObjectAdded += Repository_ObjectAdded;
            _repository.ObjectRemoved += Repository_ObjectRemoved;

            // Subscribe to all existing objects
            SubscribeToAllObjects();
        }

        private void SubscribeToAllObjects()
        {
            var currentObjects = _repository.GetAll();
            foreach (var obj in currentObjects)
            {
                SubscribeToObject(obj);
            }
            AppLogger.LogInformation($"ChangeHandler: Initial subscription to {currentObjects.Count} objects.");
        }

        private void SubscribeToObject(PDMobjBaseClass obj)
        {
            if (obj == null) return;

            lock (_subscribedObjectIds)
            {
                // Add returns false for an ID that is already subscribed, so the handler is not
                // attached twice for the same ID.
                if (_subscribedObjectIds.Add(obj.ObjectID))
                {
                    obj.PropertyChanged += HandleObjectPropertyChanged;
                }
            }
        }

        private void UnsubscribeFromObject(PDMobjBaseClass obj)
        {
            if (obj == null) return;
            lock (_subscribedObjectIds)
            {
                // Also drops any pending timer so a removed object is not sent after its removal.
                if (_subscribedObjectIds.Remove(obj.ObjectID))
                {
                    obj.PropertyChanged -= HandleObjectPropertyChanged;

                    // Also remove debounce timer if object is removed
                    if (_debounceTimers.TryGetValue(obj.ObjectID, out var timer))
                    {
                        timer.Stop();
                        timer.Dispose();
                        _debounceTimers.Remove(obj.ObjectID);
                    }
                }
            }
        }


        private void Repository_ObjectAdded(object? sender, PDMObjectEventArgs e)
        {
            SubscribeToObject(e.PDMObject);
        }

        private void Repository_ObjectRemoved(object? sender, PDMObjectEventArgs e)
        {
            UnsubscribeFromObject(e.PDMObject);
        }


        // This method now starts/resets a debounce timer
        private void HandleObjectPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            PDMApplicationCoordinator pApp = PDMApplicationCoordinator.Instance;
            if (sender is not PDMobjBaseClass changedObject) return;

            // Changes outside the offline and online states are dropped, not queued for later.
            if (pApp.CurrentState != WorkingOfflineState.Instance
                && pApp.CurrentState != WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation($"ℹ️ Property '{e.PropertyName}' changed on '{changedObject.Name}', but not in online/" +
                    $" or Offline state. skipped.");
                return;
            }

            // Filter out irrelevant properties that shouldn't trigger sends
            // For now, check for null/empty as a minimum to avoid redundant/empty sends.
            if (string.IsNullOrEmpty(e?.PropertyName)) return;

            // Stop then Start restarts the full interval from this change.
            if (_debounceTimers.TryGetValue(changedObject.ObjectID, out var existingTimer))
            {
                // Timer exists, reset it (stop and start)
                existingTimer.Stop();
                existingTimer.Start();
            }
            else
            {
                // No timer exists, create a new one
                var newTimer = new System.Windows.Forms.Timer
                {
                    Interval = DebounceIntervalMs,
                    Tag = changedObject // Store the object in the timer's Tag for easy retrieval in Tick event
                };
                // Tick is raised through the UI thread's message loop, so this path expects
                // PropertyChanged to be raised on that thread.
                newTimer.Tick += DebounceTimer_Tick;
                _debounceTimers[changedObject.ObjectID] = newTimer;
                newTimer.Start();
            }
        }

        // This event handler is now triggered by the System.Windows.Forms.Timer
        // The 'sender' will be the Timer itself, not the object.
        private void DebounceTimer_Tick(object? sender, EventArgs e)
        {
            PDMApplicationCoordinator pApp = PDMApplicationCoordinator.Instance;
            if (sender is not System.Windows.Forms.Timer timer) return;

            // Each timer fires once; it is discarded below rather than reused.
            timer.Stop(); // Stop the timer after it fires

            // Retrieve the object from the timer's Tag property
            if (timer.Tag is not PDMobjBaseClass changedObject)
            {
                // This indicates a programming error if Tag is not set correctly
                AppLogger.LogInformation("Error: Debounce timer ticked but Tag was not a PDMobjBaseClass.");
                // Find the timer in the dictionary and remove it manually if Tag is wrong
                var keyToRemove = _debounceTimers.FirstOrDefault(kvp => kvp.Value == timer).Key;
                // FirstOrDefault yields key 0 when no entry matches, and 0 is taken to mean none
                // found.
                if (keyToRemove != 0) _debounceTimers.Remove(keyToRemove);
                timer.Dispose();
                return;
            }

            // Removed before sending, so an edit made during the send starts a new timer and a
            // later send.
            _debounceTimers.Remove(changedObject.ObjectID); // Remove timer from dictionary AFTER retrieving object ref
            timer.Dispose(); // Dispose the timer resource

            // Call the actual send method on the main UI thread
            // Since the timer was created on the main thread, its Tick event fires on the main thread,
            // so we don't need an explicit Invoke here.
            AppLogger.LogInformation($"🟢 Debounced send triggered for {changedObject.Name} (ID: {changedObject.ObjectID})");
            pApp.EditObjectToSystem(changedObject);
        }


        public void Dispose()
        {
            _repository.ObjectAdded -= Repository_ObjectAdded;
            _repository.ObjectRemoved -= Repository_ObjectRemoved;

            // Only objects still in the repository are detached here; objects removed earlier were
            // detached by their removal event.
            foreach (var obj in _repository.GetAll())
            {
                obj.PropertyChanged -= HandleObjectPropertyChanged;
            }
            _subscribedObjectIds.Clear();

            foreach (var timer in _debounceTimers.Values)
            {
                timer.Stop();
                timer.Dispose();
            }
            _debounceTimers.Clear();

            GC.SuppressFinalize(this); // Prevent finalizer from running if already disposed
            AppLogger.LogInformation("PDMObjectChangeHandler disposed.");
        }
    }
}
