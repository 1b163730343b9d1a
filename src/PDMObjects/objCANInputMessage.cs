
/*
 * Describes one received CAN frame: its identifier, byte order, bus, extended-ID flag, optional
 * multiplex sub-frame settings and the list of objCANInputVariable signals read from it. Each
 * property setter here raises PropertyChanged only when the stored value actually changes.
 * SerializeToFirmwareBinary writes the base record, then three count bytes, the config values as
 * floats, the link and trigger IDs, and finally each child variable. DeserializeFromFirmwareBinary
 * reads that same sequence back and rebuilds the variables. Because every config value travels as
 * a float, the CAN ID is split into a 24-bit low slot and a separate high-byte slot.
 */
using System.Diagnostics;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{

    public class objCANInputMessage : PDMobjBaseClass
    {
        /// <summary>
        /// Format tags used by child variables. They are written to firmware as their ordinal
        /// position in float form, so SignedInt is 0.0 and Other is 4.0. Reordering these members
        /// changes the numbers the firmware receives.
        /// </summary>
        public enum CANDataInputFormats
        {
            SignedInt,
            UnsignedInt,
            Bool,
            Float,
            Other
        }

        /// <summary>
        /// Multiplex settings: the message can be one sub-frame of a shared ID, with the frame ID
        /// field described by _MPFrameIDBitStart and _MPFrameIDBitLength.
        /// </summary>
        private bool _partofMPMessage;
        private int _MPSubFrameID;
        private int _MPFrameIDBitStart;
        /// <summary>
        /// Defaults to the enum's zero value, which ToString shows as CB1.
        /// </summary>
        private CANBus _canBus = 0;
        private bool _isExtended = false;
        private bool _requiresOutputLinkRebuild = false;

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.CANInputMessage;
        [JsonIgnore]
        public override bool hasVisualRepresentation => false;
        protected override string DefaultBaseName => "CANInputMsg";
        /// <summary>
        /// Default identifier 0x64 (100), kept until a constructor argument, JSON or firmware data
        /// replaces it.
        /// </summary>
        private int _cANID = 0x64;
        private bool _littleEndian = true;
        /// <summary>
        /// Defaults to 8 bits; the setter only accepts lengths from 1 to 64.
        /// </summary>
        private int _MPFrameIDBitLength = 8;
        private List<objCANInputVariable> _variables = new();
        private List<objCANInputVariable> _lastVariableSnapshot = new();

        /// <summary>
        /// Stored here as one whole int, but written to firmware across two float slots (low 24
        /// bits and top byte).
        /// </summary>
        public int CANID
        {
            get => _cANID;
            set
            {
                if (!Equals(_cANID, value))
                {
                    // Each real change is logged with ObjectID, Name, old and new values and the
                    // hash code, so writes to different instances can be told apart in the log.
                    AppLogger.LogInformation($"[CANInputMsg DBG] CANID setter: ObjectID={ObjectID} Name='{Name}' old=0x{_cANID:X8} new=0x{value:X8} HashCode={GetHashCode()}", "CANID", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 37);
                    // Short diagnostic stack only emitted when a clearly invalid CAN ID
                    // (out-of-range for the firmware payload) is set.
                    // 0x1FFFFFFF = 29-bit CAN ID max.
                    if (value < 0 || value > 0x1FFFFFFF)
                    {
                        AppLogger.LogInformation($"[CANInputMsg DBG] !!! OUT-OF-RANGE CANID write: value=0x{value:X8} ({value})\n{Environment.StackTrace}", "CANID", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 42);
                    }
                    // The value is stored even when it failed the range check above; that check
                    // only adds a log entry with a stack trace.
                    _cANID = value;
                    OnPropertyChanged(nameof(CANID));
                }
            }
        }
        public bool LittleEndian
        {
            get => _littleEndian;
            set
            {
                if (!Equals(_littleEndian, value))
                {
                    _littleEndian = value;
                    OnPropertyChanged(nameof(LittleEndian));
                }
            }
        }
        /// <summary>
        /// True only for sub-frame 0 of a multiplexed message. For example, PartofMPMessage true
        /// with MPSubFrameID 2 gives false, and PartofMPMessage false always gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsMPBase => PartofMPMessage && MPSubFrameID == 0;
        [Category("CAN MultiPlex Settings")]
        public bool PartofMPMessage
        {
            get => _partofMPMessage;
            set
            {
                if (!Equals(_partofMPMessage, value))
                {
                    _partofMPMessage = value;
                    OnPropertyChanged(nameof(PartofMPMessage));
                }
            }
        }
        [Category("CAN MultiPlex Settings")]
        public int MPSubFrameID
        {
            get => _MPSubFrameID;
            set
            {
                if (!Equals(_MPSubFrameID, value))
                {
                    _MPSubFrameID = value;
                    OnPropertyChanged(nameof(MPSubFrameID));
                }
            }
        }
        [Category("CAN MultiPlex Settings")]
        [Description("Bit Start Position for the Multiplex Frame ID (0-63)")]
        public int MPFrameIDBitStart
        {
            get => _MPFrameIDBitStart;
            set
            {
                if (!Equals(_MPFrameIDBitStart, value))
                {
                    _MPFrameIDBitStart = value;
                    OnPropertyChanged(nameof(MPFrameIDBitStart));
                }
            }
        }
        [Category("CAN MultiPlex Settings")]
        [Description("Bit Length for the Multiplex Frame ID (1-64)")]
        public int MPFrameIDBitLength
        {
            get => _MPFrameIDBitLength;
            set
            {
                if (!Equals(_MPFrameIDBitLength, value))
                {
                    // Values outside 1-64 are dropped without storing, logging or raising
                    // PropertyChanged, so the previous length stays.
                    if (value >= 1 && value <= 64) // Ensure the length is valid
                    {
                        _MPFrameIDBitLength = value;
                        OnPropertyChanged(nameof(MPFrameIDBitLength));
                    }
                }
            }
        }
        [Category("CAN Settings")]
        [Description("CAN Bus for Keypad Communication")]
        public CANBus CANBus
        {
            get => _canBus;
            set
            {
                if (_canBus != value)
                {
                    _canBus = value;
                    OnPropertyChanged(nameof(CANBus));
                }
            }
        }
        public bool IsExtended
        {
            get => _isExtended;
            set
            {
                if (!Equals(_isExtended, value))
                {
                    _isExtended = value;
                    OnPropertyChanged(nameof(IsExtended));
                }

            }
        }
        /// <summary>
        /// Byte values follow declaration order, from CANID = 0 to CANIDHigh = 8. The firmware
        /// writer sorts by these bytes, so inserting a member in the middle renumbers everything
        /// after it and moves its slot.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)]
            CANID,
            [FirmwareRange(1)]
            LittleEndian,
            [FirmwareRange(1)]
            CANBus,
            [FirmwareRange(1)]
            IsExtended,
            [FirmwareRange(1)]
            PartofMPMessage,
            [FirmwareRange(1)]
            MPSubFrameID,
            [FirmwareRange(1)]
            MPFrameIDBitStart,
            [FirmwareRange(1)]
            MPFrameIDBitLength,
            [FirmwareRange(2)]
            CANIDHigh
        }

        /// <summary>
        /// Assigning a different list reference raises PropertyChanged. Adding or removing items in
        /// place raises nothing.
        /// </summary>
        public List<objCANInputVariable> Variables
        {
            get => _variables;
            set
            {
                if (_variables != value)
                {
                    _variables = value;
                    OnPropertyChanged(nameof(Variables));
                }
            }
        }

        /// <summary>
        /// Select is deferred, so the IDs come from the list's contents at enumeration time. A null
        /// list gives an empty sequence.
        /// </summary>
        public override IEnumerable<int> GetChildObjectIDs()
        {

            if (Variables != null)
            {
                return Variables.Select(v => v.ObjectID);
            }
            return Enumerable.Empty<int>();
        }


        /// <summary>
        /// Copies the variables into a fresh list, so a caller can change the result without
        /// touching Variables.
        /// </summary>
        public override IEnumerable<PDMobjBaseClass> GetChildObjects()
        {
            var children = new List<PDMobjBaseClass>();
            if (Variables != null)
            {
                // The items are already objects, just add them to the list.
                children.AddRange(Variables);
            }
            return children;
        }

        public override string GetObjectTypeAsString()
        {
            return "CANInputMessage";
        }

        /// <summary>
        /// Builds a short label: bus value 0 shows CB1 and any other value shows CB2, with the ID
        /// in hex padded to at least three digits. For example, bus 0 with CANID 0x64 gives
        /// CB1:0x064, and with PartofMPMessage and MPSubFrameID 2 it gives CB1:0x064 [Frame 2].
        /// </summary>
        public override string ToString()
        {
            string canbus_str = (byte)CANBus == 0 ? "CB1" : "CB2";
            if (PartofMPMessage)
                return $"{canbus_str}:0x{CANID:X3} [Frame {MPSubFrameID}]";
            else
                return $"{canbus_str}:0x{CANID:X3}";
        }

        /// <summary>
        /// Incoming real-time bytes are not used by the message object itself.
        /// </summary>
        public override void UpdateRealTimeData(byte[] data)
        {
        }

        /// <summary>
        /// Used by JSON deserialization: only the version is passed, and the other properties are
        /// then assigned through their public setters.
        /// </summary>
        [JsonConstructor]
        public objCANInputMessage(int objectVersion) : base(objectVersion)
        {
        }
        /// <summary>
        /// Goes through the CANID setter rather than the field, so the new ID is logged and
        /// announced.
        /// </summary>
        public objCANInputMessage(int objectVersion, int CANID, string name) : base(objectVersion)
        {
            this.CANID = CANID;
            this.Name = name;
        }

        /// <summary>
        /// No trigger sources, so every supported trigger slot is written as 0.
        /// </summary>
        protected override TriggerSource? GetTriggerSourceByIndex(Enum index) => null;

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            AppLogger.LogInformation($"[CANInputMsg DBG] SerializeToFirmwareBinary entry: ObjectID={ObjectID} Name='{Name}' CANID=0x{CANID:X8} _cANID=0x{_cANID:X8} HashCode={GetHashCode()}", "SerializeToFirmwareBinary", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 261);

            // 1. Call base class first.
            base.SerializeToFirmwareBinary(writer);

            // --- Capability-Driven Serialization ---
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion).ToList();
            // Sort the indices by their byte value to ensure the order on the device is predictable and stable
            // regardless of the order returned by the Capability provider.
            validCfgs.Sort((a, b) => ((byte)a).CompareTo((byte)b));
            var triggerIndices = GetSupportedTriggerIndices();

            // 1. Write the counts of valid configs, output links, and triggers.
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)triggerIndices.Count);
            AppLogger.LogInformation($"[CANInputMsg DBG] Writing {validCfgs.Count} configs in order: [{string.Join(", ", validCfgs)}]", "SerializeToFirmwareBinary", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 275);


            // 2. Write all valid config VALUES.
            SerializeConfigValues(writer, validCfgs);

            // 3. Write output links.
            foreach (var link in OutputLinks)
            {
                // Each link ID is combined with this message's ObjectID by LinkidToFW and written
                // as a 16-bit word.
                writer.Write((UInt16)LinkidToFW((ObjectID), link.OutputLinkID));
            }
            // 4. Write trigger links based on capabilities.
            foreach (var triggerEnum in triggerIndices)
            {
                // This is always null because of the override above, so each slot becomes a 0
                // word. The slot count still comes from GetSupportedTriggerIndices, which keeps it
                // in step with the trigCount byte written earlier.
                TriggerSource? trigger = GetTriggerSourceByIndex(triggerEnum);
                if (trigger != null)
                {
                    writer.Write((UInt16)LinkidToFW(trigger.SourceObjectID, trigger.OutputLinkID));
                }
                else
                {
                    writer.Write((UInt16)0);
                }
            }
            // --- End of Capability-Driven Serialization ---

            // Variables list is not a capability.
            byte varCount = (byte)(Variables?.Count ?? 0);
            // The count occupies one byte. Each variable then writes its complete record in list
            // order, and DeserializeFromFirmwareBinary rebuilds them in that same order.
            writer.Write(varCount);
            foreach (var v in Variables)
            {
                v.SerializeToFirmwareBinary(writer);
            }
        }

        /// <summary>
        /// Config-only record: a count byte followed by the float values, with no link, trigger or
        /// variable data. Values follow the order Capability.Supported returns them, with no sort
        /// applied here.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            AppLogger.LogInformation($"[CANInputMsg DBG] SerializeConfigToFirmwareBinary entry: ObjectID={ObjectID} Name='{Name}' CANID=0x{CANID:X8} _cANID=0x{_cANID:X8} HashCode={GetHashCode()}", "SerializeConfigToFirmwareBinary", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 301);
            var supported = Capability.Supported<ConfigIndex>(ObjectVersion);
            writer.Write((byte)supported.Count);
            SerializeConfigValues(writer, supported.ToList());
        }

        /// <summary>
        /// Writes one 32-bit float per listed slot, in list order. Bools become 1.0 or 0.0 and the
        /// bus becomes its byte value. A ConfigIndex member with no case here would write nothing,
        /// leaving the count byte and the data out of step.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {

                    case ConfigIndex.CANID:
                        AppLogger.LogInformation($"[CANInputMsg DBG]   write CANID low slot: float={(float)(CANID & 0xFFFFFF)} int=0x{(CANID & 0xFFFFFF):X6} (full=0x{CANID:X8} ObjectID={ObjectID} HashCode={GetHashCode()})", "SerializeConfigValues", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 321);
                        // A float holds integers exactly only up to 24 bits, so only the low 24
                        // bits go in this slot. For example, CANID 0x18FF1234 writes 0xFF1234,
                        // which is 16716340.0.
                        writer.Write((Single)(CANID & 0xFFFFFF));
                        break;

                    case ConfigIndex.CANIDHigh:
                        AppLogger.LogInformation($"[CANInputMsg DBG]   write CANIDHigh slot: int=0x{((CANID >> 24) & 0xFF):X2} (full=0x{CANID:X8} ObjectID={ObjectID})", "SerializeConfigValues", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 325);
                        // The top byte gets its own slot; for 0x18FF1234 this is 0x18, written as
                        // 24.0.
                        writer.Write((Single)((CANID >> 24) & 0xFF));
                        break;
                    case ConfigIndex.LittleEndian:
                        AppLogger.LogInformation($"[CANInputMsg DBG]   write LittleEndian slot: {LittleEndian}", "SerializeConfigValues", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 329);
                        writer.Write((Single)(LittleEndian ? 1 : 0));
                        break;
                    case ConfigIndex.CANBus:
                        AppLogger.LogInformation($"[CANInputMsg DBG]   write CANBus slot: {CANBus}", "SerializeConfigValues", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 333);
                        // Converted from enum to byte, then to float, so bus value 1 is written as
                        // 1.0.
                        writer.Write((Single)(byte)CANBus);
                        break;
                    case ConfigIndex.IsExtended:
                        AppLogger.LogInformation($"[CANInputMsg DBG]   write IsExtended slot: {IsExtended}", "SerializeConfigValues", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 337);
                        writer.Write((Single)(IsExtended ? 1 : 0));
                        break;
                    case ConfigIndex.PartofMPMessage:
                        writer.Write((Single)(PartofMPMessage ? 1 : 0));
                        break;
                    case ConfigIndex.MPSubFrameID:
                        writer.Write((Single)MPSubFrameID);
                        break;
                    case ConfigIndex.MPFrameIDBitStart:
                        writer.Write((Single)MPFrameIDBitStart);
                        break;
                    case ConfigIndex.MPFrameIDBitLength:
                        writer.Write((Single)MPFrameIDBitLength);
                        break;
                }
            }

        }


        /// <summary>
        /// Reads the layout SerializeToFirmwareBinary writes: base record, the three counts, config
        /// floats, link IDs, trigger IDs, then the variables. A config count that differs from the
        /// number of slots supported by this ObjectVersion throws before any of this object's
        /// config properties are set.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var allSupported = Capability.Supported<ConfigIndex>(ObjectVersion);
            byte cfgCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte trigCount = reader.ReadByte();
            if (cfgCount != allSupported.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {allSupported.Count}, but got {cfgCount}. Extra values will be ignored.", "DeserializeFromFirmwareBinary", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputMessage.cs", 371);
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {allSupported.Count}, but got {cfgCount}. Extra values will be ignored.");
            }

            var receivedValues = new Dictionary<ConfigIndex, float>();
            // The i-th float is assigned to the i-th entry of the supported list. Any slot missing
            // from that list is never found below, so its property keeps its current value.
            for (int i = 0; i < cfgCount; i++)
            {
                var val = reader.ReadSingle();
                if (i < allSupported.Count)
                {
                    var cfg = allSupported[i];
                    receivedValues[cfg] = val;
                }
            }

            // Rejoins the two slots: a high value of 24.0 and a low value of 16716340.0 give (24
            // << 24) | 0xFF1234 = 0x18FF1234. Without a CANIDHigh slot the top byte is 0, so only
            // the low 24 bits come back.
            if (receivedValues.TryGetValue(ConfigIndex.CANID, out var canIdVal))
            {
                int canIdLow = (int)canIdVal & 0xFFFFFF;
                int canIdHigh = receivedValues.TryGetValue(ConfigIndex.CANIDHigh, out var highVal)
                    ? ((int)highVal & 0xFF)
                    : 0;
                CANID = (canIdHigh << 24) | canIdLow;
            }
            if (receivedValues.TryGetValue(ConfigIndex.LittleEndian, out var littleEndianVal))
            {
                // Booleans travel as 1.0 or 0.0; any value above 0.5 counts as true.
                LittleEndian = (littleEndianVal > 0.5f);
            }

            if (receivedValues.TryGetValue(ConfigIndex.CANBus, out var canBusVal))
            {
                // The float is truncated to int and then to byte before becoming a CANBus, so 1.0
                // maps back to bus value 1.
                CANBus = (CANBus)(byte)(int)canBusVal;
            }


            if (receivedValues.TryGetValue(ConfigIndex.IsExtended, out var IsExtendedActivationKeypadVal))
            {
                IsExtended = IsExtendedActivationKeypadVal > 0.5f;
            }




            if (receivedValues.TryGetValue(ConfigIndex.PartofMPMessage, out var PartofMPMessageVal))
            {
                PartofMPMessage = PartofMPMessageVal > 0.5f;
            }
            if (receivedValues.TryGetValue(ConfigIndex.MPSubFrameID, out var MPSubFrameIDVal))
            {
                // Multiplex numbers are truncated toward zero when converted from float.
                MPSubFrameID = (int)MPSubFrameIDVal;
            }
            if (receivedValues.TryGetValue(ConfigIndex.MPFrameIDBitStart, out var MPFrameIDBitStartVal))
            {
                MPFrameIDBitStart = (int)MPFrameIDBitStartVal;
            }
            if (receivedValues.TryGetValue(ConfigIndex.MPFrameIDBitLength, out var MPFrameIDBitLengthVal))
            {
                // Assigned through the setter, so a value outside 1-64 is dropped and the previous
                // length stays.
                MPFrameIDBitLength = (int)MPFrameIDBitLengthVal;
            }


            // Links and then triggers follow the config floats in the stream; this order has to
            // match the writer for the reads to stay aligned.
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);

            int varCount = reader.ReadByte();
            // A new list replaces the old one, so any earlier variables are discarded. Each child
            // is built with the message's ObjectVersion and reads its own record from the stream
            // in turn.
            Variables = new List<objCANInputVariable>(varCount);
            for (int i = 0; i < varCount; i++)
            {

                var v = new objCANInputVariable(ObjectVersion);
                v.DeserializeFromFirmwareBinary(reader);
                Variables.Add(v);

            }
        }

    }
}
