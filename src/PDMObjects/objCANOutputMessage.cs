/*
 * Models one CAN frame that the device transmits. It holds the bus, the standard or extended ID
 * format, the numeric ID, and when the frame is sent (periodic or event-driven at SendFrequencyHz,
 * gated by BroadCastTriggerSource). It also owns the ordered objCANOutputVariable children that
 * fill the payload. Each property setter raises OnPropertyChanged only when the value changes.
 * SerializeToFirmwareBinary and DeserializeFromFirmwareBinary share one layout: base data, three
 * count bytes, config floats, link and trigger IDs as ushorts, then a count byte and each child
 * variable. The config slots depend on ObjectVersion, so writer and reader need the same version.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;
using System.Drawing.Design;

namespace EVLAZA.PDMObjects
{
    public class objCANOutputMessage : PDMobjBaseClass
    {
        private CANBus _cANBus;

        private IDFormatType _iDFormat;

        /// <summary>
        /// Holds the full ID. On the wire it is split into a low 24-bit part and a separate high
        /// byte (see SerializeConfigValues), so the top byte round-trips only when the
        /// MessageIDHigh slot is supported.
        /// </summary>
        private int _MessageID;

        [JsonIgnore] public override PDMObjectType ObjectType => PDMObjectType.CANOutputMessage;
        [JsonIgnore] public override bool hasVisualRepresentation => false;

        [JsonIgnore] protected override string DefaultBaseName => "CANOutput";

        [Category("CAN Settings")]
        public CANBus CANBus
        {
            get => _cANBus;
            set
            {
                if (!Equals(_cANBus, value))
                {
                    _cANBus = value;
                    OnPropertyChanged(nameof(CANBus));
                }
            }
        }

        [Category("CAN Settings")]
        public IDFormatType IDFormat
        {
            get => _iDFormat;
            set
            {
                if (!Equals(_iDFormat, value))
                {
                    _iDFormat = value;
                    OnPropertyChanged(nameof(IDFormat));
                }
            }
        }

        [Category("CAN Settings")]
        public int MessageID
        {
            get => _MessageID;
            set
            {
                if (!Equals(_MessageID, value))
                {
                    _MessageID = value;
                    OnPropertyChanged(nameof(MessageID));
                }
            }
        }

        private SendModeType _sendMode;
        [Category("Broadcasting")]
        [Display(Order = 2)]
        [Description("Periodic means it will always send at the Send Frequency. Triggered means it will only send when the trigger source value is not zero. Note this depends on the OneShot setting.")]
        public SendModeType SendMode
        {
            get => _sendMode;
            set
            {
                if (!Equals(_sendMode, value))
                {
                    _sendMode = value;
                    OnPropertyChanged(nameof(SendMode));
                }
            }
        }

        /// <summary>
        /// Defaults to 1 Hz. It is written to firmware as a float and read back truncated to an
        /// int.
        /// </summary>
        private int _sendFrequencyHz = 1;
        [Category("Broadcasting")]
        [Display(Order = 2)]
        [Description("How often we broadcast.")]
        public int SendFrequencyHz
        {
            get => _sendFrequencyHz;
            set
            {
                if (!Equals(_sendFrequencyHz, value))
                {
                    _sendFrequencyHz = value;
                    OnPropertyChanged(nameof(SendFrequencyHz));
                }
            }
        }

        /// <summary>
        /// Starts as a fresh TriggerSource, not null, so GetTriggerSourceByIndex returns an object
        /// and the trigger slot is written through LinkidToFW rather than as 0.
        /// </summary>
        private TriggerSource _broadCastTriggerSource = new TriggerSource();
        [Category("Broadcasting")]
        [Display(Order = 2)]
        [Description("If this is !0 then the message will be constantly broadcasted at the b/c rate.")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource BroadCastTriggerSource
        {
            get => _broadCastTriggerSource;
            set
            {
                if (!Equals(_broadCastTriggerSource, value))
                {
                    _broadCastTriggerSource = value;
                    OnPropertyChanged(nameof(BroadCastTriggerSource));
                }
            }
        }

        /// <summary>
        /// The order of this list sets the channel numbering in BuildRawInputLinks and the order in
        /// the firmware stream. The setter compares by reference, so adding to or removing from the
        /// existing list raises no notification; only assigning a different list does.
        /// </summary>
        private List<objCANOutputVariable> _variables = new List<objCANOutputVariable>();
        [Category("Message Data Composition")]
        public List<objCANOutputVariable> Variables
        {
            get => _variables;
            set
            {
                if (!Equals(_variables, value))
                {
                    _variables = value;
                    OnPropertyChanged(nameof(Variables));
                }
            }
        }

        public objCANOutputMessage(int ObjectVersion) : base(ObjectVersion) { }

        /// <summary>
        /// Wire order of the config floats: they are written sorted by this byte value and read
        /// back by position. MessageIDHigh is tagged FirmwareRange(2) while the rest are tagged 1,
        /// so the slot count sent depends on ObjectVersion.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)] CANBusId = 0,
            [FirmwareRange(1)] IDFormat,
            [FirmwareRange(1)] MessageID,
            [FirmwareRange(1)] SendMode,
            [FirmwareRange(1)] SendFrequencyHz,
            [FirmwareRange(2)] MessageIDHigh
        }
        /// <summary>
        /// Written to firmware as its underlying int: Standard as 0f, Extended as 1f.
        /// </summary>
        public enum IDFormatType : int
        {
            Standard,
            Extended
        }

        /// <summary>
        /// Sent as 0f, 1f or 2f in declaration order, so reordering members changes what the
        /// firmware receives.
        /// </summary>
        public enum SendModeType : int
        {
            Periodic,
            EventDrivenPeriodic,
            EventDrivenOneShot
        }


        /// <summary>
        /// The only trigger slot; GetTriggerSourceByIndex maps it to BroadCastTriggerSource.
        /// </summary>
        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)] BroadcastTrigger = 0
        }

        public override string GetObjectTypeAsString() => "CANOutputMessage";

        /// <summary>
        /// A null Variables list yields no IDs instead of throwing.
        /// </summary>
        public override IEnumerable<int> GetChildObjectIDs() =>
            Variables != null ? Variables.Select(v => v.ObjectID) : Enumerable.Empty<int>();

        public override IEnumerable<PDMobjBaseClass> GetChildObjects()
        {
            var children = new List<PDMobjBaseClass>();
            if (Variables != null)
                children.AddRange(Variables);
            return children;
        }

        /// <summary>
        /// Produces a label such as CB1:0x01A for bus value 0 and ID 0x1A. Any nonzero bus value
        /// shows as CB2. X3 pads to at least three hex digits, so 0x18FF1234 prints all eight.
        /// </summary>
        public override string ToString()
        {
            string busStr = (byte)CANBus == 0 ? "CB1" : "CB2";
            return $"{busStr}:0x{MessageID:X3}";
        }

        /// <summary>
        /// The broadcast trigger is always the first link, followed by one link per child variable
        /// numbered from 1. With three variables the names are BroadcastTrigger, Ch1 Data, Ch2 Data
        /// and Ch3 Data. Variables must be non-null here.
        /// </summary>
        protected override List<InputLink> BuildRawInputLinks()
        {
            var links = new List<InputLink>
            {
                new InputLink { triggerSource = BroadCastTriggerSource, InputLinkName = "BroadcastTrigger" }
            };

            for (var i = 0; i < Variables.Count; i++)
            {
                links.Add(new InputLink { triggerSource = Variables[i].TriggerSource, InputLinkName = $"Ch{i + 1} Data" });
            }
            return links;
        }

        /// <summary>
        /// Any index other than TriggerIndex.BroadcastTrigger, including an enum of another type,
        /// gives null, which the serializer writes as link ID 0.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            return index is TriggerIndex ti && ti == TriggerIndex.BroadcastTrigger ? BroadCastTriggerSource : null;
        }

        public override void UpdateRealTimeData(byte[] data)
        {
            var count = Math.Min(Variables.Count, data.Length);
            for (var i = 0; i < count; i++)
            {
                var unused = data[i] * Variables[i].Multiplier;
            }
        }

        #region Binary Serialization
        /// <summary>
        /// DeserializeFromFirmwareBinary consumes these fields in exactly this sequence. Counts are
        /// cast to byte, so each list must hold at most 255 entries.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);
            // Sorted by the enum's byte value so the floats land in ConfigIndex order, which is
            // the order the reader assumes.
            var cfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            var triggers = GetSupportedTriggerIndices();

            writer.Write((byte)cfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)triggers.Count);

            SerializeConfigValues(writer, cfgs);

            // Each output link is sent as a ushort that LinkidToFW builds from this object's ID
            // and the link ID.
            foreach (var link in OutputLinks)
                writer.Write((ushort)LinkidToFW(ObjectID, link.OutputLinkID));

            // One ushort per supported trigger; a null source is sent as 0.
            foreach (var t in triggers)
            {
                var src = GetTriggerSourceByIndex(t);
                writer.Write(src != null ? (ushort)LinkidToFW(src.SourceObjectID, src.OutputLinkID) : (ushort)0);
            }

            // Child variables come after the parent's links and triggers, and each writes its own
            // header, configs, links and triggers.
            byte varCount = (byte)(Variables?.Count ?? 0);
            writer.Write(varCount);
            foreach (var v in Variables)
                v.SerializeToFirmwareBinary(writer);
        }

        /// <summary>
        /// Writes only the config block (count byte plus floats), without base data, links,
        /// triggers or children.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var cfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)cfgs.Count);
            SerializeConfigValues(writer, cfgs.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Every value is sent as a 32-bit float, which holds integers exactly only up to 2^24
        /// (16,777,216). That limit is why MessageID is split across two slots.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.CANBusId:
                        writer.Write((float)(byte)CANBus);
                        break;
                    case ConfigIndex.IDFormat:
                        writer.Write((float)IDFormat);
                        break;
                    case ConfigIndex.MessageID:
                        // Keeps the low 24 bits so the float is exact. For example, 0x18FF1234
                        // sends 0xFF1234 (16,716,340) here.
                        writer.Write((float)(MessageID & 0x00FFFFFF));
                        break;
                    case ConfigIndex.SendMode:
                        writer.Write((float)SendMode);
                        break;
                    case ConfigIndex.SendFrequencyHz:
                        writer.Write((float)SendFrequencyHz);
                        break;
                    case ConfigIndex.MessageIDHigh:
                        // Sends the top byte separately: 0x18 (24) for the example above.
                        writer.Write((float)((MessageID >> 24) & 0xFF));
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the layout SerializeToFirmwareBinary writes and replaces this object's settings
        /// and child list with what the stream holds.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            // Get the expected configuration indices for the current firmware version.
            var expectedConfigs = Capability.Supported<ConfigIndex>(ObjectVersion);

            // Read the counts of incoming binary data.
            byte cfgCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte trigCount = reader.ReadByte();

            // Validation: Ensure the received config count matches the expected count.
            if (cfgCount != expectedConfigs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {expectedConfigs.Count}, but got {cfgCount}. Extra values will be ignored.",
                                   nameof(DeserializeFromFirmwareBinary)); 

                // A config count that differs from what ObjectVersion expects is logged and then
                // stops the read with an exception. This message's properties are left unchanged,
                // though the base data and the three count bytes have already been consumed.
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {expectedConfigs.Count}, but got {cfgCount}. Extra values will be ignored.");
            }
            
            var receivedConfigValues = new Dictionary<ConfigIndex, float>();

            // Read all the sent values and map them to a known config index.
            for (int i = 0; i < cfgCount; i++)
            {
                // Floats are matched to slots purely by position: the i-th value goes to the i-th
                // expected index, so both sides must list the slots in the same order.
                var value = reader.ReadSingle();
                if (i < expectedConfigs.Count)
                {
                    var configKey = expectedConfigs[i];
                    receivedConfigValues[configKey] = value;
                }
            }

            // The float-to-byte cast truncates toward zero, so 1.0f gives bus 1.
            if (receivedConfigValues.TryGetValue(ConfigIndex.CANBusId, out float busVal))
                CANBus = (CANBus)(byte)busVal;
    
            if (receivedConfigValues.TryGetValue(ConfigIndex.IDFormat, out float formatVal))
                IDFormat = (IDFormatType)formatVal;
    
            if (receivedConfigValues.TryGetValue(ConfigIndex.MessageID, out float idLowVal))
            {
                // Rebuilds the ID as (high << 24) | low: low 16,716,340 and high 24 give
                // 0x18FF1234. When the version has no MessageIDHigh slot, the high byte is taken
                // as 0 and only the low 24 bits remain.
                int lowPart = (int)idLowVal & 0x00FFFFFF;
                int highPart = receivedConfigValues.TryGetValue(ConfigIndex.MessageIDHigh, out float idHighVal) ? ((int)idHighVal & 0xFF) : 0;
                MessageID = (highPart << 24) | lowPart;
            }

            if (receivedConfigValues.TryGetValue(ConfigIndex.SendMode, out float modeVal))
                SendMode = (SendModeType)modeVal;

            // Truncates toward zero, so a received 9.9 would become 9 Hz.
            if (receivedConfigValues.TryGetValue(ConfigIndex.SendFrequencyHz, out float freqVal))
                SendFrequencyHz = (int)freqVal;

            // Deserialize Links and Triggers
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            // Triggers are read after the output links, mirroring the write order.
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);

            // Deserialize the message's variables
            int varCount = reader.ReadByte();
            // Assigning the new list raises the Variables notification while it is still empty;
            // the children are added afterwards.
            Variables = new List<objCANOutputVariable>(varCount);
            for (var i = 0; i < varCount; i++)
            {
                // Each child is built with the parent's ObjectVersion, so it expects the same
                // version's config layout.
                var v = new objCANOutputVariable(ObjectVersion);
                v.DeserializeFromFirmwareBinary(reader);
                Variables.Add(v);
            }
        }
        #endregion
    }
}
