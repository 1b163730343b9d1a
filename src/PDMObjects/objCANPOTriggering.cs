/*
 * Holds the settings that map a bit window of an incoming CAN message onto up to 24 power outputs:
 * the bus, message address, start bit and width, which outputs are controlled and their polarity,
 * and how long the stream may go silent and what happens then. Setters clamp or mask their input
 * and raise OnPropertyChanged only on a real change. Firmware serialization writes three byte
 * counts, then the config values as floats in ConfigIndex byte order, then output link IDs and
 * trigger link IDs. Deserialization reads the same layout and routes values back through the
 * setters, so loaded data gets the same limits as edits.
 */
using System.Text.Json.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Other objects can't feed triggers into this object, so every supported trigger slot
    /// serializes as link ID 0.
    /// </summary>
    public class objCANPOTriggering : PDMobjBaseClass
    {
        /// <summary>
        /// The constructor doesn't set the bus, so a new object starts on the CANBus enum's zero
        /// value.
        /// </summary>
        private CANBus _canBus;
        private int _startBit = 0;

        // Default to 1280 (0x500)
        private int _baseAddress = 1280;
        private int _bitCount = 24;
        /// <summary>
        /// 0xFFFFFF has all 24 output bits set, so by default every output is controlled and active
        /// high.
        /// </summary>
        private uint _enabledOutputsMask = 0xFFFFFF;
        private uint _activeHighMask = 0xFFFFFF;
        private int _timeoutMs = 500;
        private CANPOTimeoutMode _timeoutMode = CANPOTimeoutMode.ReleaseControl;

        [JsonConstructor]
        public objCANPOTriggering(int ObjectVersion) : base(ObjectVersion)
        {
            // These values equal the field initializers, so the setters see no change and raise no
            // notifications. BaseAddress and CANBus keep their initial values.
            EnabledOutputsMask = 0xFFFFFF;
            ActiveHighMask = 0xFFFFFF;
            StartBit = 0;
            BitCount = 24;
            TimeoutMs = 500;
            TimeoutMode = CANPOTimeoutMode.ReleaseControl;
        }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.CANPOTriggering;

        [JsonIgnore]
        protected override string DefaultBaseName => "CANPOTrig";

        /// <summary>
        /// This object has a visual interface.
        /// </summary>
        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        [Category("CAN Settings")]
        [Display(Order = 1)]
        [Description("Which CAN bus this trigger object listens to.")]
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

        [Category("CAN Settings")]
        [Display(Order = 2)]
        [Description("The CAN ID / base address that contains the power output control bitmask.")]
        public int BaseAddress
        {
            get => _baseAddress;
            set
            {
                if (_baseAddress != value)
                {
                    _baseAddress = value;
                    OnPropertyChanged(nameof(BaseAddress));
                }
            }
        }

        [Category("Bitmask Settings")]
        [Display(Order = 3)]
        [Description("The first bit in the incoming message used for output control.")]
        public int StartBit
        {
            get => _startBit;
            set
            {
                // Clamps to 0..63 before comparing, e.g. 70 becomes 63 and -5 becomes 0. A write
                // that clamps to the current value raises no notification.
                var newValue = Math.Max(0, Math.Min(63, value));
                if (_startBit != newValue)
                {
                    _startBit = newValue;
                    OnPropertyChanged(nameof(StartBit));
                }
            }
        }

        [Category("Bitmask Settings")]
        [Display(Order = 4)]
        [Description("How many sequential bits are used. Usually 24.")]
        public int BitCount
        {
            get => _bitCount;
            set
            {
                // Clamped to 1..24, at most one bit per output; e.g. 0 becomes 1 and 32 becomes
                // 24.
                var newValue = Math.Max(1, Math.Min(24, value));
                if (_bitCount != newValue)
                {
                    _bitCount = newValue;
                    OnPropertyChanged(nameof(BitCount));
                }
            }
        }

        [Category("Bitmask Settings")]
        [Display(Order = 5)]
        [Description("Mask of which power outputs are controlled. Bit 0 = PO1.")]
        public uint EnabledOutputsMask
        {
            get => _enabledOutputsMask;
            set
            {
                // Masking keeps only bits 0..23, one per output with bit 0 as output 1; e.g.
                // 0x1000001 is stored as 0x000001.
                var newValue = value & 0xFFFFFF;
                if (_enabledOutputsMask != newValue)
                {
                    _enabledOutputsMask = newValue;
                    OnPropertyChanged(nameof(EnabledOutputsMask));
                }
            }
        }

        [Category("Bitmask Settings")]
        [Display(Order = 6)]
        [Description("Mask of output polarities. 1 = active high, 0 = active low. Bit 0 = PO1.")]
        public uint ActiveHighMask
        {
            get => _activeHighMask;
            set
            {
                // Same 24-bit masking as EnabledOutputsMask, so polarity bits above output 24 are
                // dropped.
                var newValue = value & 0xFFFFFF;
                if (_activeHighMask != newValue)
                {
                    _activeHighMask = newValue;
                    OnPropertyChanged(nameof(ActiveHighMask));
                }
            }
        }

        [Category("Safety")]
        [Display(Order = 7)]
        [Description("How long before the incoming CAN control message is considered stale.")]
        public int TimeoutMs
        {
            get => _timeoutMs;
            set
            {
                // Negative values become 0; there is no upper limit.
                var newValue = Math.Max(0, value);
                if (_timeoutMs != newValue)
                {
                    _timeoutMs = newValue;
                    OnPropertyChanged(nameof(TimeoutMs));
                }
            }
        }

        [Category("Safety")]
        [Display(Order = 8)]
        [Description("What should happen when the CAN control stream times out.")]
        public CANPOTimeoutMode TimeoutMode
        {
            get => _timeoutMode;
            set
            {
                if (_timeoutMode != value)
                {
                    _timeoutMode = value;
                    OnPropertyChanged(nameof(TimeoutMode));
                }
            }
        }

        public override string GetObjectTypeAsString() => "CAN PO Trigger";

        public override Type GetOutputStatesEnumType() => typeof(OutputIndex);

        /// <summary>
        /// No one can trigger this object.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index) => null;

        [JsonIgnore]
        [Category("Real-Time Data")]
        public float LiveBitmask => GetOutputValue((byte)OutputIndex.LiveBitmask);

        [JsonIgnore]
        [Category("Real-Time Data")]
        public float StreamValid => GetOutputValue((byte)OutputIndex.StreamValid);

        [JsonIgnore]
        [Category("Real-Time Data")]
        public float AppliedMask => GetOutputValue((byte)OutputIndex.AppliedMask);

        #region Output states
        /// <summary>
        /// Left empty, so the incoming bytes are ignored and nothing in this class updates from
        /// them.
        /// </summary>
        public override void UpdateRealTimeData(byte[] data)
        {
            // No real time data for this object
        }
        #endregion

        public bool IsOutputEnabled(int outputNumber)
        {
            // Output numbers are 1-based; anything outside 1..24 reports disabled.
            if (outputNumber < 1 || outputNumber > 24)
                return false;

            // Output n maps to bit n-1. For example, output 3 gives 1 << 2 = 0x4, and the result
            // is true when that bit is set.
            uint value = (uint)(1 << (outputNumber - 1));
            return (EnabledOutputsMask & value) != 0;
        }

        public void SetOutputEnabled(int outputNumber, bool enabled)
        {
            if (outputNumber < 1 || outputNumber > 24)
                return;

            uint bitValue = (uint)(1 << (outputNumber - 1));

            // Goes through the EnabledOutputsMask setter, which masks to 24 bits and notifies only
            // on change.
            if (enabled)
                EnabledOutputsMask |= bitValue;
            else
                EnabledOutputsMask &= ~bitValue;

            // Raised unconditionally, so listeners hear about the call even when the bit already
            // had the requested value.
            OnPropertyChanged(nameof(EnabledOutputsMask));
        }

        public bool IsOutputActiveHigh(int outputNumber)
        {
            // Out-of-range output numbers report active high, unlike IsOutputEnabled, which
            // reports false for them.
            if (outputNumber < 1 || outputNumber > 24)
                return true;

            uint value = (uint)(1 << (outputNumber - 1));
            return (ActiveHighMask & value) != 0;
        }

        public void SetOutputActiveHigh(int outputNumber, bool activeHigh)
        {
            if (outputNumber < 1 || outputNumber > 24)
                return;

            // Same 1-based mapping as SetOutputEnabled; e.g. output 24 gives 1 << 23 = 0x800000.
            uint bitValue = (uint)(1 << (outputNumber - 1));

            if (activeHigh)
                ActiveHighMask |= bitValue;
            else
                ActiveHighMask &= ~bitValue;

            OnPropertyChanged(nameof(ActiveHighMask));
        }

        /// <summary>
        /// The byte values set the order in which config floats are written and expected back. A
        /// new entry needs a matching case in SerializeConfigValues and in
        /// DeserializeFromFirmwareBinary.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)]
            CANBus = 0,

            [FirmwareRange(1)]
            BaseAddress = 1,

            [FirmwareRange(1)]
            StartBit = 2,

            [FirmwareRange(1)]
            BitCount = 3,

            [FirmwareRange(1)]
            EnabledOutputsMask = 4,

            [FirmwareRange(1)]
            ActiveHighMask = 5,

            [FirmwareRange(1)]
            TimeoutMs = 6,

            [FirmwareRange(1)]
            TimeoutMode = 7,

            /// <summary>
            /// Unlike the other entries, this one is marked FirmwareRange(2). Whether the upper
            /// address byte is written therefore depends on what Capability.Supported returns for
            /// ObjectVersion; when it is absent, deserialization takes the upper byte as 0.
            /// </summary>
            [FirmwareRange(2)]
            BaseAddressHigh = 8
        }

        public enum OutputIndex : byte
        {
            [System.ComponentModel.Description("Live Bitmask")]
            [FirmwareRange(1)]
            LiveBitmask = 0,

            [System.ComponentModel.Description("Stream Valid")]
            [FirmwareRange(1)]
            StreamValid = 1,

            [System.ComponentModel.Description("Applied Mask")]
            [FirmwareRange(1)]
            AppliedMask = 2
        }

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);

            // Orders by byte value so the floats go out in ConfigIndex order, the order
            // deserialization assigns them by position.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                .Cast<ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();

            var validTriggers = GetSupportedTriggerIndices();

            // A header of three one-byte counts comes before any value, in the order the reader
            // expects.
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTriggers.Count);

            SerializeConfigValues(writer, validCfgs);

            // Each output link becomes a ushort that LinkidToFW builds from this object's ID and
            // the link's output index.
            foreach (var link in OutputLinks)
                writer.Write((ushort)PDMobjBaseClass.LinkidToFW(ObjectID, link.OutputLinkID));

            foreach (var index in validTriggers)
            {
                // GetTriggerSourceByIndex returns null in this class, so this branch writes 0 for
                // each supported trigger.
                var sourceLink = GetTriggerSourceByIndex(index);
                if (sourceLink != null)
                    writer.Write((ushort)PDMobjBaseClass.LinkidToFW(sourceLink.SourceObjectID, sourceLink.OutputLinkID));
                else
                    writer.Write((ushort)0);
            }
        }

        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Writes only the config count and values, without the base data, link IDs or trigger
            // IDs.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                .Cast<ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();

            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs);
        }

        /// <summary>
        /// Every value is written as a 32-bit float whatever its type. A ConfigIndex with no case
        /// here writes nothing although it is counted, which would shift every later value.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.CANBus:
                        // Enums pass through byte before float, so their numeric value is written.
                        writer.Write((float)(byte)CANBus);
                        break;
                    case ConfigIndex.BaseAddress:
                        // Splitting keeps each part within the 2^24 range a float stores exactly.
                        // For example, 0x18FF1234 goes out as 0xFF1234 here and as 0x18 under
                        // BaseAddressHigh.
                        writer.Write((float)(BaseAddress & 0xFFFFFF)); // Lower 24 bits
                        break;
                    case ConfigIndex.StartBit:
                        writer.Write((float)StartBit);
                        break;
                    case ConfigIndex.BitCount:
                        writer.Write((float)BitCount);
                        break;
                    case ConfigIndex.EnabledOutputsMask:
                        // At most 0xFFFFFF (16777215), which a float represents exactly.
                        writer.Write((float)EnabledOutputsMask);
                        break;
                    case ConfigIndex.ActiveHighMask:
                        writer.Write((float)ActiveHighMask);
                        break;
                    case ConfigIndex.TimeoutMs:
                        writer.Write((float)TimeoutMs);
                        break;
                    case ConfigIndex.TimeoutMode:
                        writer.Write((float)(byte)TimeoutMode);
                        break;
                    case ConfigIndex.BaseAddressHigh:
                        writer.Write((float)((BaseAddress >> 24) & 0xFF)); // Top 8 bits
                        break;
                }
            }
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var supportedConfigs = Capability.Supported<ConfigIndex>(ObjectVersion);

            // Counts are read in the same order SerializeToFirmwareBinary writes them.
            byte configCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte outputCount = reader.ReadByte();

            // Throws before any value is read, leaving the reader just past the three counts.
            if (configCount != supportedConfigs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {configCount}.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {configCount}.");
            }

            var deserializedConfigs = new Dictionary<ConfigIndex, float>();

            // Value i is assigned to supportedConfigs[i], so that list must be in ascending
            // ConfigIndex order to match the serializer.
            for (int i = 0; i < configCount; i++)
            {
                float value = reader.ReadSingle();
                if (i < supportedConfigs.Count)
                {
                    var cfg = supportedConfigs[i];
                    deserializedConfigs[cfg] = value;
                }
            }

            if (deserializedConfigs.TryGetValue(ConfigIndex.CANBus, out float canBusVal))
                CANBus = (CANBus)(byte)canBusVal;

            if (deserializedConfigs.TryGetValue(ConfigIndex.BaseAddress, out float addrVal))
            {
                // Truncates the float and keeps 24 bits; the upper byte comes from BaseAddressHigh
                // when present, otherwise 0. For example, 16716340 (0xFF1234) with 24 (0x18)
                // rebuilds 0x18FF1234.
                int lowerBits = (int)addrVal & 0xFFFFFF;
                int upperBits = deserializedConfigs.TryGetValue(ConfigIndex.BaseAddressHigh, out float highVal) ? ((int)highVal & 0xFF) : 0;
                BaseAddress = (upperBits << 24) | lowerBits;
            }

            // Assigned through the setters, so loaded values are clamped or masked like edits;
            // e.g. a BitCount of 30 becomes 24.
            if (deserializedConfigs.TryGetValue(ConfigIndex.StartBit, out float startBitVal))
                StartBit = (int)startBitVal;

            if (deserializedConfigs.TryGetValue(ConfigIndex.BitCount, out float bitCountVal))
                BitCount = (int)bitCountVal;

            if (deserializedConfigs.TryGetValue(ConfigIndex.EnabledOutputsMask, out float enabledMaskVal))
                EnabledOutputsMask = (uint)enabledMaskVal;

            if (deserializedConfigs.TryGetValue(ConfigIndex.ActiveHighMask, out float activeMaskVal))
                ActiveHighMask = (uint)activeMaskVal;

            if (deserializedConfigs.TryGetValue(ConfigIndex.TimeoutMs, out float timeoutVal))
                TimeoutMs = (int)timeoutVal;

            if (deserializedConfigs.TryGetValue(ConfigIndex.TimeoutMode, out float timeoutModeVal))
                TimeoutMode = (CANPOTimeoutMode)(byte)timeoutModeVal;

            // Links are read before triggers, matching the write order.
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, outputCount);
        }
    }
}
