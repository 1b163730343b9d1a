// In EVLAZA.Core namespace
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVLAZA.Comms;
using EVLAZA.Comms.Channels;
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Enumerations;
using Status = EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Modules;
using EVLAZA.Comms.Messages.Models;
using EVLAZA.Comms.Messages.Reporting;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects; // For PDMobjBaseClass, specific PDM types
using EVLAZA.UI.Model.PortScan; // Assuming this is where PortScanModel is

namespace EVLAZA.Core
{    // Service to handle communication with PDM devices, encapsulating protocol logic.

    /// <summary>
    /// Sits between the UI and ProtocolService. It relays device status, sorts every incoming frame
    /// by message class into typed events, and offers request methods that check the coordinator's
    /// state first. Those request methods wait on AwaitResponse, so they block the calling thread
    /// until a reply or a failure. The memory percentages and the last reported byte counts live in
    /// fields that several of these paths overwrite in turn.
    /// </summary>
    public class PDMCommunicationService : IDisposable
    {
        // ProtocolService is needed by this service (and UI for now)
        public ProtocolService ProtocolService { get; private set; }
        // PortScanModel is also needed temporarily by the UI. Exposing it allows UI to use it.
        public PortScanModel PortScanModel { get; private set; }

        // State Change Notification: UI listens to this event from the service.
        public event EventHandler<DeviceStatus>? DeviceStatusChanged;
        // --- Expose Events FROM ProtocolService ---
        public event EventHandler<DeviceInformationModel>? PDMInfoAvailable;

        /// <summary>
        /// Subscribers receive the uTasker percentage first and the malloc percentage second. Every
        /// raise site in this class passes PercUsedUtaskerMemory, then PercUsedMallocMemory, so a
        /// handler that swaps the two would show the wrong pool.
        /// </summary>
        public delegate void PDMMemoryUpdateHandler(object sender, uint uTaskerPercUse, uint mallocPercUsed);
        public event PDMMemoryUpdateHandler? PDMMemoryUpdate;
        /// <summary>
        /// Carries the pool array from a GetStorageStatsResponse unchanged; HandleSysMessages is
        /// the only place in this class that raises it.
        /// </summary>
        public event EventHandler<PoolSummary[]>? PDMStorageStatsUpdate;

        // --- Expose Events FROM WorkingOnlineState ---
        public event EventHandler<double>? ReportingRateChanged;

        // Raise or Forward the event
        private double reportingRateHz_;
        /// <summary>
        /// Holds the measured reporting rate in frames per second; HandleReportingMessages writes
        /// it at most once per measuring window.
        /// </summary>
        public double reportingRateHz
        {
            get => reportingRateHz_;
            set
            {
                // The event fires on every assignment, even when the new value equals the old one;
                // the 0.1 Hz threshold that limits updates lives in HandleReportingMessages, not
                // here.
                reportingRateHz_ = value;

                ReportingRateChanged?.Invoke(this, reportingRateHz_);
            }
        }

        /// <summary>
        /// The last known usage percentages are overwritten by the PDM info baseline, each
        /// partial-update reply, each object-upload reply and each received module, so whichever
        /// reply came last wins.
        /// </summary>
        public uint PercUsedMallocMemory = 0;
        public uint PercUsedUtaskerMemory = 0;
        // --- Last memory usage (bytes) reported by the PDM, used to log per-object deltas ---
        private uint _lastMallocBytes = 0;
        /// <summary>
        /// These hold the byte counts from the most recent reply. SendObjectsToPDM logs each new
        /// value as a delta against the previous one. HandleGetModuleResponse also overwrites them,
        /// so the first delta after a sync is measured against the last module read.
        /// </summary>
        private uint _lastUtaskerBytes = 0;
        /// <summary>
        /// Running total of reporting frames, incremented under _rateLock and never reset.
        /// </summary>
        private int _reportCount = 0;
        /// <summary>
        /// Counts the reporting frames seen in the current rate window; it is reset to zero each
        /// time a rate is computed.
        /// </summary>
        private int _messagesInLastSecond = 0;
        /// <summary>
        /// Raised for a FactoryResetResponse that arrives through the MessageFrameReceived path,
        /// separately from the value FactoryResetPDM returns.
        /// </summary>
        public event EventHandler<MessageFrame>? PDMFactoryResetMessageReceived; // Event for factory reset message received

        public event EventHandler<MessageFrame>? PDMCANKeypadConfigResponseReceived; // Event for CAN Keypad config response

        /// <summary>
        /// Raised once per module that deserializes into a PDM object, after its default position
        /// and, for a Denumerator, its output links have been set.
        /// </summary>
        public event EventHandler<PDMobjBaseClass>? PDMObjectReceived;

        // Event to notify during bulk PDM object send progress
        public event EventHandler<int>? PdmObjectAddProgressUpdatePerc;

        // Event to notify about deserialization errors
        public event Action<int, string>? DeserializationErrorOccurred;

        /// <summary>
        /// Carries only the numeric Id from a RemovePDMObjResponse, not the object itself.
        /// </summary>
        public event EventHandler<int>? PDMObjectRemoved; // Event for when a PDM object is removed

        /// <summary>
        /// Receives every FirmwareUpdate-class frame unfiltered; this service does not inspect
        /// their contents.
        /// </summary>
        public event EventHandler<MessageFrame>? PDMObjectFirmwareUpdateMessageReceived; // Event for when a firmware update message is received




        /// <summary>
        /// Raised only for SendReportResponse frames, after the rate counters have been updated for
        /// that frame.
        /// </summary>
        public event EventHandler<SendReportResponse>? LiveDataReportReceived; // The name the UI wants to listen to

