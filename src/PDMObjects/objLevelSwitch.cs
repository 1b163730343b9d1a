/*
 * Holds a level-switch block that compares a numeric input against one threshold using a chosen
 * comparison mode, and converts that setup to and from a firmware binary stream. The mode and
 * threshold are the two config values. Setters raise PropertyChanged only when the value changes,
 * and the binary reader assigns through them. The binary layout is the same as the hysteresis
 * block: base record, three count bytes, config floats, then 16-bit link words for outputs and
 * triggers. The single Result output is read through GetOutputValue and shown as On or Off.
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
    /// Level Switch object - compares an input float value to a threshold.
    /// Returns OutputStates.On or OutputStates.Off depending on comparison mode.
    /// </summary>
    public class objLevelSwitch : PDMobjBaseClass
    {
        // =============================================================
        //  ENUMS
        // =============================================================

        public enum ComparisonMode : byte
        {
            /// <summary>
            /// The byte values are what travel to the firmware: SerializeConfigValues writes the
            /// mode as this number converted to float, and the reader casts it back.
            /// </summary>
            [Description("Above (>)")] Above = 0,
            [Description("Below (<)")] Below = 1,
            [Description("Equal (==)")] Equal = 2,
            [Description("Greater or Equal (>=)")] GreaterOrEqual = 3,
            [Description("Less or Equal (<=)")] LessOrEqual = 4
        }

        /// <summary>
        /// Result is output link 0; both the Result property and GetLinkValueAsString look it up by
        /// this number.
        /// </summary>
        public enum OutputIndex : byte
        {
            [Description("Result")]
            [FirmwareRange(1)] Result = 0
        }

        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)] Input = 0
        }

        /// <summary>
        /// Config floats are written in ascending order of these byte values by
        /// SerializeToFirmwareBinary, so Mode comes before Threshold.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)] Mode = 0,
            [FirmwareRange(1)] Threshold = 1
        }


        // =============================================================
        //  FIELDS (backing)
        // =============================================================

        private ComparisonMode _mode = ComparisonMode.Above;

        private float _threshold = 0f;

        /// <summary>
        /// Starts as a fresh instance, so InputSource is non-null until something assigns null to
        /// it.
        /// </summary>
        [Description("Select the source providing the numeric input value to be compared.")]
        private TriggerSource _inputSource = new TriggerSource();



        // =============================================================
        //  CONSTRUCTOR
        // =============================================================
        [JsonConstructor]
        public objLevelSwitch(int ObjectVersion) : base(ObjectVersion)
        {
        }

        // =============================================================
        //  OVERRIDES / IDENTITY
        // =============================================================

        [JsonIgnore] public override PDMObjectType ObjectType => PDMObjectType.LevelSwitch;
        [JsonIgnore] protected override string DefaultBaseName => "Level Switch";
        [JsonIgnore] public override bool hasVisualRepresentation => true;

        public override string GetObjectTypeAsString() => "LevelSwitch";

        // =============================================================
        //  PROPERTIES (config + inputs)
        // =============================================================
        [Category("Comparison")]
        [Display(Order = 0)]
        [Description("Comparison mode used to evaluate the input value against the threshold.")]
        public ComparisonMode Mode
        {
            get => _mode;
            set
            {
                // Equals on the boxed enum values means setting the current mode again raises no
                // PropertyChanged.
                if (!Equals(_mode, value))
                {
                    _mode = value;
                    OnPropertyChanged(nameof(Mode));
                }
            }
        }

        [Category("Comparison")]
        [Display(Order = 1)]
        [Description("Threshold to compare the input value against.")]
        public float Threshold
        {
            get => _threshold;
            set
            {
                if (!Equals(_threshold, value))
                {
                    _threshold = value;
                    OnPropertyChanged(nameof(Threshold));
                }
            }
        }

        [Category("Input")]
        [Display(Order = 2)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public TriggerSource InputSource
        {
            get => _inputSource;
            set
            {
                if (!Equals(_inputSource, value))
                {
                    _inputSource = value;
                    OnPropertyChanged(nameof(InputSource));
                }
            }
        }

        // =============================================================
        //  METODY
        // =============================================================
        public override Type GetOutputStatesEnumType() => typeof(PDMobjBaseClass.OutputStates);

        /// <summary>
        /// Maps the one trigger slot to InputSource; any other enum value yields null, which the
        /// serializer writes as a zero word.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            if (index is not TriggerIndex trigIndex) return null;
            return trigIndex switch
            {
                TriggerIndex.Input => InputSource,
                _ => null
            };
        }

        // =============================================================
        //  RUNTIME / Real-Time Data
        // =============================================================
        [JsonIgnore]
        public float Result => GetOutputValue((byte)OutputIndex.Result);


        /// <summary>
        /// Formats the Result link for display; IDs other than Result are handled by the base
        /// class.
        /// </summary>
        protected override string GetLinkValueAsString(OutPutLink link)
        {
            if (link == null) return "N/A";

            switch ((OutputIndex)link.OutputLinkID)
            {
                case OutputIndex.Result:
                    // Uses a 0.5 cut-off rather than an exact match, so 0.6 shows On and 0.4 shows
                    // Off.
                    return link.CurrentValue >= 0.5f ? "On" : "Off";
                default:
                    return base.GetLinkValueAsString(link);
            }
        }
        /// <summary>
        /// Writes the base record, then counts for configs, output links and triggers as single
        /// bytes, then the config floats, then one ushort per output link and one per trigger. The
        /// reader expects exactly this order.
        /// </summary>
        public override void SerializeToFirmwareBinary(System.IO.BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);

            // Only the members Capability.Supported returns for ObjectVersion are written, sorted
            // by their byte value.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            var validTrigs = GetSupportedTriggerIndices();

            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTrigs.Count);

            SerializeConfigValues(writer, validCfgs);

            // Link Indices (16-bit packed)
            foreach (var link in OutputLinks)
                writer.Write(
                    (ushort)LinkidToFW(ObjectID, link.OutputLinkID));
            // A word is written for each supported trigger index even when its source is null, so
            // the trigger count byte matches the number of words.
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
        /// Writes only the config count byte and the config floats, in the order
        /// Capability.Supported returns them.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(System.IO.BinaryWriter writer)
        {
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        private void SerializeConfigValues(System.IO.BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfgIndex in validCfgs)
            {
                switch (cfgIndex)
                {
                    case ConfigIndex.Mode:
                        // The enum goes to byte and then to float, so GreaterOrEqual (3) is
                        // written as 3.0f.
                        writer.Write((float)(byte)Mode);
                        break;
                    case ConfigIndex.Threshold:
                        writer.Write(Threshold);
                        break;
                }

            }
        }

        /// <summary>
        /// Reads a record written by SerializeToFirmwareBinary and applies the values through the
        /// property setters, which raise change notifications.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(System.IO.BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var expectedCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            byte cfgCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte trigCount = reader.ReadByte();

            // A count that differs from the supported config count for ObjectVersion throws before
            // any value is read or assigned.
            if (cfgCount != expectedCfgs.Count)
                throw new InvalidOperationException($"Mismatch in number of configs: expected {expectedCfgs.Count}, got {cfgCount}");

            Dictionary<ConfigIndex, float> configIndices = new();

            // The i-th float belongs to the i-th entry of expectedCfgs; values are matched by
            // position, not by a stored index.
            for (int i = 0; i < cfgCount; i++)
            {
                float cfgVal = reader.ReadSingle();
                if (i < expectedCfgs.Count)
                {
                    var cfgIndex = expectedCfgs[i];
                    configIndices[cfgIndex] = cfgVal;
                }
            }

            if (configIndices.TryGetValue(ConfigIndex.Mode, out var mode))
                Mode = (ComparisonMode)(byte)mode;
            if (configIndices.TryGetValue(ConfigIndex.Threshold, out var thr))
                Threshold = thr;

            // Link and trigger words follow the config floats, so they are read only after every
            // config value has been consumed.
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);
        }
    };
}
