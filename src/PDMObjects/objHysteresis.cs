/*
 * Holds the configuration of a hysteresis block and converts it to and from a firmware binary
 * stream. The configuration is two float thresholds, two millisecond delays, an invert flag and an
 * initial state, plus one numeric input source. Property setters raise change notifications only
 * when the value really differs, and the binary reader assigns through those same setters.
 * SerializeToFirmwareBinary writes the base record, three count bytes, the config values as floats
 * and then 16-bit link words; DeserializeFromFirmwareBinary reads that layout back in the same
 * order. Live state and last-change time come from the output links through GetOutputValue and are
 * formatted by GetLinkValueAsString.
 */
using EVLAZA.CustomEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json.Serialization;
using static EVLAZA.PDMObjects.PDMobjBaseClass;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Objekt reprezentujący histerezę (Schmitt Trigger) z sygnałem wejściowym typu float.
    /// Wyjściowy sygnał digital.
    /// Posiada progi, opóźnienia czasowe oraz menu konfiguracji.
    /// </summary>
    public class objHysteresis : PDMobjBaseClass
    {
        // =========================================================
        //  ENUMS
        // =========================================================
        public enum OutputStates
        {
            /// <summary>
            /// Numeric values match the 0/1 that the State output carries, so GetLinkValueAsString
            /// can map a link value straight onto a member.
            /// </summary>
            [Description("Off")] Off = 0,
            [Description("On")] On = 1
        }

        /// <summary>
        /// Each byte value is the OutputLinkID of an output link; GetOutputValue and
        /// GetLinkValueAsString both index by these numbers.
        /// </summary>
        public enum OutputIndex : byte
        {
            [Description("State (0=Off,1=On)")]
            [FirmwareRange(1)] State = 0,
            [Description("Last Change (ms)")]
            [FirmwareRange(1)] LastChangeMs = 1
        }

        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)] Input = 0
        }

        /// <summary>
        /// The byte values fix the order in which SerializeToFirmwareBinary writes config floats,
        /// because it sorts the supported members by their byte value.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)] RisingThreshold = 0,
            [FirmwareRange(1)] FallingThreshold = 1,
            [FirmwareRange(1)] RisingDelayMs = 2,
            [FirmwareRange(1)] FallingDelayMs = 3,
            [FirmwareRange(1)] InvertOutput = 4,
            [FirmwareRange(1)] InitialState = 5
        }

        // =========================================================
        //  FIELDS
        // =========================================================
        private float _risingThreshold = 1.0f;

        private float _fallingThreshold = 0.5f;

        private int _risingDelayMs = 0;

        private int _fallingDelayMs = 0;

        private bool _invertOutput = false;

        private bool _initialState = false;
        /// <summary>
        /// The default instance means Input is non-null until something assigns null to it.
        /// </summary>
        [Description("Select the input source to monitor (expects a numeric value).")]
        private TriggerSource _input = new TriggerSource();

        // =========================================================
        //  CONSTRUCTOR
        // =========================================================
        [JsonConstructor]
        public objHysteresis(int ObjectVersion) : base(ObjectVersion) { }

        // =========================================================
        //  OVERRIDES / PROPERTIES
        // =========================================================
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.Hysteresis;

        [JsonIgnore]
        protected override string DefaultBaseName => "Hysteresis";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        // =========================================================
        //  CONFIG VALUES
        // =========================================================
        [Category("Hysteresis")]
        [Display(Order = 1)]
        [Description("Threshold to switch ON when input rises to or above this value.")]
        public float RisingThreshold
        {
            get => _risingThreshold;
            // Equals on the boxed values guards the event, so assigning the same threshold again
            // raises no PropertyChanged.
            set { if (!Equals(_risingThreshold, value)) { _risingThreshold = value; OnPropertyChanged(nameof(RisingThreshold)); } }
        }

        [Category("Hysteresis")]
        [Display(Order = 2)]
        [Description("Threshold to switch OFF when input falls to or below this value.")]
        public float FallingThreshold
        {
            get => _fallingThreshold;
            set { if (!Equals(_fallingThreshold, value)) { _fallingThreshold = value; OnPropertyChanged(nameof(FallingThreshold)); } }
        }

        [Category("Hysteresis")]
        [Display(Order = 3)]
        [Description("Delay (ms) applied when turning ON after crossing the rising threshold.")]
        public int RisingDelayMs
        {
            get => _risingDelayMs;
            set { if (!Equals(_risingDelayMs, value)) { _risingDelayMs = value; OnPropertyChanged(nameof(RisingDelayMs)); } }
        }

        [Category("Hysteresis")]
        [Display(Order = 4)]
        [Description("Delay (ms) applied when turning OFF after crossing the falling threshold.")]
        public int FallingDelayMs
        {
            get => _fallingDelayMs;
            set { if (!Equals(_fallingDelayMs, value)) { _fallingDelayMs = value; OnPropertyChanged(nameof(FallingDelayMs)); } }
        }

        [Category("Hysteresis")]
        [Display(Order = 5)]
        [Description("If true, inverts the output state (useful when logic needs to be flipped).")]
        public bool InvertOutput
        {
            get => _invertOutput;
            set { if (!Equals(_invertOutput, value)) { _invertOutput = value; OnPropertyChanged(nameof(InvertOutput)); } }
        }

        [Category("Hysteresis")]
        [Display(Order = 6)]
        [Description("Initial output state before any input is processed.")]
        public bool InitialState
        {
            get => _initialState;
            set { if (!Equals(_initialState, value)) { _initialState = value; OnPropertyChanged(nameof(InitialState)); } }
        }

        // =========================================================
        //  TRIGGER SOURCES
        // =========================================================
        [Category("Input")]
        [Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource Input
        {
            get => _input;
            set
            {
                // Reference or value equality depends on TriggerSource.Equals; the event fires
                // only when that reports a difference.
                if (!Equals(_input, value))
                {
                    _input = value;
                    OnPropertyChanged(nameof(Input));
                }
            }
        }

        // =========================================================
        //  REAL-TIME DATA
        // =========================================================
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float RT_State => GetOutputValue((byte)OutputIndex.State);

        /// <summary>
        /// Both real-time properties are excluded from JSON because they are read live from the
        /// outputs, not stored.
        /// </summary>
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float RT_LastChangeMs => GetOutputValue((byte)OutputIndex.LastChangeMs);

        // =========================================================
        //  METODY
        // =========================================================
        public override Type GetOutputStatesEnumType() => typeof(OutputStates);

        /// <summary>
        /// Formats one output link for display; the link's OutputLinkID selects the formatting and
        /// unknown IDs fall back to the base class.
        /// </summary>
        protected override string GetLinkValueAsString(OutPutLink link)
        {
            if (link == null) return "N/A";
            var idx = (OutputIndex)link.OutputLinkID;

            switch (idx)
            {
                case OutputIndex.State:
                    // The int cast truncates toward zero, so a value of 0.7 becomes 0 and shows as
                    // Off, while 1.0 shows as "On [1]".
                    int stateVal = (int)link.CurrentValue;
                    Type enumType = GetOutputStatesEnumType();
                    // Values outside the OutputStates range, such as 2 or -1, are not defined
                    // there and take the Unknown branch.
                    if (Enum.IsDefined(enumType, stateVal))
                    {
                        var stateEnum = (Enum.ToObject(enumType, stateVal));
                        return $"{GetEnumDescription((Enum)stateEnum)} [{link.CurrentValue:F0}]";
                    }
                    return $"Unknown [{link.CurrentValue:F0}]";

                // F0 rounds to a whole number, so 1234.6 ms is shown as "1235".
                case OutputIndex.LastChangeMs:
                    return $"{link.CurrentValue:F0}";

                default:
                    return base.GetLinkValueAsString(link);
            }
        }
        public override string GetObjectTypeAsString() => "Hysteresis";

        /// <summary>
        /// Any enum that is not this class's TriggerIndex yields null; the serializer turns a null
        /// source into a zero link word.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            if (index is not TriggerIndex trigIndex) return null;
            return trigIndex switch
            {
                TriggerIndex.Input => Input,
                _ => null
            };
        }


        /// <summary>
        /// The stream layout is: the base record, then bytes for config count, output-link count
        /// and trigger count, then one float per config, one ushort per output link, and one ushort
        /// per trigger. DeserializeFromFirmwareBinary depends on exactly this order.
        /// </summary>
        public override void SerializeToFirmwareBinary(System.IO.BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);

            // Config values are written in ascending ConfigIndex byte order, limited to the
            // members that Capability.Supported returns for ObjectVersion.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            var validTrigs = GetSupportedTriggerIndices();

            // Each count is cast to a byte, so it must stay at or below 255 to be written as is.
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTrigs.Count);

            SerializeConfigValues(writer, validCfgs);

            // Link Indices (16-bit packed)
            foreach (var link in OutputLinks)
                writer.Write(
                    (ushort)LinkidToFW(ObjectID, link.OutputLinkID));
            // One word is written for every supported trigger index, even when the source is
            // missing, so the trigger count byte and the number of words always agree.
            foreach (var trigIndex in validTrigs)
            {
                TriggerSource ts = GetTriggerSourceByIndex(trigIndex);
                if (ts != null)
                    writer.Write((ushort)LinkidToFW(ts.SourceObjectID, ts.OutputLinkID));
                else
                    writer.Write((ushort)0); // invalid / unset
            }
        }

        /// <summary>
        /// Writes only the config block: its count byte followed by the float values, without the
        /// base record, links or triggers.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(System.IO.BinaryWriter writer)
        {
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }
        /// <summary>
        /// Accepts a non-generic list and casts each element to ConfigIndex; a member with no case
        /// here writes nothing.
        /// </summary>
        private void SerializeConfigValues(System.IO.BinaryWriter writer, System.Collections.IList validCfgs)
        {
            foreach (ConfigIndex cfgIndex in validCfgs)
            {
                switch (cfgIndex)
                {
                    case ConfigIndex.RisingThreshold:
                        writer.Write(RisingThreshold);
                        break;
                    case ConfigIndex.FallingThreshold:
                        writer.Write(FallingThreshold);
                        break;
                    case ConfigIndex.RisingDelayMs:
                        // Delays are stored as int but written as floats, so a delay of 250 ms
                        // goes out as 250.0f.
                        writer.Write((float)RisingDelayMs);
                        break;
                    case ConfigIndex.FallingDelayMs:
                        writer.Write((float)FallingDelayMs);
                        break;
                    case ConfigIndex.InvertOutput:
                        // Booleans are encoded as 1.0f for true and 0.0f for false.
                        writer.Write(InvertOutput ? 1f : 0f);
                        break;
                    case ConfigIndex.InitialState:
                        writer.Write(InitialState ? 1f : 0f);
                        break;
                }
            }
        }

        /// <summary>
        /// The reader must be positioned at the start of a record written in the layout that
        /// SerializeToFirmwareBinary produces.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(System.IO.BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var expectedCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            byte cfgCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte trigCount = reader.ReadByte();

            // A config count that differs from the number supported for ObjectVersion stops the
            // read with an exception before any property is changed.
            if (cfgCount != expectedCfgs.Count)
                throw new InvalidOperationException($"Mismatch in number of configs: expected {expectedCfgs.Count}, got {cfgCount}");

            Dictionary<ConfigIndex, float> configIndices = new();

            // Floats are matched to configs by position: the i-th float is assigned to the i-th
            // entry of expectedCfgs.
            for (int i = 0; i < cfgCount; i++)
            {
                float cfgVal = reader.ReadSingle();
                if (i < expectedCfgs.Count)
                {
                    ConfigIndex cfgIndex = expectedCfgs[i];
                    configIndices[cfgIndex] = cfgVal;
                }
            }

            if (configIndices.TryGetValue(ConfigIndex.RisingThreshold, out var risingT))
                RisingThreshold = (float)risingT;
            if (configIndices.TryGetValue(ConfigIndex.FallingThreshold, out var fallingT))
                FallingThreshold = (float)fallingT;

            // The int cast truncates, so 2.9f becomes a 2 ms delay.
            if (configIndices.TryGetValue(ConfigIndex.RisingDelayMs, out var risingD))
                RisingDelayMs = (int)risingD;
            if (configIndices.TryGetValue(ConfigIndex.FallingDelayMs, out var fallingD))
                FallingDelayMs = (int)fallingD;

            // Any value above 0.5 counts as true, so 1.0f gives true and 0.0f gives false.
            if (configIndices.TryGetValue(ConfigIndex.InvertOutput, out var invertOut))
                InvertOutput = invertOut > 0.5f;
            if (configIndices.TryGetValue(ConfigIndex.InitialState, out var init))
                InitialState = init > 0.5f;

            // Links and triggers follow the config floats in the stream, so they are read only
            // after every config value has been consumed.
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);
        }

    };
}