        private DateTime _lastReportTimestamp = DateTime.MinValue;
        /// <summary>
        /// DateTime.MinValue marks that no rate window has started yet; the first reporting frame
        /// replaces it with the current time.
        /// </summary>
        private DateTime _lastRateCalculation = DateTime.MinValue;
        /// <summary>
        /// Guards _messagesInLastSecond, _reportCount and _lastRateCalculation, which change on
        /// whatever thread raises MessageFrameReceived.
        /// </summary>
        private readonly object _rateLock = new object();


        // --- Constructor ---
        public PDMCommunicationService()
        {
            // Initialize the components this service orchestrates
            ProtocolService = new ProtocolService(); // Create new instance

            // Hook up the service's internal ProtocolService events directly
            ProtocolService.DeviceStatusChanged += HandleDeviceStatusChanged;
            // Every frame the protocol layer delivers enters through HandleMessageFrameReceived;
            // Dispose removes both subscriptions before it disposes the ProtocolService.
            ProtocolService.MessageFrameReceived += HandleMessageFrameReceived;


            // Initialize PortScanModel here (UI will get it from CommunicationService)
            // Pass the created ProtocolService instance to PortScanModel's constructor
            PortScanModel = new PortScanModel(ProtocolService);


            AppLogger.LogInformation("PDMCommunicationService initialized. Subscribed directly to ProtocolService events.");
        }


        #region messageFrameHandling
        private void HandleDeviceStatusChanged(object? sender, DeviceStatus e)

        {
            // Re-raises the status with this service as sender, so subscribers see the service
            // rather than the ProtocolService.
            DeviceStatusChanged?.Invoke(this, e);
        }

