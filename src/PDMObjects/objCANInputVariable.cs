
/*
 * Holds one signal read from a CAN input message: its bit position and length, multiplier and
 * offset, data format, timeout with fallback value, and display unit. Firmware serialization
 * writes the base record, three count bytes, the config values as floats, link and trigger IDs,
 * and finally a length-prefixed ASCII unit string. DeserializeFromFirmwareBinary reads that same
 * sequence back. objCANInputMessage creates these while reading its own record, passing its
 * ObjectVersion, and returns them as its children. Live state and value are read from the base
 * output values through OutputIndex.
 */
using System.ComponentModel;
using System.Linq; // Required for LINQ methods
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    public class objCANInputVariable : PDMobjBaseClass
    {



        /// <summary>
        /// Defaults: start bit 0, length 1, offset 0, fallback 0, multiplier 1, unit "-", timeout
        /// 5000 ms and unsigned-integer format.
        /// </summary>
        private int _startBit = 0;
        [Category("Variable Settings")]
        private double _offset = 0;
        [Category("Fall-Back Settings")]
        private double _FallbackValue = 0;
        [Category("Variable Settings")]


        private int _bitLength = 1;
        [Category("Variable Settings")]
        private double _multiplier = 1;
        [Category("Variable Settings")]
        private string _displayUnit = "-";
        [Category("Fall-Back Settings")]
        private double _TimeOUTms = 5000;
        private objCANInputMessage.CANDataInputFormats _dataFormat = objCANInputMessage.CANDataInputFormats.UnsignedInt;




        public objCANInputVariable(int ObjectVersion) : base(ObjectVersion)
        {
            X = -9999;
        }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.CANInputVariable;
        [JsonIgnore]
        public override bool hasVisualRepresentation => true;
        protected override string DefaultBaseName => "CANInputVar";

        /// <summary>
        /// Marked ReadOnly for property editors, but the setter stays public and firmware
        /// deserialization assigns it.
        /// </summary>
        [Category("Variable Settings")]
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


        [ReadOnly(true)]
        [Category("Variable Settings")]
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
        /// Unlike the other setters, this one raises PropertyChanged on every assignment, even when
        /// the value is the same.
        /// </summary>
        [Category("Variable Settings")]
        public double Offset
        {
            get => _offset;
            set
            {
                _offset = value;
                OnPropertyChanged(nameof(Offset));
            }
        }
        [Category("Variable Settings")]
        public double Multiplier
        {
            get => _multiplier;
            set
            {
                // Changes of 0.0001 or less are ignored. For example, going from 1.0 to 1.00005
                // keeps 1.0 and raises nothing.
                if (Math.Abs(_multiplier - value) > 0.0001)
                {
                    _multiplier = value;
                    OnPropertyChanged(nameof(Multiplier));
                }
            }
        }

        [Category("Variable Settings")]
        public string DisplayUnit
        {
            get => _displayUnit;
            set
            {
                if (_displayUnit != value)
                {
                    _displayUnit = value;
                    OnPropertyChanged(nameof(DisplayUnit));
                }
            }
        }
        /// <summary>
        /// String form of the timeout for editing. The setter accepts only text that
        /// double.TryParse reads as zero or more: "250" sets 250, while "-1" or "abc" logs an error
        /// and keeps the old value.
        /// </summary>
        [Category("Fall-Back Settings")]
        public string TimeOutMs
        {
            get => _TimeOUTms.ToString();
            set
            {
                if (double.TryParse(value, out double newVal) && newVal >= 0)

                {
                    _TimeOUTms = newVal;
                    OnPropertyChanged(nameof(TimeOutMs));
                }
                else
                {
                    AppLogger.LogError($"Invalid TimeOutMs value: {value}. Must be a non-negative number.", nameof(TimeOutMs));
                }
            }
        }
        [Category("Fall-Back Settings")]
        public double FallbackValue
        {
            get => _FallbackValue;
            set
            {
                // Uses the same 0.0001 tolerance as Multiplier.
                if (Math.Abs(_FallbackValue - value) > 0.0001)
                {
                    _FallbackValue = value;
                    OnPropertyChanged(nameof(FallbackValue));
                }
            }
        }
        [Category("Variable Settings")]
        public objCANInputMessage.CANDataInputFormats DataFormat
        {
            get => _dataFormat;
            set
            {
                if (_dataFormat != value)
                {
                    _dataFormat = value;
                    OnPropertyChanged(nameof(DataFormat));
                }
            }
        }



        public override string GetObjectTypeAsString()
        {
            return "CANMessage";

        }
        public override Type GetOutputStatesEnumType()
        {
            return typeof(PDMobjBaseClass.OutputStates);
        }
        /// <summary>
        /// Output slots State = 0 and Value = 1; curState and curValue pass these numbers to
        /// GetOutputValue.
        /// </summary>
        public enum OutputIndex : byte
        {
            [Description("State")]
            [FirmwareRange(1)]
            State = 0,
            [Description("Value")]
            [FirmwareRange(1)]
            Value = 1,
        }

        protected override TriggerSource? GetTriggerSourceByIndex(Enum index) => null;

        /// <summary>
        /// Live reading from the base output values. JsonIgnore keeps it out of the JSON form.
        /// </summary>
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float curState => GetOutputValue(Convert.ToInt32((int)OutputIndex.State));

        [JsonIgnore]
        [Category("Real-Time Data")]
        public float curValue => GetOutputValue(Convert.ToInt32((int)OutputIndex.Value));



        /// <summary>
        /// Byte values run from 0 to 6 in declaration order. The writer sorts by these values, so
        /// when all slots are supported the firmware receives StartBit first and FallbackValue
        /// last.
        /// </summary>
        public enum ConfigIndex : byte
        {

            [FirmwareRange(1)]
            StartBit,
            [FirmwareRange(1)]
            BitLength,
            [FirmwareRange(1)]
            Multiplier,
            [FirmwareRange(1)]
            Offset,
            [FirmwareRange(1)]
            DataFormat,
            [FirmwareRange(1)]
            TimeoutMs,
            [FirmwareRange(1)]
            FallbackValue

        }



        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Call base class first.
            base.SerializeToFirmwareBinary(writer);

            // --- Capability-Driven Serialization ---
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion).ToList();
            validCfgs.Sort((a, b) => ((byte)a).CompareTo((byte)b));
            var triggerIndices = GetSupportedTriggerIndices();
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)triggerIndices.Count);
            SerializeConfigValues(writer, validCfgs);
            foreach (var link in OutputLinks)
            {
                // Each link ID is combined with this variable's ObjectID and written as a 16-bit
                // word.
                writer.Write((UInt16)LinkidToFW(ObjectID, link.OutputLinkID));
            }
            foreach (var triggerEnum in triggerIndices)
            {
                TriggerSource? trigger = GetTriggerSourceByIndex(triggerEnum);
                // GetTriggerSourceByIndex always returns null here, so each trigger slot writes 0.
                if (trigger != null) writer.Write((UInt16)LinkidToFW(trigger.SourceObjectID, trigger.OutputLinkID));
                else writer.Write((UInt16)0);
            }
            // --- End of Capability-Driven Serialization ---

            // Any remaining, custom, out-of-line data goes here.
            writer.Write((byte)DisplayUnit.Length);
            // ASCII gives one byte per character, so the length byte written just before matches
            // the byte count. Characters outside ASCII are sent as '?'.
            writer.Write(System.Text.Encoding.ASCII.GetBytes(DisplayUnit));
        }
        /// <summary>
        /// Config-only form: a count byte and the floats in the order Capability.Supported returns
        /// them, with no links, triggers or unit string.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var supported = Capability.Supported<ConfigIndex>(ObjectVersion);
            writer.Write((byte)supported.Count);
            SerializeConfigValues(writer, supported.ToList());
        }

        /// <summary>
        /// Writes one 32-bit float per slot. Doubles are narrowed to float precision, DataFormat is
        /// written as its ordinal (Float becomes 3.0), and the timeout is taken straight from the
        /// field.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.StartBit:
                        writer.Write((Single)StartBit);
                        break;
                    case ConfigIndex.BitLength:
                        writer.Write((Single)BitLength);
                        break;
                    case ConfigIndex.Multiplier:
                        writer.Write((Single)Multiplier);
                        break;
                    case ConfigIndex.Offset:
                        writer.Write((Single)Offset);
                        break;
                    case ConfigIndex.DataFormat:
                        writer.Write((Single)DataFormat);
                        break;
                    case ConfigIndex.TimeoutMs:
                        writer.Write((Single)_TimeOUTms);
                        break;
                    case ConfigIndex.FallbackValue:
                        writer.Write((Single)FallbackValue);
                        break;
                }
            }
        }


        /// <summary>
        /// Mirrors the writer: the counts, then config floats matched by position to the supported
        /// list, then links, triggers and the unit string. A config count that differs from this
        /// version's supported count throws.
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
                AppLogger.LogError($"Mismatch in number of configs: Expected {allSupported.Count}, but got {cfgCount}. Extra values will be ignored.", "DeserializeFromFirmwareBinary", "D:\\workspace\\me\\pdm\\pdm-ui\\PDM-UI\\EVLAZA\\PDMObjects\\objCANInputVariable.cs", 284);
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {allSupported.Count}, but got {cfgCount}. Extra values will be ignored.");
            }

            var receivedValues = new Dictionary<ConfigIndex, float>();
            for (int i = 0; i < cfgCount; i++)
            {
                var val = reader.ReadSingle();
                if (i < allSupported.Count)
                {
                    var cfg = allSupported[i];
                    receivedValues[cfg] = val;
                }
            }

            if (receivedValues.TryGetValue(ConfigIndex.StartBit, out var startBitVal))
            {
                // Floats are truncated toward zero into the integer settings.
                StartBit = (int)startBitVal;
            }
            if (receivedValues.TryGetValue(ConfigIndex.BitLength, out var bitLengthVal))
            {
                BitLength = (int)bitLengthVal;
            }
            if (receivedValues.TryGetValue(ConfigIndex.Multiplier, out var multVal))
            {
                Multiplier = multVal;
            }
            if (receivedValues.TryGetValue(ConfigIndex.Offset, out var offVal))
            {
                Offset = offVal;
            }
            if (receivedValues.TryGetValue(ConfigIndex.DataFormat, out var dataFormatVal))
            {
                // The ordinal is cast back to the format enum; a number with no matching member is
                // kept as that raw enum value.
                DataFormat = (objCANInputMessage.CANDataInputFormats)(int)dataFormatVal;
            }
            if (receivedValues.TryGetValue(ConfigIndex.TimeoutMs, out var TimeOutMsVal))
            {
                // Goes through the string TimeOutMs setter, so the float is formatted and parsed
                // again, and a negative value is logged and dropped instead of stored.
                TimeOutMs = TimeOutMsVal.ToString();
            }
            if (receivedValues.TryGetValue(ConfigIndex.FallbackValue, out var FallbackValueVal))
            {
                FallbackValue = FallbackValueVal;
            }


            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);

            // Any remaining custom data.
            int unitLen = reader.ReadByte();
            // Reads exactly the number of bytes given by the length byte and decodes them as
            // ASCII.
            DisplayUnit = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(unitLen));
        }
    }
}
