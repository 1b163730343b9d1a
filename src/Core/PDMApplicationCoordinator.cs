using EVLAZA.Comms;
using EVLAZA.Core.Simulation;
using EVLAZA.Core.StateMachine;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI;
using EVLAZA.UI.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.Core
{
    /// <summary>
    /// Central logic coordinator for the PDM application.
    /// This class handles the state and configuration handling for all components
    /// </summary>
    public class PDMApplicationCoordinator : IDisposable
    {
        // Singleton
        static private readonly Lazy<PDMApplicationCoordinator> _instance =
            new Lazy<PDMApplicationCoordinator>(() => new PDMApplicationCoordinator());

        public static PDMApplicationCoordinator Instance => _instance.Value;
        private PDMObjectRepository _repo;
        /// <summary>Repository of PDM objects controlled by the UI.</summary>
        public PDMObjectRepository Repository => _repo;
        public int LastLoadedFileVersion;
        private EVLAZA.Core.StateMachine.IPDMState _currentState = EVLAZA.Core.StateMachine.WorkingOfflineState.Instance; // Initial state
        /// <summary>
        /// Path of the project chosen in the start hub, or "" when none was chosen.
        /// </summary>
        private string _startHubPath = string.Empty;

        /// <summary>Heap size used for the offline memory estimate, in bytes.</summary>
        private const long OfflineHeapBytes = 131072L;

        /// <summary>Last offline memory estimate, used to log the change between estimates.</summary>
        private long _lastOfflineEstimateBytes;

        #region Firmware Compatibility State

        /// <summary>
        /// Tracks whether the channel has reported as connected. Written under
        /// <see cref="_connectionGateLock"/> because it is updated from communication callbacks.
        /// </summary>
        private readonly object _connectionGateLock = new object();
        private volatile bool _disconnectRequested;
        private bool _channelConnected;

        /// <summary>Tracks whether a device info packet has been accepted.</summary>
        private bool _deviceInfoReceived;

        #endregion

        private PDMApplicationCoordinator()
        {
            // Prime capability tracking before any object construction.
            Capability.Initialise(typeof(PDMobjBaseClass).Assembly);
            AppLogger.LogInformation($"[VersioningProbe] UI={ChangeLogEntry.GetSoftwareVersion()} MaxKnownObjectVersion={Capability.MaxKnownObjectVersion} MinimumFirmwareVersion=1.0-RC5");

            _repo = new PDMObjectRepository(Capability.MaxKnownObjectVersion);
            CommService = new PDMCommunicationService();
            SerializationService = new PDMSerializationService();
            ChangeHandler = new PDMObjectChangeHandler(Repository, CommService);
            PinsControllerInstance = PinsController.Instance;
            ReportingService = new PeriodicReportingService(CommService);
            DataLoggingService = new DataLoggingService();
            SimulationService = new EVLAZA.Core.Simulation.PDMSimulationService(Repository);

            CommService.PDMInfoAvailable += HandlePDMInfoAvailable;
            CommService.DeviceStatusChanged += HandleDeviceStatusChanged;
            CommService.PDMMemoryUpdate += HandlePDMMemoryUpdate;
            CommService.PDMObjectReceived += HandlePDMObjectReceived;
            CommService.PdmObjectAddProgressUpdatePerc += HandlePdmObjectAddProgressUpdatePerc;
            CommService.ReportingRateChanged += HandleReportRateChanged;
            CommService.DeserializationErrorOccurred += HandleDeserializationError;
            CommService.PDMObjectRemoved += HandlePDMObjectRemoved;
            Repository.ObjectAdded += HandleRepositoryObjectAdded;
            Repository.ObjectRemoved += HandleRepositoryObjectRemoved;
            // Both handlers run on every state change, in subscription order. The estimate handler
            // acts only on entering WorkingOffline, and the simulation handler acts on every other
            // state.
            StateChanged += HandleStateChangedForOfflineEstimate;
            StateChanged += HandleStateChangedForSimulation;
        }

        private void HandleStateChangedForSimulation(EVLAZA.Core.StateMachine.IPDMState state)
        {
            // Whenever the application leaves WorkingOffline (connecting up, loading a file,
            // switching projects), any running simulation must stop.
            if (state != EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                SimulationService.Stop();
            }
        }

        private void HandleRepositoryObjectAdded(object sender, PDMObjectEventArgs e)
        {
            PushOfflineMemoryEstimate($"+'{e.PDMObject.Name}' ({e.PDMObject.ObjectType})");
        }

        private void HandleRepositoryObjectRemoved(object sender, PDMObjectEventArgs e)
        {
            PushOfflineMemoryEstimate($"-'{e.PDMObject.Name}' ({e.PDMObject.ObjectType})");
        }

        private void HandleStateChangedForOfflineEstimate(EVLAZA.Core.StateMachine.IPDMState newState)
        {
            if (newState == EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                PushOfflineMemoryEstimate("Baseline");
            }
        }

        /// <summary>
        /// While offline, estimates the device memory the current design would use and shows it.
        /// </summary>
        private void PushOfflineMemoryEstimate(string trigger)
        {
            // Estimates are made only offline. Online, memory figures come from the device through
            // HandlePDMMemoryUpdate.
            if (CurrentState != EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                return;
            }

            long estimatedBytes = OfflineMemoryEstimator.EstimateMallocBytes(Repository.GetAll());
            double percUsed = OfflineMemoryEstimator.EstimatePercUsed(estimatedBytes, OfflineHeapBytes);
            // An offline estimate has no task memory figure, so 0 is passed for the first value.
            _mainFormView?.UpdateMemoryUse(0d, percUsed);

            // The first delta is measured from zero, so it equals the full estimate. For example,
            // a first estimate of 4000 bytes logs "delta +4000B".
            long delta = estimatedBytes - _lastOfflineEstimateBytes;
            _lastOfflineEstimateBytes = estimatedBytes;
            AppLogger.LogInformation($"[OfflineMem] {trigger} | " + $"Malloc: {estimatedBytes}B (delta {delta:+#;-#;0}B) = {percUsed:F2}% of {OfflineHeapBytes}B");
        }

        public event Action<EVLAZA.Core.StateMachine.IPDMState> StateChanged;

        /// <summary>
        /// Raised when a connected device reports firmware below the minimum
        /// version the UI requires, giving the user a chance to disconnect or
        /// continue at their own risk.
        /// </summary>
        public event Action<DeviceInformationModel> FirmwareBelowMinimumDetected;

        /// <summary>
        /// Raises <see cref="FirmwareBelowMinimumDetected"/> so the UI can
        /// prompt the user.
        /// </summary>
        public void RaiseFirmwareBelowMinimum(DeviceInformationModel deviceInfo)
        {
            FirmwareBelowMinimumDetected?.Invoke(deviceInfo);
        }

        public string StartHubPath
        {
            get => _startHubPath;
            set => _startHubPath = value;
        }

        public EVLAZA.Core.StateMachine.IPDMState CurrentState => _currentState;
        private StartHubAction _startHubAction = StartHubAction.None;
        public StartHubAction StartHubAction
        {
            get => _startHubAction;
            set => _startHubAction = value;
        }

        // External access to services
        public PDMCommunicationService CommService { get; }
        public PDMObjectRepository FileRepo { get; private set; }
        public PDMSerializationService SerializationService { get; }
        public PDMObjectChangeHandler ChangeHandler { get; }
        public PinsController PinsControllerInstance { get; }
        public PeriodicReportingService ReportingService { get; }
        public DataLoggingService DataLoggingService { get; }
        public PDMSimulationService SimulationService { get; }

        #region Public Methods
        /// <summary>
        /// Raised whenever the PDM design is changed. Subscribers can use this to update other views.
        /// </summary>
        public static event EventHandler DesignChanged;

        /// <summary>Signals that the current PDM design has changed.</summary>
        public static void NotifyDesignChanged() =>
            DesignChanged?.Invoke(null, EventArgs.Empty);

        /// <summary>
        /// Handles state that should be assigned when an application loads. Doesn't want to necessarily be in the constructor as we may want to
        /// defer it
        /// </summary>
        public void HandleApplicationLoad()
        {
            // The initial state is announced once at load even though ChangeState was never
            // called. While that state is WorkingOffline, this also produces the baseline offline
            // memory estimate.
            StateChanged?.Invoke(_currentState); // Notify subscribers of the initial state

            switch (StartHubAction)
            {
                case StartHubAction.NewBlankOfflineMode:
                    Instance.BuildEmptyDBase();
                    ChangeState(WorkingOfflineState.Instance); // starting up offline we want the initial state to be WorkingOfflineState
                    break;

                case StartHubAction.OpenExisting:
                    // No state to enter here.
                    break;

                case StartHubAction.ConnectToPDM:
                    ChangeState(AttemptingConnectionState.Instance); // if connecting we default to attempting connection
                    break;
            }
        }

        /// <summary>Shows the startup hub from within the running application.</summary>
        public void ShowStartHub()
        {
            // An online session is disconnected before the hub opens, so any choice made in the
            // hub starts from a closed channel.
            if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
            { AppLogger.LogInformation("Currently online. Disconnecting before showing StartHub."); HandleStateEvent(EVLAZA.Core.StateMachine.PDMStateEvent.UserChosenToGoOffline); }

            var dlg = _mainFormView.CreateStartHubForm();
            var _ = new PortScanController(dlg, CommService.PortScanModel);
            dlg.ShowDialog(); // yields until the user picks or cancels
            // Kept as Program.Main keeps the first hub's choice, for the main window to take up.
            StartHubAction = dlg.ChosenAction;
            StartHubPath = dlg.SelectedPath;

            switch (dlg.ChosenAction)
            {
                case StartHubAction.ConnectToPDM:
                    AppLogger.LogInformation("✅ User chose to connect to PDM.");
                    ChangeState(AttemptingConnectionState.Instance);
                    break;
                case StartHubAction.NewBlankOfflineMode:
                    AppLogger.LogInformation("✅ User chose new blank offline project.");
                    BuildEmptyDBase();
                    ChangeState(WorkingOfflineState.Instance);
                    break;
                case StartHubAction.OpenExisting:
                    AppLogger.LogInformation("✅ User opened existing project.");
                    ChangeState(WorkingOfflineState.Instance);
                    break;
                case StartHubAction.None:
                    AppLogger.LogInformation("🚫 User cancelled StartHub. No action taken.");
                    // On cancel, a working state is left as it is. Any other state falls back to
                    // offline so the application is never left mid-connection.
                    if (CurrentState != EVLAZA.Core.StateMachine.WorkingOfflineState.Instance &&
                        CurrentState != EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
                    {
                        ChangeState(EVLAZA.Core.StateMachine.WorkingOfflineState.Instance);
                    }
                    break;
            }
        }

        public void TryConnectFromOffline()
        {
            // Connecting is allowed only from offline. Calls in any other state are ignored.
            if (CurrentState != EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                AppLogger.LogInformation("TryConnectFromOffline called from invalid state. Ignoring.");
                return;
            }

            var defaultDevice = CommService.ProtocolService.GetDefault();

            if (defaultDevice != null)
            {
                // We have a default 'port-name/device' saved.

                // Check if this specific device exists right now in the scanned list.
                bool available = CommService.ProtocolService.GetDevices()
                                            .Any(d => d.DeviceId == defaultDevice.DeviceId);

                // The saved default is used only if its DeviceId is in the current scan. Otherwise
                // the dialog is shown.
                if (available)
                {
                    // Device found on a port. Let's connect.
                    AppLogger.LogInformation($"✅ Default port {defaultDevice.DeviceId} is available. Connecting directly.");
                    CommService.ProtocolService.SetSelectedDevice(defaultDevice);
                    ChangeState(AttemptingConnectionState.Instance);
                    return;
                }
                else
                {
                    // Default port is not available.
                    AppLogger.LogInformation($"⚠️ Default port {defaultDevice.DeviceId} not found. Showing connection dialog.");
                }
            }
            else
            {
                // No default port set.
                AppLogger.LogInformation("No default device saved. Showing connection dialog.");
            }

            var dlg = frmStartHub.CreateConnectionOnlyDialog();
            var _ = new PortScanController(dlg, CommService.PortScanModel);
            DeviceInformationModel selectedDevice = null;
            // selectedDevice stays null if the user closes the dialog without picking, which
            // counts as a cancel.
            dlg.PortSelected += (s, device) => selectedDevice = device;
            dlg.ShowDialog();

            if (selectedDevice != null)
            {
                AppLogger.LogInformation($"✅ User selected device on port {selectedDevice.Port}. Connecting...");
                // The device is looked up again by port from the protocol service's list instead
                // of using the dialog's model directly.
                CommService.ProtocolService.SetSelectedDevice(CommService.ProtocolService.GetDevice(selectedDevice.Port));
                ChangeState(AttemptingConnectionState.Instance);
            }
            else
            {
                AppLogger.LogInformation("🚫 User cancelled connection dialog. Staying offline.");
            }
        }

        public void SetMainFormView(IMainFormView view)
        {
            this._mainFormView = view;
            AppLogger.LogInformation("MainFormView reference set in Coordinator.");
        }

        /// <summary>
        /// Checks if a specific operation can be performed in the current state.
        /// </summary>
        /// <param name="operation">The operation to check</param>
        /// <returns>A tuple indicating if the operation can be performed and a message if it cannot</returns>
        public (bool CanPerform, string message) CanPerformOperation(PDMOperation operation)
        {
            switch (operation)
            {
                case PDMOperation.FirmwareUpdate:
                    if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
                    {
                        return (true, "");
                    }
                    return (false, "Firmware update can only be performed in the online state.");
                case PDMOperation.FactoryReset:
                    if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
                    {
                        return (true, "");
                    }
                    return (false, "Factory reset can only be performed in the online state.");
                default:
                    AppLogger.LogError($"Unknown operation: {operation}");
                    return (false, "Unknown operation");
            }
        }

        public enum PDMOperation
        {
            FirmwareUpdate,
            FactoryReset
        }


        /// <summary>Changes the current state and raises <see cref="StateChanged"/>.</summary>
        public void ChangeState(EVLAZA.Core.StateMachine.IPDMState newState)
        {
            // The order is Exit on the old state, then assign, then Enter on the new one, then
            // StateChanged. Subscribers such as the offline estimate and the simulation stop
            // therefore see CurrentState already equal to the new state.
            _currentState?.Exit();
            _currentState = newState;
            AppLogger.LogInformation($"Assigned new state {newState}");
            _currentState.Enter();
            StateChanged?.Invoke(_currentState);
        }


        /// <summary>
        /// Handles events from the UI or other components that may change the state
        /// </summary>
        public void HandleStateEvent(EVLAZA.Core.StateMachine.PDMStateEvent evt)
        {
            _currentState?.HandleEvent(evt);
        }

        /// <summary>Sets reference for UI</summary>
        public IMainFormView _mainFormView = null;
        /// <summary>
        /// Attempts to create a connection to the device on a given USB port.
        /// </summary>
        /// <param name="portName">USB port name</param>
        public void ConnectToDevice(string portName)
        {
            AppLogger.LogInformation("Coordinator: Requesting connection to " + portName);
            CommService.ConnectToDevice(portName);
        }

        /// <summary>
        /// Disconnects from the PDM
        /// </summary>
        public void DisconnectDevice()
        {
            AppLogger.LogInformation("Coordinator: Requesting disconnect.");
            _disconnectRequested = true;
            CommService.DisconnectDevice();
        }

        /// <summary>
        /// Saves the current design to a file.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>true if file saved</returns>
        public bool SaveConfiguration(string filePath)
        {
            AppLogger.LogInformation("Coordinator: Saving configuration to " + filePath);

            var all = Repository.GetAll(); // Get all objects in the repo.
            // The file records the repository's device info version, which can differ from the
            // UI's maximum known version.
            var objectVersion = Repository.DeviceInfo.Version; // We should use the repo's version here, not the app version.

            bool result = SerializationService.SaveToJsonFile(filePath, all, objectVersion);
            if (result)
            {
                AppLogger.LogInformation("Save successful.");
                return result;
            }
            else
            {
                AppLogger.LogInformation("Save failed.");
                return result;
            }
        }

        /// <summary>
        /// Loads a configuration
        /// </summary>
        /// <param name="filePath">File to load</param>
        /// <returns>false if not in a valid state or the load failed</returns>
        public bool LoadConfiguration(string filePath)
        {
            // The state is checked before the file is read, so an invalid state never touches the
            // serializer.
            if (CurrentState != EVLAZA.Core.StateMachine.WorkingOfflineState.Instance && CurrentState != EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation("Attempted to Load a file in an invalid state. Aborted Load.");
                return false;
            }

            AppLogger.LogInformation("Coordinator: Loading configuration from " + filePath);

            // STEP 1: Load the file and check version
            var result = SerializationService.LoadFromJsonFile(filePath);

            // A null result or a null object list both count as a failed load. An empty list still
            // loads.
            if (result?.Objects == null)
            {
                AppLogger.LogInformation("Load failed. - Possible file corruption.");
                return false;
            }

            int fileObjectVersion = result.ObjectVersion;
            List<PDMobjBaseClass> loadedObjects = result.Objects;

            // Surface objects dropped by the tolerant deserializer. If none were dropped,
            // the load completes silently with no UI impact.
            if (result.DroppedUnknownObjects.Count > 0)
            {
                var lines = result.DroppedUnknownObjects
                    .Select(d => $"  • '{d.Name}' (ID {d.ObjectID}, ClassType {d.ClassType})");
                string warning =
                    $"This file contains {result.DroppedUnknownObjects.Count} object(s) created by a newer version of ApexPDM " +
                    $"that aren't recognised by this version.\n\n" +
                    string.Join("\n", lines) +
                    $"\n\nThese objects have been dropped from the loaded project. Save this file in the current UI version only if you are comfortable losing those objects permanently.";
                // The warning is shown only when the tolerant deserializer dropped objects, and
                // the load still continues with the rest.
                _mainFormView?.ShowMessage("Unrecognised objects dropped", warning, MessageType.Warning);
            }

            // STEP 2: Check state and handle based on context.

            // For offline state: Load without sending to device (just update repo)
            if (CurrentState == EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                return LoadConfigurationOffline(loadedObjects, fileObjectVersion);
            }
            // For online state: Check versions, handle mismatches, send to device
            else if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
            {
                return LoadConfigurationOnline(loadedObjects, fileObjectVersion);
            }
            else
            {
                // Unknown state - fallback
                AppLogger.LogError($"Invalid state for loading configuration: {CurrentState}");
                _mainFormView?.ShowMessage("Error", "Invalid state for loading configuration.", MessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Loads configuration while in offline mode (no device communication)
        /// </summary>
        private bool LoadConfigurationOffline(List<PDMobjBaseClass> loadedObjects, int fileObjectVersion)
        {
            // Any running simulation drives the repo, so stop it before it gets replaced.
            SimulationService.Stop();
            // The simulation drives the repository, so it is stopped and reset before the
            // repository is cleared and replaced.
            SimulationService.Reset();
            
            // Clear all objects and create a blank system
            _repo.Clear();

            // Set the new blank version
            _repo.SetRepositoryVersion(fileObjectVersion);

            foreach (var obj in loadedObjects)
            {
                _repo.AddObject(obj);
            }

            // Build IO links
            foreach (var obj in loadedObjects)
            {
                if (obj is objDenumerator denumerator)
                {
                    denumerator.BuildOutputLinks();
                }
            }

            // The trigger sources were read before their source objects were in the repository,
            // so the output links they show values from are looked up again now.
            foreach (var obj in loadedObjects)
            {
                foreach (var link in obj.getInputLinks())
                    link.triggerSource?.Refresh();
                (obj as objOnboardDatalogger)?.RefreshLoggingGroupBindings();
            }

            AppLogger.LogInformation($"Load successful. {loadedObjects.Count} objects imported.");
            return true;
        }

        /// <summary>
        /// Loads configuration while connected to device (with version checking and device communication)
        /// </summary>
        private bool LoadConfigurationOnline(List<PDMobjBaseClass> loadedObjects, int fileObjectVersion)
        {
            // STEP 2: Check the device version against the loaded file's object version
            AppLogger.LogInformation("🔧 File loaded, carrying out a version check...");

            int apexVersion = _repo.DeviceInfo.Version;

            // A device older than the file cannot accept its objects, so the load stops before
            // anything is reset or sent.
            if (apexVersion < fileObjectVersion)
            {
                AppLogger.LogInformation($"⚠️ Apex version {apexVersion} is older than loaded file version {fileObjectVersion}. YOU MUST UPDATE UNIT.");
                _mainFormView?.ShowMessage("Warning", $"ApexPDM version {apexVersion} is not compatible with the version of the loaded file ({fileObjectVersion}). Please update the PDM to a newer version of firmware.", MessageType.Warning);
                return false;
            }

            // A newer device gets the file's objects converted up to its version. Objects that
            // cannot be converted are left out of the reset-and-load.
            if (apexVersion > fileObjectVersion)
            {
                AppLogger.LogInformation($"⚠️ Apex version {apexVersion} is newer than loaded file version {fileObjectVersion}.");
                // Convert the file's objects to the device's version before pushing them.
                loadedObjects = UpgradeObjectsToVersion(loadedObjects, apexVersion);
            }
            else
            {
                AppLogger.LogInformation($"✅ Versions match: Apex version {apexVersion} and loaded file version {fileObjectVersion}.");
            }

            // A PDM that holds a design shows it beside the file's first: keeping the PDM's leaves
            // the PDM and the repository as they are.
            if (_repo.GetAll().Any() && !ShowComparisonUI(loadedObjects)) return false;

            return PerformFactoryResetAndLoad(loadedObjects);
        }

        /// <summary>
        /// Returns the loaded file's objects converted to <paramref name="targetVersion"/>.
        /// Objects already at or above the target are kept unchanged; objects that cannot
        /// be converted are omitted.
        /// </summary>
        private List<PDMobjBaseClass> UpgradeObjectsToVersion(List<PDMobjBaseClass> objects, int targetVersion)
        {
            var migrated = new List<PDMobjBaseClass>();

            foreach (var obj in objects)
            {
                // Objects already at or above the target version pass through unchanged and are
                // not converted.
                if (obj.ObjectVersion >= targetVersion)
                {
                    migrated.Add(obj);
                    continue;
                }

                var converted = TryUpgradeObject(obj, targetVersion);
                if (converted != null)
                {
                    migrated.Add(converted);
                }
                else
                {
                    AppLogger.LogInformation($"⚠️ Object {obj.Name} (ID: {obj.ObjectID}) has an unsupported type for version conversion.");
                }
            }

            return migrated;
        }

        private PDMobjBaseClass TryUpgradeObject(PDMobjBaseClass obj, int targetVersion)
        {
            // Empty objects are not converted.
            if (obj is objEmpty)
                return null;

            try
            {
                var converted = obj.ConvertToVersion<PDMobjBaseClass>(targetVersion);

                // Rebuild the output links on the converted copy.
                converted?.BuildOutputLinks();
                return converted;
            }
            catch (Exception ex)
            {
                // A failed conversion is logged and returns null instead of throwing, so one bad
                // object does not abort the whole load.
                AppLogger.LogInformation($"❌ Failed to upgrade object '{obj.Name}' (ID {obj.ObjectID}, type {obj.GetType().Name}) from v{obj.ObjectVersion} to v{targetVersion}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Performs a factory reset of the PDM, clears the local repository, and
        /// loads the given objects back onto the device.
        /// </summary>
        private bool PerformFactoryResetAndLoad(List<PDMobjBaseClass> objectsToLoad)
        {
            //set the state
            HandleStateEvent(EVLAZA.Core.StateMachine.PDMStateEvent.VersionsMatch);
            // Execute factory reset command BEFORE loading
            if (!CommService.FactoryResetPDM(false))
            {
                AppLogger.LogError("Failed to factory reset unit");
                HandleStateEvent((EVLAZA.Core.StateMachine.PDMStateEvent.ConnectionDropped));
                _mainFormView?.ShowMessage("Error", "Failed to factory reset unit", MessageType.Error);
                return false;
            }
            AppLogger.LogInformation("Factory reset command sent successfully and confirmed.");

            // Now clear repository before loading new objects
            _repo.Clear();

            // Reset the object ID counter to start fresh from 1
            _repo.ResetObjectIdCounter();

            // Just like factory reset clears repo, it also clears reporting grid
            ReportingService.ClearObjects();

            //Change state back to working online.
            // Without this the coordinator state will remain at 'VersionsMatch' and we can
            // no longer work
            ChangeState(EVLAZA.Core.StateMachine.WorkingOnlineState.Instance);

            // Now add the complete set of objects
            AddObjectsToSystem(objectsToLoad);

            return true;
        }

        /// <summary>True when the user goes on with the file's objects (or nothing was shown).</summary>
        public bool ShowComparisonUI(List<PDMobjBaseClass> fileObjects)
        {
            // Nothing is shown for an empty or null file list.
            if (_repo == null || fileObjects == null || fileObjects.Count == 0) return true;

            var liveObjects = _repo.GetAll().ToList();

            IMainFormView mainView = _mainFormView;
            Control uiControl = mainView as Control;

            if (uiControl != null)
            {
                bool useFile = false;
                // Invoke on the UI thread to open the dialog
                uiControl.Invoke(new Action(() =>
                {
                    using (var compareForm = new FormCompareObjects(fileObjects, liveObjects))
                    {
                        // ShowDialog() locks the thread here until the user confirms or cancels
                        useFile = compareForm.ShowDialog(uiControl) == DialogResult.Yes;
                    }
                }));
                return useFile;
            }

            // This is reached when the view is not a Control, for example when it is null.
            AppLogger.LogInformation("❌ Cannot access UI thread to show modal comparison dialog.");
            return true;
        }

        private PDMobjBaseClass AddObjectCore(PDMobjBaseClass obj)
        {
            // otherwise we'll be getting a clash
            var objectByID = _repo.GetById(obj.ObjectID);
            if (objectByID == null)
            {
                var createdObject = _repo.AddObject(obj);

                // Report requests use the firmware output link IDs of the instance the repository
                // returned.
                foreach (var outputLinkId in createdObject.GetOutputLinkIdsFW())
                {
                    ReportingService.AddObject(outputLinkId);
                }

                // Also request records for child objects (like Outputs inside Denumerators)
                var children = obj.GetChildObjects();
                foreach (var child in children)
                {
                    // Make sure it's a valid object with an ID
                    if (child.ObjectID > 0)
                    {                     
                        // issue report requests for all the children's outputs. They may or may not be denums
                        foreach (var outputLinkId in child.GetOutputLinkIdsFW())
                        {
                            ReportingService.AddObject(outputLinkId);
                        }
                    }
                }

                RefreshUI();
                return createdObject;
            }
            return objectByID;
        }

        /// <summary>
        /// Add an object to the global system. Handles all states, including:
        /// 1) adding directly to repo when Offline
        /// 2) Sending to PDM device then adding to repo when online
        /// </summary>
        public bool AddObjectToSystem(PDMobjBaseClass obj)
        {
            AddObjectsToSystem(new List<PDMobjBaseClass> { obj }); // pass new list containing the single object.
            // True once the object is in the repository: at once offline, after the PDM's confirmation online.
            return _repo.GetById(obj.ObjectID) != null;
        }

        /// <summary>
        /// Add an object to the global system. Handles all states, including:
        /// 1) adding directly to repo when Offline
        /// 2) Sending to PDM device then adding to repo when online
        /// </summary>
        public void AddObjectsToSystem(IEnumerable<PDMobjBaseClass> objs)
        {
            // Ensure every object has an ObjectID before processing.
            foreach (var origObj in objs)
            {
                // An ObjectID of 0 means unassigned. IDs are given out before the state branch, so
                // they are already fixed when objects are sent to the device.
                if (origObj.ObjectID == 0)
                {
                    AppLogger.LogInformation($"🆕 Object {origObj.Name} has no ObjectID. Assigning a new one.");
                    origObj.ObjectID = Repository.GetNextUserObjectID();
                }
                AppLogger.LogInformation($"🆕 Assigned ObjectID {origObj.ObjectID} to object '{origObj.Name}'");
            }
            
            if (CurrentState == EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                // Add directly and notify
                foreach (var origObj in objs)
                {
                    AppLogger.LogInformation($"📦 Adding object {origObj.Name} locally (offline mode).");
                    AddObjectCore(origObj);
                }

                return;
            }
            else if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
            {
                // Send to device and wait for confirmation
                var responseObjs = CommService.SendObjectsToPDM(objs); // blocks until confirm

                var allSent = false;

                // calling send object to PDM will automatically update the design with new all the new/edited object(s)
                // but we still need to add them here
                if (responseObjs != null && responseObjs.Count() == objs.Count())
                {
                    allSent = true;
                    foreach (var origObj in objs)
                    {
                        if (responseObjs.Any(o => o.ObjectID == origObj.ObjectID))
                        {
                            AppLogger.LogInformation($"Sent object {origObj.Name} (ID: {origObj.ObjectID}) to PDM.");
                            AddObjectCore(origObj);
                        }
                        else
                        {
                            allSent = false;
                            AppLogger.LogError($"Couldn't send '{origObj.Name}' with ID {origObj.ObjectID}");
                            // The loop stops at the first missing ID. Objects added before that
                            // point stay in the repository, and the connection is then treated as
                            // dropped.
                            break;
                        }
                    }
                }

                if (!allSent)
                {
                    AppLogger.LogError("Failed to send object to PDM. No objects sent.");
                    _mainFormView?.ShowMessage("Error", "Failed to send object to PDM. Reconnecting...", MessageType.Error);
                    HandleStateEvent(EVLAZA.Core.StateMachine.PDMStateEvent.ConnectionDropped);
                    return;
                }
            }
            else
            {
                AppLogger.LogError($"Invalid state for adding an object to the system {CurrentState}");
                _mainFormView?.ShowMessage("Error", $"Invalid state for adding an object to the system. Are you ONLINE or OFFLINE (Bottom Left of screen)? Any other state and this will fail.", MessageType.Error);
            }
        }

        /// <summary>
        /// Edits an existing object in the system. Sends request to PDM first,
        /// then updates local repository when confirmation is received.
        /// Blocks until confirmation is received or timeout occurs.
        /// </summary>
        /// <param name="obj">The object to edit (will update the object with matching ObjectID)</param>
        public void EditObjectToSystem(PDMobjBaseClass obj) => EditObjectToSystem(obj, null);

        public void EditObjectToSystem(PDMobjBaseClass obj, SerializeDataType? dataType)
        {
            if (CurrentState == EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                AppLogger.LogInformation($"📦 Editing object {obj.Name} locally (offline mode).");
                AddObjectCore(obj);
            }
            else if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation($"📤 Editing object {obj.Name} on PDM and awaiting confirmation of edit success...");
                // Send to device and wait for confirmation (blocking)
                var responseObjs = CommService.SendObjectsToPDM(new List<PDMobjBaseClass>() { obj });

                foreach (var responseObj in responseObjs)
                {
                    // Report requests are added for output links only when the edited object is a
                    // denumerator.
                    if (obj is objDenumerator)
                    {
                        var outputLinks = obj.GetOutputLinkIdsFW();
                        foreach (var id in outputLinks)
                        {
                            ReportingService.AddObject(id);
                        }
                    }
                }

                // UI will be refreshed automatically via object reception events
            }
            else if (CurrentState == AwaitingSingleObjectSentConfirmationState.Instance)
            {
                AppLogger.LogInformation($"📤 Queueing object {obj.Name} to PDM and awaiting confirmation...");
            }
            else
            {
                AppLogger.LogError($"Invalid state for editing an object {CurrentState}");
                _mainFormView?.ShowMessage("Error", $"Invalid state for editing an object", MessageType.Error);
            }
        }

        /// <summary>
        /// Edits multiple existing objects in the system. Sends request to PDM first,
        /// then updates local repository when confirmation is received.
        /// Blocks until confirmation is received or timeout occurs.
        /// </summary>
        /// <param name="objs">The objects to edit (will update the objects with matching ObjectIDs)</param>
        public void EditObjectsToSystem(IEnumerable<PDMobjBaseClass> objs)
        {
            if (CurrentState == EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                foreach (var obj in objs)
                {
                    AppLogger.LogInformation($"📦 Editing object {obj.Name} locally (offline mode).");
                    AddObjectCore(obj);
                }
            }
            else if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
            {
                var objsReturned = CommService.SendObjectsToPDM(objs);
                foreach (var retObj in objsReturned)
                {
                    if (retObj is objDenumerator)
                    {
                        var outputLinks = retObj.GetOutputLinkIdsFW();
                        foreach (var id in outputLinks)
                        {
                            ReportingService.AddObject(id);
                        }
                    }
                }

            }
            else
            {
                AppLogger.LogError($"Invalid state for editing objects {CurrentState}");
                _mainFormView?.ShowMessage("Error", $"Invalid state for editing objects", MessageType.Error);
            }
        }

        public void RemoveObjectFromSystemById(int id)
        {
            var objToRemove = _repo.GetById(id);
            if (objToRemove != null)
                RemoveObjectFromSystem(objToRemove);
        }

        /// <summary>
        /// Removes an object from the global system. Handles all states, including:
        /// 1) Removing directly from repo when Offline
        /// 2) Sending removal request to PDM device then removing from repo when online
        /// </summary>
        public void RemoveObjectFromSystem(PDMobjBaseClass obj)
        {
            if (CurrentState == EVLAZA.Core.StateMachine.WorkingOfflineState.Instance)
            {
                AppLogger.LogInformation($"🗑️ Removing object {obj.Name} locally (offline mode).");
                _repo.RemoveById(obj.ObjectID);

                RefreshUI();
            }
            else if (CurrentState == EVLAZA.Core.StateMachine.WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation($"🗑️ Removing object {obj.Name} and sending to PDM.");

                // Online, only reporting is updated here. The repository entry is removed when the
                // device confirms the removal through HandlePDMObjectRemoved.
                foreach (var outputLinkId in obj.GetOutputLinkIdsFW())
                {
                    ReportingService.RemoveObject(outputLinkId);
                }

                CommService.RemovePDMObject(obj);
            }
            else
            {
                // In any state other than offline or online this throws. ResetRepoToBlank, which
                // calls it for every object, throws as well.
                throw new Exception("Invalid state for removing object from system.");
            }
        }

        #endregion

        public void CreateApex24PinList()
        {
            PinsControllerInstance.CreateApex24PinSet();
            AppLogger.LogInformation("Pins set created.");
        }

        /// <summary>
        /// Interface to add to repository a new base set of objects for the database.
        /// All offline edits are added here
        /// </summary>
        public void BuildEmptyDBase()
        {
            AppLogger.LogInformation("Coordinator: Building empty database...");
            // A new design must start at t=0.
            SimulationService.Stop();
            SimulationService.Reset();
            _repo.Clear();

            // reset the object ID counter to start fresh from 1
            _repo.ResetObjectIdCounter();

            // create system object
            var system = new objSystemStats(Instance.GetNewObjectVersion());
            system.Name = "System";
            // The datalogger and status reporting objects depend on these fixed IDs for their
            // default triggers, so the IDs are set by hand, not taken from the counter.
            system.ObjectID = InternalObjectIDs.SystemStats; // System object should always have ID 1
            system.X = 100;
            system.Y = 100;
            AddObjectCore(system);

            // create datalogger
            var datalogger = new objOnboardDatalogger(GetNewObjectVersion());
            datalogger.Name = "Datalogger";
            datalogger.ObjectID = InternalObjectIDs.OnboardDatalogger; // Datalogger uses default triggers that are defined by ID 02
            datalogger.X = 100;
            datalogger.Y = 400;
            AddObjectCore(datalogger);

            // create statreporting
            var statReporting = new objStatusReporting(Instance.GetNewObjectVersion());
            statReporting.Name = "Status Reporting";
            statReporting.ObjectID = InternalObjectIDs.StatusReporting; // Status reporting uses default triggers that are defined by ID 03
            statReporting.X = 100;
            statReporting.Y = 180;
            AddObjectCore(statReporting);

            RefreshUI();
        }

        /// <summary>
        /// Clears repo, optionally sends to PDM
        /// </summary>
        public void ResetRepoToBlank()
        {
            AppLogger.LogInformation("Coordinator: Performing SYSTEM WIPE (remove all objects & rebuild from blank).");

            // The list is copied first because offline removal changes the repository while the
            // loop runs.
            var toRemove = _repo.GetAll().ToList();
            foreach (var obj in toRemove)
            {
                RemoveObjectFromSystem(obj);
            }

            // Re-create the blank design
            if (CurrentState == WorkingOfflineState.Instance)
            {
                _repo.ResetObjectIdCounter();

                var system = new objSystemStats(GetNewObjectVersion()) { Name = "System", ObjectID = InternalObjectIDs.SystemStats, X = 100, Y = 100 };
                AddObjectToSystem(system);

                var datalogger = new objOnboardDatalogger(GetNewObjectVersion()) { Name = "Datalogger", ObjectID = InternalObjectIDs.OnboardDatalogger, X = 100, Y = 400 };
                AddObjectToSystem(datalogger);

                var statReporting = new objStatusReporting(GetNewObjectVersion()) { Name = "Status Reporting", ObjectID = InternalObjectIDs.StatusReporting, X = 100, Y = 180 };
                AddObjectToSystem(statReporting);

                RefreshUI();
                // Every open window rebuilds from the repo.
                NotifyDesignChanged();

                _mainFormView?.ShowMessage("System Wipe", "All objects have been removed and a fresh blank offline design has been created.", MessageType.Info);
            }
            else if (CurrentState == WorkingOnlineState.Instance)
            {
                // In online state, the PDM will remove objects asynchronously.
                _mainFormView?.ShowMessage("System Wipe", "All objects are being removed from the PDM. The design will be blank once the device finishes processing.", MessageType.Info);

                // For the reset button, always recreate the System object after a wipe
                var system = new objSystemStats(GetNewObjectVersion());
                system.Name = "System";
                system.ObjectID = InternalObjectIDs.SystemStats;
                AddObjectToSystem(system);

                var datalogger = new objOnboardDatalogger(GetNewObjectVersion()) { Name = "Datalogger", ObjectID = InternalObjectIDs.OnboardDatalogger, X = 100, Y = 400 };
                AddObjectToSystem(datalogger);

                var statReporting = new objStatusReporting(GetNewObjectVersion()) { Name = "Status Reporting", ObjectID = InternalObjectIDs.StatusReporting, X = 100, Y = 180 };
                AddObjectToSystem(statReporting);
            }
        }
        /// <summary>
        /// Handle a connection status change from the device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleDeviceStatusChanged(object sender, EVLAZA.Comms.DeviceStatus e)
        {
            // Connection is gated on BOTH the open channel AND a valid device info
            // packet, so version checks never run against blank device info.
            if (e == EVLAZA.Comms.DeviceStatus.CONNECTED)
            {
                // The channel being open is only half of the connection gate.
                // ConnectionEstablished waits until a device info packet has also been accepted,
                // so version checks never run against blank device info. The two can arrive in
                // either order, and each side calls TryRaiseConnectionEstablished.
                lock (_connectionGateLock) { _channelConnected = true; }
                _disconnectRequested = false;
                TryRaiseConnectionEstablished();
            }
            else if (e == EVLAZA.Comms.DeviceStatus.CLOSED)
            {
                lock (_connectionGateLock)
                {
                    _channelConnected = false;
                    // Both flags are cleared on close, so the next connection has to receive a
                    // fresh device info packet before ConnectionEstablished can fire again.
                    _deviceInfoReceived = false;
                }

                // A close that DisconnectDevice asked for is no dropped link: the state that asked
                // for it moves on by itself.
                if (_disconnectRequested) { _disconnectRequested = false; AppLogger.LogInformation("Device disconnected on request"); return; }
                AppLogger.LogInformation("🚨 Device disconnected");
                HandleStateEvent(PDMStateEvent.ConnectionDropped);
            }

            AppLogger.LogInformation($"Coordinator: Device Status Updated - Connected: {e == EVLAZA.Comms.DeviceStatus.CONNECTED}");
        }

        /// <summary>
        /// Raises <see cref="PDMStateEvent.ConnectionEstablished"/> only when the
        /// channel is open AND a valid device info packet has been accepted.
        /// </summary>
        private void TryRaiseConnectionEstablished()
        {
            bool ready;
            // The flags are read together under the lock, then the event is raised outside it, so
            // the state machine never runs while the lock is held.
            lock (_connectionGateLock) { ready = _channelConnected && _deviceInfoReceived; }
            if (ready)
            {
                HandleStateEvent(PDMStateEvent.ConnectionEstablished);
            }
        }

        /// <summary>
        /// Add progress reporting. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="percentage"></param>
        private void HandlePdmObjectAddProgressUpdatePerc(object sender, int percentage)
        {
            AppLogger.LogInformation($"Coordinator: Object add progress update - {percentage}% complete.");
            // A percentage of zero or below hides the progress bar instead of showing it.
            if (percentage <= 0)
            {
                _mainFormView?.HideProgressBar();
                return;
            }
            _mainFormView?.ShowProgressBar("Adding Object", "Please wait...", 0, 100, percentage);
        }

        /// <summary>
        /// Event handler for reporting rate changes from comms
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="rate"></param>
        private void HandleReportRateChanged(object sender, double rate)
        {
            _mainFormView.UpdateRefreshRate(rate);
        }

        /// <summary>
        /// Memory use percentage above which a warning is shown
        /// </summary>
        static uint MaxMemoryUse = 90;
        private void HandlePDMMemoryUpdate(object sender, uint uTaskerMemoryPercUse, uint mallocPercUse)
        {
            _mainFormView.UpdateMemoryUse(uTaskerMemoryPercUse, mallocPercUse);

            // The warning fires only when a value is strictly above 90. A value of exactly 90 does
            // not trigger it.
            if (uTaskerMemoryPercUse > MaxMemoryUse || mallocPercUse > MaxMemoryUse)
            {
                AppLogger.LogInformation($"⚠️ Memory usage high: uTasker {uTaskerMemoryPercUse}%, malloc {mallocPercUse}%");
                _mainFormView.ShowMessage("Memory Usage Warning", $"High memory usage detected: {uTaskerMemoryPercUse}% and {mallocPercUse}%.", MessageType.Warning);
            }
        }

        /// <summary>
        /// Handles PDM info coming in
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePDMInfoAvailable(object sender, DeviceInformationModel e)
        {
            // The device info is stored before the flag is set. By the time the gate opens,
            // Repository.DeviceInfo already holds this device's version, which GetNewObjectVersion
            // and the online load check read.
            _repo.SetDeviceInfo(e);
            // ConnectionEstablished is gated on BOTH the open channel AND this
            // info packet via TryRaiseConnectionEstablished().
            lock (_connectionGateLock) { _deviceInfoReceived = true; }
            TryRaiseConnectionEstablished();
        }
        /// <summary>
        /// When a PDM object is received from the device, we need to handle it appropriately.
        /// This includes adding it to the repository if it's new, or updating an existing one.
        /// </summary>
        /// <param name="sender"></param>
        private void HandlePDMObjectReceived(object sender, PDMobjBaseClass receivedObj)
        {
            AppLogger.LogInformation($"Coordinator: Received object '{receivedObj.Name}' (ID: {receivedObj.ObjectID}) from CommService.");

            // Objects from the device replace a local copy with the same ID. Otherwise they go
            // through AddObjectCore, which also registers their report requests.
            if (_repo.GetById(receivedObj.ObjectID) != null)
            {
                AppLogger.LogInformation($"   Object ID {receivedObj.ObjectID} already exists. Updating...");
                _repo.UpdateObject(receivedObj);
            }
            else
            {
                AppLogger.LogInformation($"   Adding new object ID {receivedObj.ObjectID} to repository.");

                AddObjectCore(receivedObj);
            }

            RefreshUI();
        }

        /// <summary>
        /// Handles deserialization errors from the firmware
        /// </summary>
        private void HandleDeserializationError(int objectId, string errorMessage)
        {
            AppLogger.LogError($"Deserialization failed for object ID {objectId}: {errorMessage}");
            _mainFormView?.ShowMessage("Deserialization Error", 
                $"Failed to deserialize object ID {objectId}:\n{errorMessage}\n\nThis may indicate a firmware/UI version mismatch or data corruption.", 
                MessageType.Error);
        }
        /// <summary>
        /// Handle when a PDM object is removed from the device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePDMObjectRemoved(object sender, int e)
        {
            AppLogger.LogInformation($"Coordinator: Received object removal notification for ID {e}.");
            var objToRemove = _repo.GetById(e);
            if (objToRemove != null)
            {
                // The object is looked up before it is removed so that its output links can still
                // be read and taken out of reporting.
                _repo.RemoveById(e);

                var outputLinks = objToRemove.GetOutputLinkIdsFW();
                foreach(var id in outputLinks)
                    ReportingService.RemoveObject(id);

                AppLogger.LogInformation($"   Object ID {e} removed from repository.");

                RefreshUI();
            }
            else
            {
                AppLogger.LogInformation($"   Object ID {e} not found in repository.");
            }
        }

        /// <summary>
        /// Forces the current view to redraw the graphical display.
        /// </summary>
        private void RefreshUI()
        {
            _mainFormView?.RefreshDisplay();
        }

        public string GetTriggerSourceInfo(TriggerSource triggerSource)
        {
            // Each missing piece gets its own readable message instead of an exception.
            if (triggerSource == null) return "Trigger source is null.";
            var sourceObject = _repo.GetById(triggerSource.SourceObjectID);
            if (sourceObject == null) return "Source object not found.";

            string objectName = sourceObject.Name ?? "Unnamed Object";

            // Find the output link name
            string outputLinkName = "Unknown Link";
            if (sourceObject.OutputLinks != null)
            {
                var outputLink = sourceObject.OutputLinks.FirstOrDefault(ol => ol.OutputLinkID == triggerSource.OutputLinkID);
                if (outputLink != null)
                {
                    outputLinkName = outputLink.OutputLinkName ?? "Unnamed Link";
                }
            }

            return $"{objectName}: {outputLinkName}";
        }

        /// <summary>
        /// Sends a request to the Coordinator/Comms to change CAN parameters
        /// </summary>
        public bool UpdateCanConfiguration(byte busId, byte currentId, byte newId, CanBaudRate currentBaudRate, CanBaudRate newBaudRate, bool changeId, bool changeBaud)
        {
            // Pass everything to the comms service
            return CommService.ConfigureCanBus(busId, currentId, newId, currentBaudRate, newBaudRate, changeId, changeBaud);
        }

        public int GetNewObjectVersion()
        {
            // New objects take the connected device's object version, held in
            // Repository.DeviceInfo.
            return _repo.DeviceInfo.Version;
        }

        public void Dispose()
        {
            AppLogger.LogInformation("Disposing PDMApplicationCoordinator...");
            // Only the services created in the constructor are disposed. The singleton
            // PinsController is not disposed here.
            ChangeHandler?.Dispose();
            CommService?.Dispose();
            ReportingService?.Dispose();
            SimulationService?.Dispose();
            // The singleton is disposed once at shutdown. SuppressFinalize has no finalizer to
            // skip here.
            GC.SuppressFinalize(this);
            AppLogger.LogInformation("PDMApplicationCoordinator disposed.");
        }
    }
}