        private void HandleMessageFrameReceived(object? sender, MessageFrame messageFrame)
        {
            // An exception from any handler below, or from a subscriber of the events they raise,
            // is logged here and swallowed. It therefore cannot escape into ProtocolService's
            // event raise; the failing frame is simply dropped.
            try
            {
                // Add more MessageClass cases here for other message types later
                if (messageFrame.Class == EVLAZA.Comms.Messages.Enumerations.Class.MessageClass.Sys)
                {
                    HandleSysMessages(messageFrame);
                }
                else if (messageFrame.Class == EVLAZA.Comms.Messages.Enumerations.Class.MessageClass.Modules)
                {
                    HandleModulesMessages(messageFrame);
                }
                else if (messageFrame.Class == EVLAZA.Comms.Messages.Enumerations.Class.MessageClass.Reporting)
                {
                    HandleReportingMessages(messageFrame);
                }
                else if (messageFrame.Class == EVLAZA.Comms.Messages.Enumerations.Class.MessageClass.FirmwareUpdate)
                {
                    AppLogger.LogInformation($"Handling FW Update Message.");
                    PDMObjectFirmwareUpdateMessageReceived?.Invoke(this, messageFrame);
                }
                else
                {
                    // Log or ignore other message classes for now
                    AppLogger.LogInformation($"Received message with unhandled Class: {messageFrame.Class} (Type: {messageFrame.GetType().Name})");
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogInformation($"Error processing received message {messageFrame.GetType().Name}: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
            }
        }

        // --- Protocol Event Handlers ---
        private void HandleSysMessages(MessageFrame messageFrame)
        {
            // Only four Sys frame types are acted on; any other Sys frame falls through without a
            // log entry, unlike unknown classes in HandleMessageFrameReceived.
            if (messageFrame is GetPDMInfoResponse getPDMInfoResponse)
            {
                HandleGetPDMInfoResponse(getPDMInfoResponse);
            }
            // Add cases if the PDM device also reports data entities or other system messages directly
            else if (messageFrame is GetDataEntityListResponse getDataEntityListResponse)
            {
                HandleGetDataEntityListResponse(getDataEntityListResponse);
            }
            else if (messageFrame is FactoryResetResponse factoryResetResponse)
            {
                PDMFactoryResetMessageReceived?.Invoke(this, factoryResetResponse);
            }
            else if (messageFrame is GetStorageStatsResponse storageStatsResponse)
            {
                PDMStorageStatsUpdate?.Invoke(this, storageStatsResponse.PoolStats);
            }

        }

        private void HandleGetPDMInfoResponse(GetPDMInfoResponse getPDMInfoResponse)
        {
            AppLogger.LogInformation($"Handling GetPDMInfoResponse. Product: {getPDMInfoResponse.productName}, FW: {getPDMInfoResponse.PDMFwVersion}");

            // Builds the device model from the response, passing an empty string as the last
            // constructor argument, and copies the memory totals and percentages in through the
            // initializer.
            var pdmInfo = new DeviceInformationModel(
              getPDMInfoResponse.productName,
              getPDMInfoResponse.modelName,
              getPDMInfoResponse.version,
              getPDMInfoResponse.PDMFwVersion,
              getPDMInfoResponse.UUID,
              ""
            )
            {
                TotalMallocMemory = getPDMInfoResponse.TotalMallocMemory,
                TotalUtaskerMemory = getPDMInfoResponse.TotalUtaskerMemory,
                PercUsedMallocMemory = getPDMInfoResponse.PercUsedMallocMemory,
                PercUsedUtaskerMemory = getPDMInfoResponse.PercUsedUtaskerMemory
            };

            // Raise the service's own event to notify subscribers (like the UI)
            PDMInfoAvailable?.Invoke(this, pdmInfo);

            // Update service-level memory usage
            PercUsedMallocMemory = pdmInfo.PercUsedMallocMemory;
            // Caches the percentages so later memory events can still report them when the
            // repository has no device info.
            PercUsedUtaskerMemory = pdmInfo.PercUsedUtaskerMemory;
            // The used-byte figures are computed in long because total times percent can exceed
            // the uint range for totals above about 42.9 million bytes. For example, 200000 B
            // total at 25 % logs 200000 * 25 / 100 = 50000 B used, with integer division dropping
            // any remainder.
            AppLogger.LogInformation(
                $"[MemTrack] Baseline | " +
                $"uTasker: {PercUsedUtaskerMemory}% of {pdmInfo.TotalUtaskerMemory}B " +
                $"({(long)pdmInfo.TotalUtaskerMemory * PercUsedUtaskerMemory / 100}B used) | " +
                $"Malloc: {PercUsedMallocMemory}% of {pdmInfo.TotalMallocMemory}B " +
                $"({(long)pdmInfo.TotalMallocMemory * PercUsedMallocMemory / 100}B used)");
            PDMMemoryUpdate?.Invoke(this, PercUsedUtaskerMemory, PercUsedMallocMemory);
        }

        private void HandleGetDataEntityListResponse(GetDataEntityListResponse getEntityListResponse)
        {
            AppLogger.LogInformation($"Handling GetDataEntityListResponse. Count: {getEntityListResponse.NumDataEntities}");

            // The PDM reports every available object id in one response; request each module individually.
            for (int i = 0; i < getEntityListResponse.NumDataEntities; i++)
            {
                // Ids must hold at least NumDataEntities entries. A shorter array throws
                // IndexOutOfRangeException, which HandleMessageFrameReceived catches after the
                // earlier requests were already sent, and the state event below is then never
                // raised.
                uint id = getEntityListResponse.Ids[i];
                AppLogger.LogInformation($"Sync: requesting module #{id}");

                // No AwaitResponse here, so the loop does not wait. Each GetPDMObjResponse comes
                // back later through MessageFrameReceived into HandleGetModuleResponse, in
                // whatever order and timing the device replies.
                ProtocolService.SendMessageFrame(new GetPDMObjRequest(id));



            }

            AppLogger.LogInformation($"✅ Finished requesting all {getEntityListResponse.NumDataEntities} modules.");
            // Raised as soon as the last request is sent, not after the replies arrive, so code
            // reacting to this state event cannot assume that all PDMObjectReceived events have
            // fired yet.
            PDMApplicationCoordinator.Instance.HandleStateEvent(PDMStateEvent.RemoteObjectsCollected);
        }

        // API Surface:
        // Strongly typed, domain-specific methods
        public bool ConfigureCanBus(byte busId, byte currentId, byte newId, PDMObjects.CanBaudRate currentBaudRate, PDMObjects.CanBaudRate newBaudRate, bool changeId, bool changeBaud)
        {
            // Compares by reference against the singleton, so only that exact state allows the
            // request; any other state returns false without sending anything.
            if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOnlineState.Instance) // Ensure we are in a connected, main operational state
            {
                AppLogger.LogInformation("Not connected. Cannot set CAN config.");
                return false;
            }

            AppLogger.LogInformation($"Sending CAN Config Update: NewID={newId}, NewBaud={newBaudRate}...");

            try
            {
                var message = new SetKeypadConfigRequest(busId, currentId, newId, currentBaudRate, newBaudRate, changeId, changeBaud);

                // This MUST be a synchronous call (sending then awaiting)
                var response = ProtocolService.SendMessageFrame(message).AwaitResponse();

                // Any reply that is a MessageResponse counts here, whatever its concrete type; a
                // null reply or any other frame type returns false.
                if (response is MessageResponse ackResponse)
                {
                    AppLogger.LogInformation($"CAN Config response: {ackResponse.Status}");
                    return ackResponse.Status == Status.MessageStatus.Success;
                }
                else
                {
                    AppLogger.LogInformation("No response received for CAN Config request.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building the request, sending it or awaiting the reply all end
                // here as false.
                AppLogger.LogError($"ERROR sending CAN Config: {ex.Message}");
                return false;
            }
        }

        public bool FactoryResetPDM(bool RequestReboot)
        {
            // Must be in a connected state to perform a reset
            if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation("Not connected. Cannot perform factory reset.");
                return false;
            }

            // The state moves to AwaitingBlankConfirmation before the request is sent. This method
            // never moves it back, so the coordinator stays there even when the reset fails or no
            // reply comes.
            PDMApplicationCoordinator.Instance.ChangeState(AwaitingBlankConfirmation.Instance);

            AppLogger.LogInformation("Performing factory reset on PDM...");

            try
            {
                var message = new FactoryResetRequest(RequestReboot);

                // This MUST be a synchronous call
                var response = ProtocolService.SendMessageFrame(message).AwaitResponse() as FactoryResetResponse;

                // The as-cast above turns a reply of any other type into null, which is then
                // treated the same as no reply at all.
                if (response is not null)
                {
                    AppLogger.LogInformation($"Factory reset response received. Status: {response.Status}");
                    return response.Status == Status.MessageStatus.Success;
                }
                else
                {
                    AppLogger.LogInformation("No response received for factory reset request.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogInformation($"ERROR during factory reset: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Sends one object, with the chosen SerializeDataType, through a blocking
        /// EditPDMObjRequest. It returns true only when the reply is an EditPDMObjResponse with
        /// Success. On success it also recomputes both memory percentages from the reply's byte
        /// counts and raises PDMMemoryUpdate.
        /// </summary>
        public bool SendObjectPartialUpdate(PDMobjBaseClass obj, SerializeDataType dataType)
        {
            // 1. Basic preconditions
            if (obj == null)
            {
                AppLogger.LogInformation("Attempted to send partial update for a null object.");
                return false;
            }

            if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation($"Not connected. Cannot send partial update for object '{obj.Name}'.");
                return false;
            }

            AppLogger.LogInformation($"Sending partial update ({dataType}) for object '{obj.Name}' (ID={obj.ObjectID}) to PDM...");

            try
            {
                // Raised before the request is built, so an exception while serializing the object
                // leaves this event without a matching ObjectAddEditConfirmed.
                PDMApplicationCoordinator.Instance.HandleStateEvent(PDMStateEvent.SendingObjectAddRequest);
                var message = new EditPDMObjRequest(obj, dataType); //serializes the object

                var response = ProtocolService.SendMessageFrame(message).AwaitResponse() as EditPDMObjResponse;

                if (response is not null)
                {
                    AppLogger.LogInformation($"Partial update response received for object '{obj.Name}'. Status: {response.Status}");
                    if (response.Status == Status.MessageStatus.Success)
                    {
                        PDMApplicationCoordinator.Instance.HandleStateEvent(PDMStateEvent.ObjectAddEditConfirmed);

                        // Notify observers of success
                        PdmObjectAddProgressUpdatePerc?.Invoke(this, 1);
                    }
                    else
                    {
                        AppLogger.LogError($"Failed to send partial update for object '{obj.Name}'. Status: {response.Status}");
                        // This throw is caught by the catch at the end of this same method, which
                        // logs again and returns false; it never reaches the caller.
                        throw new Exception($"Failed to edit object '{obj.Name}'. Status: {response.Status}");
                    }



                    // --- IMPLEMENT STATE UPDATES ---
                    DeviceInformationModel pdminfo = PDMApplicationCoordinator.Instance.Repository.DeviceInfo;
                    // Without device info, the percentages keep their previous values and the
                    // event below still fires with them.
                    if (pdminfo != null)
                    {
                        // Worked example: 30000 malloc bytes used of 120000 total gives 30000 *
                        // 100 / 120000 = 25. A total of zero yields 0 instead of dividing by zero.
                        PercUsedMallocMemory = (uint)(pdminfo.TotalMallocMemory > 0
                            ? (response.MallocBytesUsed * 100) / pdminfo.TotalMallocMemory
                            : 0);

                        PercUsedUtaskerMemory = (uint)(pdminfo.TotalUtaskerMemory > 0
                            ? (response.uTaskerBytesUsed * 100) / pdminfo.TotalUtaskerMemory
                            : 0);
                    }
                    PDMMemoryUpdate?.Invoke(this, PercUsedUtaskerMemory, PercUsedMallocMemory);
                }
                else
                {
                    AppLogger.LogInformation($"No response received for partial update of object '{obj.Name}'.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogError($"ERROR sending partial update for object '{obj.Name}': {ex.Message}");
                return false;
            }
            // Reached only on the success path, since every failure branch above returns false
            // first.
            return true;

        }

        /// <summary>
        /// Uploads objects one at a time, waiting for each reply, and returns the objects the PDM
        /// confirmed, in send order. The first unsupported type, missing reply, non-success status
        /// or exception stops the batch, so later objects stay unsent and absent from the result.
        /// </summary>
        public IEnumerable<PDMobjBaseClass> SendObjectsToPDM(IEnumerable<PDMobjBaseClass> objects)
        {
            var sent = new List<PDMobjBaseClass>(); // <- collect successful sends

            // objects is enumerated by Any here, by the loop, and by Count() after every confirmed
            // send, so a lazily built sequence is evaluated several times and must yield the same
            // items each time.
            if (objects is null || !objects.Any())
            {
                AppLogger.LogInformation("Attempted to send an empty or null object collection.");
                return sent;
            }

            if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation("Not connected. Cannot send objects.");
                return sent;
            }

            foreach (var obj in objects)
            {
                // Raised for every object before the type check, including one that is then
                // rejected as unsupported.
                PDMApplicationCoordinator.Instance.HandleStateEvent(PDMStateEvent.SendingObjectAddRequest);

                // Type support check
                if (!(obj.ObjectType == PDMObjectType.AnalogInput || obj.ObjectType == PDMObjectType.PowerOutput
                || obj.ObjectType == PDMObjectType.DigitalInput || obj.ObjectType == PDMObjectType.SystemStats
                || obj.ObjectType == PDMObjectType.MathsBlock || obj.ObjectType == PDMObjectType.LogicBlock
                || obj.ObjectType == PDMObjectType.CANInputMessage || obj.ObjectType == PDMObjectType.CANOutputMessage
                || obj.ObjectType == PDMObjectType.Constant || obj.ObjectType == PDMObjectType.Variable
                || obj.ObjectType == PDMObjectType.CANKeyPad || obj.ObjectType == PDMObjectType.Timer
                || obj.ObjectType == PDMObjectType.Counter || obj.ObjectType == PDMObjectType.TransferFunction1D
                || obj.ObjectType == PDMObjectType.ModuleBlinker || obj.ObjectType == PDMObjectType.ModuleWiper
                || obj.ObjectType == PDMObjectType.ModuleLighting || obj.ObjectType == PDMObjectType.Hysteresis
                || obj.ObjectType == PDMObjectType.Denumerator || obj.ObjectType == PDMObjectType.Multiplexer
                || obj.ObjectType == PDMObjectType.LevelSwitch || obj.ObjectType == PDMObjectType.FreqInput
                || obj.ObjectType == PDMObjectType.PidRegulator || obj.ObjectType == PDMObjectType.Connector
                || obj.ObjectType == PDMObjectType.ToggleLatch || obj.ObjectType == PDMObjectType.BiDirMotor
                || obj.ObjectType == PDMObjectType.OnboardDatalogger || obj.ObjectType == PDMObjectType.Delay
                || obj.ObjectType == PDMObjectType.StatusReporting || obj.ObjectType == PDMObjectType.CANPOTriggering
                ))
                {
                    // An unsupported type ends the whole batch without raising the -1 progress
                    // value that the other failures raise.
                    AppLogger.LogInformation($"SendObjectToPDM: Object type not supported by firmware. Object: {obj.Name}, Type: {obj.ObjectType}");
                    return sent;
                }

                AppLogger.LogInformation($"Sending object '{obj.Name}' (ID={obj.ObjectID}) to PDM...");

                try
                {
                    var message = new SetPDMObjRequest(obj);
                    // --- Send Message ---
                    // This MUST be a synchronous call (sending then awaiting)
                    var response = ProtocolService.SendMessageFrame(message).AwaitResponse() as SetPDMObjResponse;
                    // Check status immediately
                    if (response is not null)
                    {
                        AppLogger.LogInformation($"Response received for object '{obj.Name}'. Status: {response.Status}");

                        if (response.Status == Status.MessageStatus.Success)
                        {
                            PDMApplicationCoordinator.Instance.HandleStateEvent(PDMStateEvent.ObjectAddEditConfirmed);
                            // The progress raised next is an integer percent of the whole input.
                            // For example, 3 confirmed of 8 gives 3 * 100 / 8 = 37, and 1 of 200
                            // gives 0.
                            sent.Add(obj); // <- record only confirmed uploads

                            // Notify observers of progress
                            PdmObjectAddProgressUpdatePerc?.Invoke(this, (sent.Count() * 100 / objects.Count()));
                        }
                        else
                        {
                            // Caught by the catch at the bottom of this loop body, which raises -1
                            // progress and returns the objects confirmed so far.
                            throw new Exception($"Failed to send object '{obj.Name}'. Status: {response.Status}");
                        }

                        // Record the memory usage the PDM reports after this object was added, and log the
                        // change since the previous report. The percentages are computed locally from the
                        // totals in the device information.
                        uint prevMalloc = _lastMallocBytes;
                        // The previous values are kept before the fields are overwritten, so the
                        // log line can show the change this object caused.
                        uint prevUtasker = _lastUtaskerBytes;
                        _lastMallocBytes = response.MallocBytesUsed;
                        _lastUtaskerBytes = response.uTaskerBytesUsed;


                        // mt is added to the log only for CAN input and output messages, where it
                        // shows how many variables the message carries; a null list counts as 0.
                        string mt = "";
                        if (obj is objCANInputMessage cin)
                        {
                            mt = $" | Vars: {cin.Variables?.Count ?? 0}";
                        }
                        else if (obj is objCANOutputMessage cout)
                        {
                            mt = $" | Vars: {cout.Variables?.Count ?? 0}";
                        }
                        // The format +#;-#;0 prints positive deltas with a plus sign, negative
                        // ones with a minus, and zero as 0; going from 1000 B to 1240 B logs
                        // +240B. The subtraction is done in long, so a drop in usage shows as
                        // negative instead of wrapping around as uint subtraction would.
                        AppLogger.LogInformation(
                            $"[MemTrack] Sent '{obj.Name}' ({obj.ObjectType}){mt} | " +
                            $"uTasker: {_lastUtaskerBytes}B (delta {(long)_lastUtaskerBytes - (long)prevUtasker:+#;-#;0}B) | " +
                            $"Malloc: {_lastMallocBytes}B (delta {(long)_lastMallocBytes - (long)prevMalloc:+#;-#;0}B)");

                        // Same percentage calculation as in SendObjectPartialUpdate, but taken
                        // from the cached byte fields just updated.
                        DeviceInformationModel pdminfo = PDMApplicationCoordinator.Instance.Repository.DeviceInfo;
                        if (pdminfo != null)
                        {
                            PercUsedMallocMemory = (uint)(pdminfo.TotalMallocMemory > 0
                                ? (_lastMallocBytes * 100) / pdminfo.TotalMallocMemory
                                : 0);

                            PercUsedUtaskerMemory = (uint)(pdminfo.TotalUtaskerMemory > 0
                                ? (_lastUtaskerBytes * 100) / pdminfo.TotalUtaskerMemory
                                : 0);
                        }
                        PDMMemoryUpdate?.Invoke(this, PercUsedUtaskerMemory, PercUsedMallocMemory);
                    }
                    else
                    {
                        AppLogger.LogInformation($"No response received for object '{obj.Name}'.");
                        // -1 tells progress listeners that the upload failed; normal values from
                        // this method lie between 0 and 100.
                        PdmObjectAddProgressUpdatePerc?.Invoke(this, -1);  //send -1 to indicate failure
                        return sent;
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogInformation($"ERROR sending object '{obj.Name}': {ex.Message}");
                    PdmObjectAddProgressUpdatePerc?.Invoke(this, -1);  //send -1 to indicate failure
                    return sent;
                }
            }

            // Reached only when every object was confirmed, so sent then holds all of them.
            return sent;
        }
        #endregion

        #region moduleHandling
        /// <summary>
        /// Module frames other than these two types are ignored without a log entry.
        /// </summary>
        private void HandleModulesMessages(MessageFrame messageFrame)
        {
            // Handle Module-related messages based on their type
            if (messageFrame is GetPDMObjResponse getModuleResponse)
            {
                HandleGetModuleResponse(getModuleResponse);
            }
            else if (messageFrame is RemovePDMObjResponse removePDMObjResponse)
            {
                AppLogger.LogInformation($"Handling RemovePDMObjResponse for ID: {removePDMObjResponse.Id}");
                HandleRemoveModuleResponse(removePDMObjResponse);
            }
        }

        /// <summary>
        /// Turns one GetPDMObjResponse into a PDM object and raises PDMObjectReceived, or
        /// DeserializationErrorOccurred on failure. It then refreshes the memory fields from the
        /// reply and raises PDMMemoryUpdate.
        /// </summary>
        private void HandleGetModuleResponse(GetPDMObjResponse getModuleResponse)
        {
            AppLogger.LogInformation($"Processing new module ID: {getModuleResponse.Id}");
            // An empty payload returns before the memory fields below are touched, so the byte
            // counts in such a reply are ignored.
            if (getModuleResponse.SerializedModule == null || getModuleResponse.SerializedModule.Length == 0)
            {
                AppLogger.LogInformation($"Received empty module data for ID {getModuleResponse.Id}. Skipping deserialization.");
                return;
            }
            try
            {

                // A fresh object version is drawn for each module, even when deserialization then
                // fails.
                int newTempModID = PDMApplicationCoordinator.Instance.GetNewObjectVersion(); //Get new object version
                // Deserialize the received payload using the firmware-compatible deserialization logic.
                PDMobjBaseClass? pdmobjBaseClass = DeserializeFromFirmwareBinary(getModuleResponse.SerializedModule, newTempModID);
                if (pdmobjBaseClass != null)
                {
                    // Notify subscribers of the new or updated object
                    PDMObjectReceived?.Invoke(this, pdmobjBaseClass);
                }
                else
                {
                    AppLogger.LogInformation($"Deserialization returned null for module ID {getModuleResponse.Id}.");
                    // DeserializeFromFirmwareBinary catches its own errors and returns null, so
                    // this branch, not the catch below, is the usual path for a bad payload.
                    DeserializationErrorOccurred?.Invoke(getModuleResponse.Id, $"Deserialization returned null for module ID {getModuleResponse.Id}.");
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogError($"ERROR during firmware deserialization for ID {getModuleResponse.Id}: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
                DeserializationErrorOccurred?.Invoke(getModuleResponse.Id, ex.Message);
            }
            // The memory state is updated whether deserialization succeeded, returned null or
            // threw, since these counts come from the reply itself.
            _lastMallocBytes = getModuleResponse.MallocBytesUsed;
            _lastUtaskerBytes = getModuleResponse.uTaskerBytesUsed;

            DeviceInformationModel pdminfo = PDMApplicationCoordinator.Instance.Repository.DeviceInfo;
            if (pdminfo != null)
            {
                PercUsedMallocMemory = (uint)(pdminfo.TotalMallocMemory > 0
                    ? (_lastMallocBytes * 100) / pdminfo.TotalMallocMemory
                    : 0);

                PercUsedUtaskerMemory = (uint)(pdminfo.TotalUtaskerMemory > 0
                    ? (_lastUtaskerBytes * 100) / pdminfo.TotalUtaskerMemory
                    : 0);
            }
            PDMMemoryUpdate?.Invoke(this, PercUsedUtaskerMemory, PercUsedMallocMemory);
        }

        private void HandleSetModuleResponse(SetPDMObjResponse setModuleResponse)
        {
        }

        /// <summary>
        /// Subscribers get only the Id; looking up and removing the matching local object is left
        /// to them.
        /// </summary>
        private void HandleRemoveModuleResponse(RemovePDMObjResponse removePDMObjResponse)
        {
            AppLogger.LogInformation($"Handling RemovePDMObjResponse for ID: {removePDMObjResponse.Id}");
            PDMObjectRemoved?.Invoke(this, removePDMObjResponse.Id);
        }
        #endregion

        #region reportingHandling
        private void HandleReportingMessages(MessageFrame messageFrame)
        {

            //Rate Hz Calc:
            DateTime now = DateTime.UtcNow;
            // The counters change only under the lock. The reportingRateHz setter is also called
            // inside it, so ReportingRateChanged subscribers run while the lock is held and block
            // other reporting frames until they return.
            lock (_rateLock) // Acquire lock before touching shared counters
            {
                _messagesInLastSecond++;
                _reportCount++; // General counter

                // Calculate reporting rate every second
                if (_lastRateCalculation == DateTime.MinValue)
                {
                    // The frame that starts the first window is already counted above, so the
                    // first computed rate includes it.
                    _lastRateCalculation = now;
                }
                else
                {
                    TimeSpan rateTimeSpan = now - _lastRateCalculation;
                    if (rateTimeSpan.TotalSeconds >= 1.0)
                    {
                        // Worked example: 60 frames over 1.2 s gives 60 / 1.2 = 50 Hz. A window
                        // closes only when a frame arrives, so if frames stop, the last published
                        // rate stays as it was.
                        double calculatedRate = _messagesInLastSecond / rateTimeSpan.TotalSeconds;
                        // With 49.95 Hz published and 50.0 Hz measured, the difference is 0.05, so
                        // there is no update and no event, though the window is still reset below.
                        if (Math.Abs(this.reportingRateHz - calculatedRate) > 0.1) // Check if rate changed significantly
                        {
                            this.reportingRateHz = calculatedRate;
                        }
                        _messagesInLastSecond = 0; // Reset for next second
                        _lastRateCalculation = now; // Reset for next calculation period
                    }
                }
            } // Release lock

            // This timestamp is written outside the lock, unlike the rate counters.
            _lastReportTimestamp = now; // Update timestamp for last message



            if (messageFrame is SendReportResponse sendReportResponse)
            {
                AppLogger.LogInformation($"Handling SendReportResponse.");
                LiveDataReportReceived?.Invoke(this, sendReportResponse);
            }
            else
            {
                AppLogger.LogInformation($"Received Reporting message type not handled: {messageFrame.GetType().Name}");
            }
        }
        #endregion

        #region publicAPI
        /// <summary>
        /// Looks up the channel by port name and asks ProtocolService to connect, returning no
        /// result; an unknown port name is only logged.
        /// </summary>
        public void ConnectToDevice(string portName)
        {
            // This method acts as the entry point for the UI to trigger a connection.
            // It delegates to the ProtocolService to establish the physical connection.
            IDeviceChannel? device = ProtocolService.GetDevice(portName);
            if (device != null)
            {
                AppLogger.LogInformation($"Requesting connection to device on port: {portName}");
                ProtocolService.ConnectTo(device);
            }
            else
            {
                AppLogger.LogInformation($"Device not found for port name: {portName}");
            }
        }

        public void DisconnectDevice()
        {
            AppLogger.LogInformation("Requesting disconnect...");
            ProtocolService.Disconnect();
        }

        /// <summary>
        /// Sends a blocking RemovePDMObjRequest for the object's ObjectID and returns true only for
        /// a Success reply. PDMObjectRemoved is raised separately, and only if a
        /// RemovePDMObjResponse reaches HandleModulesMessages.
        /// </summary>
        public bool RemovePDMObject(PDMobjBaseClass obj)
        {
            // 1. Basic preconditions
            if (obj == null)
            {
                AppLogger.LogInformation("Attempted to remove a null object.");
                return false;
            }

            if (PDMApplicationCoordinator.Instance.CurrentState != WorkingOnlineState.Instance)
            {
                AppLogger.LogInformation($"Not connected. Cannot send object '{obj.Name}'.");
                return false;
            }

            AppLogger.LogInformation($"Removing object '{obj.Name}' (ID={obj.ObjectID}) to PDM...");

            try
            {
                var message = new RemovePDMObjRequest(obj.ObjectID);

                var response = ProtocolService.SendMessageFrame(message).AwaitResponse() as MessageResponse;

                if (response is not null)
                {
                    AppLogger.LogInformation($"Response received for object '{obj.Name}'. Status: {response.Status}");

                    // Any MessageResponse counts as a reply. Only a Success status reports the
                    // removal as done.
                    return response.Status == Status.MessageStatus.Success;
                }
                else
                {
                    AppLogger.LogInformation($"No response received for object '{obj.Name}'.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogInformation($"ERROR sending object '{obj.Name}': {ex.Message}");
                return false;
            }
        }

        // Deserialize firmware binary payload into specific PDM object types.
        public PDMobjBaseClass? DeserializeFromFirmwareBinary(byte[] buffer, int objectVersion)
        {
            // Buffers shorter than 8 bytes are rejected here, and the check below also rejects 8
            // or 9 bytes, so at least 10 bytes are needed to reach the type byte at index 9.
            if (buffer == null || buffer.Length < 8)
            {
                AppLogger.LogInformation("Invalid or null buffer provided for firmware deserialization.");
                return null;
            }

            try
            {
                using (var ms = new MemoryStream(buffer))
                using (var binaryReader = new BinaryReader(ms))
                {
                    // Verify module type offset (index 9 is the type)
                    if (buffer.Length <= 9)
                    {
                        AppLogger.LogInformation("Buffer too short to read module type at offset 7.");
                        return null;
                    }

                    // Reads the type byte at index 9 and rewinds to 0, so the object's own reader
                    // parses the payload from its first byte, header included.
                    binaryReader.BaseStream.Seek(9, SeekOrigin.Begin);
                    byte typeByte = binaryReader.ReadByte();
                    binaryReader.BaseStream.Position = 0; // Reset to beginning

                    // Any byte value converts to the enum; values without a case below reach
                    // default and return null.
                    PDMObjectType objType = (PDMObjectType)typeByte;
                    PDMobjBaseClass result = null;

                    switch (objType)
                    {
                        case PDMObjectType.SystemStats:
                            result = new objSystemStats(objectVersion);
                            break;
                        case PDMObjectType.AnalogInput:
                            result = new objAnalogInput(objectVersion);
                            break;
                        case PDMObjectType.PowerOutput:
                            result = new objPowerOutput(objectVersion);
                            break;
                        case PDMObjectType.DigitalInput:
                            result = new objDigitalInput(objectVersion);
                            break;
                        case PDMObjectType.MathsBlock:
                            result = new objMathsBlock(objectVersion);
                            break;
                        case PDMObjectType.LogicBlock:
                            result = new objLogicBlock(objectVersion);
                            break;
                        case PDMObjectType.Constant:
                            result = new objConstant(objectVersion);
                            break;
                        case PDMObjectType.Variable:
                            result = new objVariable(objectVersion);
                            break;
                        case PDMObjectType.CANInputMessage:
                            result = new objCANInputMessage(objectVersion);
                            break;
                        case PDMObjectType.CANOutputMessage:
                            result = new objCANOutputMessage(objectVersion);
                            break;
                        case PDMObjectType.CANKeyPad:
                            result = new objCANKeyPad(objectVersion);
                            break;
                        case PDMObjectType.Timer:
                            result = new objTimer(objectVersion);
                            break;
                        case PDMObjectType.Counter:
                            result = new objCounter(objectVersion);
                            break;
                        case PDMObjectType.TransferFunction1D:
                            result = new objTransferFunction1D(objectVersion);
                            break;
                        case PDMObjectType.ModuleBlinker:
                            result = new objModuleBlinker(objectVersion);
                            break;
                        case PDMObjectType.ModuleWiper:
                            result = new objModuleWiper(objectVersion);
                            break;
                        case PDMObjectType.ModuleLighting:
                            result = new objModuleLighting(objectVersion);
                            break;
                        case PDMObjectType.Hysteresis:
                            result = new objHysteresis(objectVersion);
                            break;
                        case PDMObjectType.Denumerator:
                            result = new objDenumerator(objectVersion);
                            break;
                        case PDMObjectType.Multiplexer:
                            result = new objMultiplexer(objectVersion);
                            break;
                        case PDMObjectType.LevelSwitch:
                            result = new objLevelSwitch(objectVersion);
                            break;
                        case PDMObjectType.FreqInput:
                            result = new objFreqInput(objectVersion);
                            break;
                        case PDMObjectType.PidRegulator:
                            result = new objPidRegulator(objectVersion);
                            break;
                        case PDMObjectType.Connector:
                            result = new objConnector(objectVersion);
                            break;
                        case PDMObjectType.ToggleLatch:
                            result = new objToggleLatch(objectVersion);
                            break;
                        case PDMObjectType.BiDirMotor:
                            result = new objBiDirMotor(objectVersion);
                            break;
                        case PDMObjectType.OnboardDatalogger:
                            result = new objOnboardDatalogger(objectVersion);
                            break;
                        case PDMObjectType.Delay:
                            result = new objDelay(objectVersion);
                            break;
                        case PDMObjectType.StatusReporting:
                            result = new objStatusReporting(objectVersion);
                            break;
                        case PDMObjectType.CANPOTriggering:
                            result = new objCANPOTriggering(objectVersion);
                            break;
                        default:
                            AppLogger.LogInformation($"Unsupported module type byte encountered during deserialization: {typeByte} (Enum: {objType})");
                            return null;
                    }

                    // Route loading to the reading method on the specific object class
                    result.DeserializeFromFirmwareBinary(binaryReader);
                    // After this call, the object's fields, including ObjectID, come from the
                    // payload; a truncated payload throws EndOfStreamException, which is caught
                    // below and returns null.
                    AppLogger.LogInformation($"Received Serialized object: Size={buffer.Length}, ObjectID={result.ObjectID}");

                    // If the firmware didn't supply a position for a pulled *internal* object
                    // (ObjectIDs up to 10), give it a default on-canvas spot so it doesn't sit at (0,0).
                    ApplyDefaultPositionIfUnset(result);

                    // The semantic runtime links are derived after the out-links have been parsed.
                    if (objType == PDMObjectType.Denumerator && result is objDenumerator den)
                        den.BuildOutputLinks();

                    return result;
                }
            }
            catch (EndOfStreamException eofEx)
            {
                AppLogger.LogError($"End of stream reached prematurely during firmware deserialization: {eofEx.Message}");
                return null;
            }
            catch (Exception ex)
            {
                AppLogger.LogError($"Generic ERROR during firmware deserialization: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
                return null;
            }
        }

        /// <summary>
        /// Only objects with an ID up to InternalObjectIDs.ReservedRangeEnd are moved, and only
        /// when they sit exactly at (0, 0); every other object keeps the position it was read with.
        /// </summary>
        private static void ApplyDefaultPositionIfUnset(PDMobjBaseClass obj)
        {
            if (obj.ObjectID > InternalObjectIDs.ReservedRangeEnd) return;                        // user objects keep the PDM value
            if (obj.X != 0f || obj.Y != 0f) return;                                               // already placed
            (obj.X, obj.Y) = obj.ObjectID switch
            {
                1 => (100f, 100f),   // top
                2 => (100f, 400f),   // bottom
                3 => (100f, 180f),
                _ => (100f, 100f),
            };
            // Example: an internal object with ID 2 at (0, 0) ends at (100, 400); an ID without
            // its own case, such as 4, gets (100, 100).
            AppLogger.LogInformation($"Pulled internal object '{obj.Name}' (ID={obj.ObjectID}) had no stored position — placed at default ({obj.X}, {obj.Y}).");
        }

        #endregion
        #region Dispose
        // --- Dispose ---
        public void Dispose()
        {
            AppLogger.LogInformation("Disposing PDMCommunicationService...");
            // ProtocolService is set to null at the end of this block, so a second Dispose skips
            // it. The service must not be used afterwards, since its other methods call
            // ProtocolService directly.
            if (ProtocolService != null)
            {
                // Unsubscribing first means frames raised while the ProtocolService is being
                // disposed no longer reach this service's handlers.
                ProtocolService.DeviceStatusChanged -= HandleDeviceStatusChanged;
                ProtocolService.MessageFrameReceived -= HandleMessageFrameReceived;
                if (ProtocolService is IDisposable pd)
                {
                    // A failure while disposing the protocol layer is logged and does not stop the
                    // rest of Dispose.
                    try { pd.Dispose(); } catch (Exception ex) { AppLogger.LogInformation($"Error disposing ProtocolService: {ex.Message}"); }
                }
                // PortScanModel still holds the ProtocolService it was constructed with; this line
                // clears only this service's own reference.
                ProtocolService = null;
            }
            // Only these four events lose their subscribers here; the memory, storage, progress,
            // report, removal and other events keep theirs.
            DeviceStatusChanged = null;
            PDMObjectReceived = null;
            PDMInfoAvailable = null;

            DeserializationErrorOccurred = null;

            GC.SuppressFinalize(this);
            AppLogger.LogInformation("PDMCommunicationService disposed.");
        }
        #endregion
    }
}
