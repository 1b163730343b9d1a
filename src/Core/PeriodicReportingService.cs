using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Reporting;
using EVLAZA.PDMObjects;
using EVLAZA.Util.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace EVLAZA.Core
{
    /// <summary>
    /// Provides necessary data for the ReportReceived event.
    /// </summary>
    public class ReportDataEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the ID as it was requested from the device, before it is split by FWToLinkid.
        /// </summary>
        public int ObjectId { get; }
        public float Value { get; }

        public ReportDataEventArgs(int objectId, float value)
        {
            ObjectId = objectId;
            Value = value;
        }
    }

    /// <summary>
    /// Manages the periodic requesting and processing of status reports from the controller unit.
    /// Listens for raw report responses, maps the IDs, and updates the matching objects with the reported values.
    /// </summary>
    public class PeriodicReportingService
    {
        /// <summary>
        /// Sends the list of watched IDs to the device on a timer. It writes the returned values
        /// into the repository objects by position in that list.
        /// </summary>
        private static ILogger Logger = LogRepository.Instance["Reporting"];
        private readonly PDMCommunicationService _commService;
        private readonly System.Timers.Timer _reportingTimer;
        private readonly List<int> _reportingObjectIds;
        /// <summary>
        /// Plain bools with no lock. They are read and written on timer threads and on the caller's
        /// thread.
        /// </summary>
        private bool _isRunning = false;

        //  Flag to prevent Timer re-entrancy
        private bool _isCurrentlyRequesting = false;

        /// <summary>
        /// Occurs when a report item (combined ID and value) is processed after receiving a valid response.
        /// Subscribers can listen to this event to receive notifications (e.g., for safety tracking).
        /// </summary>
        public event EventHandler<ReportDataEventArgs> ReportReceived;

        /// <summary>
        /// Lock object to ensure thread-safe access to the _reportingObjectIds list.
        /// </summary>
        private readonly object _listLock = new object();

        /// <summary>
        /// IDs sent in the most recent report request; replies are matched against this list. Guarded by _listLock.
        /// </summary>
        private List<int> _lastRequestedIds = new List<int>();


        public PeriodicReportingService(PDMCommunicationService communicationService)
        {
            _commService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
            _reportingObjectIds = new List<int>();

            _reportingTimer = new System.Timers.Timer();
            // AutoReset means Elapsed fires on every interval on pool threads. Overlapping runs
            // are stopped only by _isCurrentlyRequesting.
            _reportingTimer.AutoReset = true;
            _reportingTimer.Elapsed += OnTimerElapsed;


            _commService.DeviceStatusChanged += HandleDeviceStatusChanged;
            // The report handler is hooked here but not unhooked in Dispose, unlike
            // DeviceStatusChanged.
            _commService.LiveDataReportReceived += HandleReportResponseMessage;

            Logger.LogInfo("PeriodicReportingService initialized.");
        }

        /// <summary>
        /// Indicates whether the periodic reporting timer is currently active.
        /// </summary>
        public bool IsRunning => _isRunning;

        /// <summary>
        /// Adds an object ID to the list of objects to be reported periodically.
        /// </summary>
        /// <param name="objectId">The ID of the unit to report on.</param>
        public void AddObject(int objectId)
        {
            lock (_listLock)
            {
                // Duplicates are ignored. A duplicate would break the index-for-index match
                // between requested IDs and reported values.
                if (!_reportingObjectIds.Contains(objectId))
                {
                    _reportingObjectIds.Add(objectId);
                    Logger.LogInfo($"Added object ID {objectId} for periodic reporting.");
                }
            }
        }

        /// <summary>
        /// Removes an object ID from the list of objects to be reported periodically.
        /// </summary>
        /// <param name="objectId">The ID of the unit to stop reporting on.</param>
        public void RemoveObject(int objectId)
        {
            lock (_listLock)
            {
                if (_reportingObjectIds.Remove(objectId))
                {
                    Logger.LogInfo($"Removed object ID {objectId} from periodic reporting.");
                }
            }
        }

        /// <summary>
        /// Clears all object IDs from the reporting list.
        /// </summary>
        public void ClearObjects()
        {
            lock (_listLock)
            {
                _reportingObjectIds.Clear();
                Logger.LogInfo("Cleared all periodic reporting objects.");
            }
        }

        /// <summary>
        /// Starts the timer to periodically request reports.
        /// </summary>
        /// <param name="intervalMilliseconds">The reporting interval in milliseconds.</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if intervalMilliseconds is not positive.</exception>
        public void StartReporting(int intervalMilliseconds = 1000)
        {
            if (intervalMilliseconds <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(intervalMilliseconds), "Interval must be positive.");
            }

            // If already running, check if we need to update the interval.
            if (_isRunning)
            {
                // Use tolerance for double comparison
                if (Math.Abs(_reportingTimer.Interval - intervalMilliseconds) > 0.1)
                {
                    _reportingTimer.Interval = intervalMilliseconds;
                    Logger.LogInfo($"Reporting interval updated to {intervalMilliseconds}ms.");
                }
                return; // Already running
            }

            // Check connection state
            if (PDMApplicationCoordinator.Instance.CurrentState != Core.StateMachine.WorkingOnlineState.Instance)
            {
                Logger.LogWarning("Cannot start reporting: Not connected to device.");
                return;
            }

            _reportingTimer.Interval = intervalMilliseconds;
            _reportingTimer.Start();
            _isRunning = true;
            Logger.LogInfo($"Periodic reporting started with interval {intervalMilliseconds}ms.");
        }

        /// <summary>
        /// Stops the reporting timer.
        /// </summary>
        public void StopReporting()
        {
            if (!_isRunning) return;

            _reportingTimer.Stop();
            _isRunning = false;
            // Clears the re-entrancy flag so that a later start is not blocked by a cycle that was
            // in progress.
            _isCurrentlyRequesting = false;
            Logger.LogInfo("Periodic reporting stopped.");
        }

        /// <summary>
        /// Handles device status changes to automatically stop reporting on disconnect.
        /// </summary>
        private void HandleDeviceStatusChanged(object? sender, Comms.DeviceStatus status)
        {
            if (status == Comms.DeviceStatus.CONNECTED)
            {
                Logger.LogInfo("Device connected. Reporting can be started.");
            }
            else
            {
                // Any status other than CONNECTED counts as a disconnect.
                if (_isRunning)
                {
                    Logger.LogWarning("Device disconnected. Stopping periodic reporting.");
                    StopReporting();
                }
            }
        }


        /// <summary>
        /// Processes incoming ReportResponseMessages by mapping raw responses to PDM containers.
        /// </summary>
        private void HandleReportResponseMessage(object? sender, SendReportResponse reportResponse)
        {
            List<int> requestedIds;
            lock (_listLock)
            {
                requestedIds = _lastRequestedIds;
            }

            // Validate data integrity before sending to repository
            if (reportResponse.reportedEntities.Count != requestedIds.Count)
            {
                return;
            }

            // Map raw float values to typed containers
            // The reportedEntities list corresponds index-for-index with the requested ID list
            for (int i = 0; i < requestedIds.Count; i++)
            {

                // Each reported ID is split into a parent block ID and a channel. The value goes
                // to that block's channel.
                var (blockId, channel) = PDMobjBaseClass.FWToLinkid(requestedIds[i]);

                var value = reportResponse.reportedEntities[i];



                // Safely look up the parent object and update the value
                var pdmObject = PDMApplicationCoordinator.Instance.Repository.GetById(blockId);
                // IDs with no object in the repository, for example after Clear, are skipped.
                pdmObject?.UpdateRealTimeValue(channel, value);

                ReportReceived?.Invoke(this, new ReportDataEventArgs(requestedIds[i], value));
            }

            PDMGlobalLogger.Instance.LogCurrentValues();
        }
        /// <summary>
        /// Handles the Elapsed event of the reporting timer.
        /// </summary>
        private void OnTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            if (_isCurrentlyRequesting)
            {
                Logger.LogWarning("Skipping reporting cycle, previous cycle still in progress.");
                return;
            }

            // Double check connection state
            if (PDMApplicationCoordinator.Instance.CurrentState != Core.StateMachine.WorkingOnlineState.Instance && _isRunning)
            {
                StopReporting();
                return;
            }

            List<int> currentIds;
            lock (_listLock)
            {
                // Copies the list so the request is built without holding the lock while sending.
                currentIds = _reportingObjectIds.ToList(); // Thread-safe snapshot
                _lastRequestedIds = currentIds;
            }

            if (!currentIds.Any())
            {
                return;
            }

            // The flag covers only sending the request, not waiting for the reply. It therefore
            // blocks overlapping sends, not overlapping reports.
            _isCurrentlyRequesting = true;

            try
            {
                var request = new SendReportRequest(currentIds);

                _commService.ProtocolService.SendMessageFrame(request);

            }
            catch (Exception ex)
            {
                Logger.LogError($"Error during reporting cycle: {ex.Message}");
            }
            finally
            {
                _isCurrentlyRequesting = false;

            }
        }


        /// <summary>
        /// Stops the reporting timer and unhooks event handlers.
        /// </summary>
        public void Dispose()
        {
            Logger.LogInfo("Disposing PeriodicReportingService...");
            StopReporting();

            if (_commService != null)
            {
                _commService.DeviceStatusChanged -= HandleDeviceStatusChanged;
            }
            if (_reportingTimer != null)
            {
                _reportingTimer.Elapsed -= OnTimerElapsed;
                _reportingTimer.Dispose();
            }
            lock (_listLock)
            {
                _reportingObjectIds.Clear();
            }
            ReportReceived = null; // Clear event subscriptions

            GC.SuppressFinalize(this);
            Logger.LogInfo("PeriodicReportingService disposed.");
        }
    }
}
