/*
 * Describes one signal inside a CAN output frame. It holds whether the signal is sent, where its
 * bits sit (StartBit, BitLength), byte order and signedness, Multiplier and Offset scaling, a
 * DefaultValue, and the TriggerSource whose value it carries. The parent objCANOutputMessage holds
 * these in its Variables list, numbers them as channels and serializes them after its own data.
 * The binary layout matches the parent's (base data, three count bytes, config floats, link and
 * trigger ushorts) but has no children. Booleans travel as 1f or 0f and are read back with a 0.5
 * threshold.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;
using System.ComponentModel;
using System.Drawing.Design;

namespace EVLAZA.PDMObjects
{
    public class objCANOutputVariable : PDMobjBaseClass
    {
        [JsonIgnore] public override PDMObjectType ObjectType => PDMObjectType.CANOutputVariable;
        [JsonIgnore] public override bool hasVisualRepresentation => true;
        protected override string DefaultBaseName => "CANOutputVariable";

        /// <summary>
        /// New variables start enabled.
        /// </summary>
        private bool _enabled = true;
        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnPropertyChanged(nameof(Enabled));
                }
            }
        }

        private int _startBit;
        /// <summary>
        /// ReadOnly(true) lets property editors show StartBit without editing it; code and
        /// DeserializeFromFirmwareBinary still set it.
        /// </summary>
        [ReadOnly(true)]
        public int StartBit
        {
            get => _startBit;
            set
            {
                if (_startBit != value)
                {
                    _startBit = value;
                    OnPropertyChanged(nameof(StartBit));
                }
            }
        }

        /// <summary>
        /// Defaults to one bit; like StartBit, it is read-only in property editors.
        /// </summary>
        private int _bitLength = 1;
        [ReadOnly(true)]
        public int BitLength
        {
            get => _bitLength;
            set
            {
                if (_bitLength != value)
                {
                    _bitLength = value;
                    OnPropertyChanged(nameof(BitLength));
                }
            }
        }

        /// <summary>
        /// Little-endian and IsSigned both default to true and go to firmware as 1f or 0f.
        /// </summary>
        private bool _littleEndian = true;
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

        private bool _isSigned = true;
        public bool IsSigned
        {
            get => _isSigned;
            set
            {
                if (_isSigned != value)
                {
                    _isSigned = value;
                    OnPropertyChanged(nameof(IsSigned));
                }
            }
        }

        /// <summary>
        /// The setter ignores differences of 0.0001 or less. Setting 1.00005 on a multiplier of 1
        /// keeps 1 and raises no notification.
        /// </summary>
        private float _multiplier = 1f;
        public float Multiplier
        {
            get => _multiplier;
            set
            {
                if (Math.Abs(_multiplier - value) > 0.0001)
                {
                    _multiplier = value;
                    OnPropertyChanged(nameof(Multiplier));
                }
            }
        }

        private float _offset;
        /// <summary>
        /// Offset and DefaultValue raise OnPropertyChanged on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public float Offset { get => _offset; set { _offset = value; OnPropertyChanged(nameof(Offset)); } }

        /// <summary>
        /// Sent as a float, so integers beyond 16,777,216 in magnitude may round: 16,777,217
        /// arrives as 16,777,216.
        /// </summary>
        private int _defaultValue;
        public int DefaultValue { get => _defaultValue; set { _defaultValue = value; OnPropertyChanged(nameof(DefaultValue)); } }

        /// <summary>
        /// Starts as a fresh instance so the trigger slot is serialized through LinkidToFW instead
        /// of as 0.
        /// </summary>
        private TriggerSource _triggerSource = new TriggerSource();
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource TriggerSource
        {
            get => _triggerSource;
            set
            {

                // Compares by reference, so a different TriggerSource instance with the same
                // contents still raises a notification.
                if (!ReferenceEquals(_triggerSource, value))
                {
                    _triggerSource = value;
                    OnPropertyChanged(nameof(TriggerSource));
                }
            }
        }

        /// <summary>
        /// Slot order on the wire: floats are written sorted by this byte value and matched back by
        /// position, so renumbering members changes the meaning of the stream.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)] Enabled = 0,
            [FirmwareRange(1)] StartBit,
            [FirmwareRange(1)] BitLength,
            [FirmwareRange(1)] LittleEndian,
            [FirmwareRange(1)] IsSigned,
            [FirmwareRange(1)] Multiplier,
            [FirmwareRange(1)] Offset,
            [FirmwareRange(1)] DefaultValue
        }

        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)] TriggerSource = 0
        }

        public objCANOutputVariable(int ObjectVersion) : base(ObjectVersion) { }

        public override string GetObjectTypeAsString() => "CANOutputVariable";

        /// <summary>
        /// Only TriggerIndex.TriggerSource maps to a source; any other index yields null and is
        /// written as 0.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index) =>
            index is TriggerIndex ti && ti == TriggerIndex.TriggerSource ? TriggerSource : null;

        #region Binary Serialization

        /// <summary>
        /// Writes the same header, config, link and trigger sections as the parent message but
        /// nothing after them, since a variable has no children. The parent calls this for each
        /// variable after writing its variable count byte.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);
            var cfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            var triggers = GetSupportedTriggerIndices();

            writer.Write((byte)cfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)triggers.Count);

            SerializeConfigValues(writer, cfgs);

            foreach (var link in OutputLinks)
                writer.Write((ushort)LinkidToFW(ObjectID, link.OutputLinkID));

            foreach (var t in triggers)
            {
                var src = GetTriggerSourceByIndex(t);
                writer.Write(src != null ? (ushort)LinkidToFW(src.SourceObjectID, src.OutputLinkID) : (ushort)0);
            }
        }

        /// <summary>
        /// Writes only the count byte and the config floats.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var cfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)cfgs.Count);
            SerializeConfigValues(writer, cfgs.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Booleans become 1f or 0f, StartBit, BitLength and DefaultValue are converted to float,
        /// and Multiplier and Offset are written as they are.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.Enabled:
                        writer.Write(Enabled ? 1f : 0f);
                        break;
                    case ConfigIndex.StartBit:
                        writer.Write((float)StartBit);
                        break;
                    case ConfigIndex.BitLength:
                        writer.Write((float)BitLength);
                        break;
                    case ConfigIndex.LittleEndian:
                        writer.Write(LittleEndian ? 1f : 0f);
                        break;
                    case ConfigIndex.IsSigned:
                        writer.Write(IsSigned ? 1f : 0f);
                        break;
                    case ConfigIndex.Multiplier:
                        writer.Write((float)Multiplier);
                        break;
                    case ConfigIndex.Offset:
                        writer.Write((float)Offset);
                        break;
                    case ConfigIndex.DefaultValue:
                        writer.Write((float)DefaultValue);
                        break;
                }
            }
        }

        /// <summary>
        /// Starts reading at the position where the parent's writer placed this variable. It reads
        /// base data, counts and configs, then links and triggers.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var expectedConfigs = Capability.Supported<ConfigIndex>(ObjectVersion);
            
            byte cfgCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte trigCount = reader.ReadByte();

            // Validation: Ensure the received config count matches the expected count.
            if (cfgCount != expectedConfigs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {expectedConfigs.Count}, but got {cfgCount}. Extra values will be ignored.",
                                   nameof(DeserializeFromFirmwareBinary));

                // Logs and then throws when the version expects a different number of configs. The
                // base data and count bytes have already been consumed by then, and no property
                // has been set.
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {expectedConfigs.Count}, but got {cfgCount}. Extra values will be ignored.");
            }

            var receivedConfigValues = new Dictionary<ConfigIndex, float>();

            // Read all the sent values and map them to a known config index.
            for (int i = 0; i < cfgCount; i++)
            {
                // The i-th float is assigned to the i-th expected slot, so writer and reader must
                // agree on slot order.
                var value = reader.ReadSingle();
                if (i < expectedConfigs.Count)
                {
                    var configKey = expectedConfigs[i];
                    receivedConfigValues[configKey] = value;
                }
            }

            // Values above 0.5 count as true, so 1f reads as enabled and 0f as disabled.
            if (receivedConfigValues.TryGetValue(ConfigIndex.Enabled, out float enabledVal))
                Enabled = enabledVal > 0.5f;

            // Float-to-int casts truncate toward zero; 7.0f gives bit 7.
            if (receivedConfigValues.TryGetValue(ConfigIndex.StartBit, out float startVal))
                StartBit = (int)startVal;

            if (receivedConfigValues.TryGetValue(ConfigIndex.BitLength, out float lenVal))
                BitLength = (int)lenVal;

            if (receivedConfigValues.TryGetValue(ConfigIndex.LittleEndian, out float leVal))
                LittleEndian = leVal > 0.5f;

            if (receivedConfigValues.TryGetValue(ConfigIndex.IsSigned, out float signedVal))
                IsSigned = signedVal > 0.5f;

            if (receivedConfigValues.TryGetValue(ConfigIndex.Multiplier, out float multVal))
                Multiplier = multVal;

            if (receivedConfigValues.TryGetValue(ConfigIndex.Offset, out float offsetVal))
                Offset = offsetVal;

            // Truncates toward zero, the same way StartBit does.
            if (receivedConfigValues.TryGetValue(ConfigIndex.DefaultValue, out float defValue))
                DefaultValue = (int)defValue;
    
            // Output links come before triggers, matching the write order.
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);
        }
        #endregion
    }
}
