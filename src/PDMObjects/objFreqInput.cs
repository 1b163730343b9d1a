/*
 * A frequency-input PDM object: it adds an edge choice, a clamped trigger voltage and a clamped
 * filter level to the wired-input settings, formats its frequency and pulse-time outputs for
 * display, and converts its settings to and from a firmware byte stream. Serializing writes the
 * base header, then counts for configs, links and trigger slots, then one float per supported
 * config, one UInt16 per output link and a zero per trigger slot. Deserializing reads that same
 * layout back, and both directions take the list of supported configs from Capability for the same
 * ObjectVersion.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    public class objFreqInput : objWiredInput
    {
        /// <summary>Rising or Falling edge</summary>
        public enum EdgeMode : byte
        {
            [Description("Rising")] Rising = 0,
            [Description("Falling")]Falling = 1
        }

        /// <summary>
        /// Sent to firmware as its byte value, so Rising is 0 and Falling is 1.
        /// </summary>
        private EdgeMode _triggerEdge = EdgeMode.Rising;

        private float _triggerLevelVoltage = 2.5f;

        [JsonConstructor]
        public objFreqInput(int ObjectVersion) : base(ObjectVersion) { }

        [JsonIgnore] public override PDMObjectType ObjectType => PDMObjectType.FreqInput;
        [JsonIgnore] protected override string DefaultBaseName => "Frequency Input";
        [JsonIgnore] public override bool hasVisualRepresentation => true;

        public override string GetObjectTypeAsString() => "FreqInput";

        // ── Properties ──
        [Category("Signal")]
        [Display(Order = 0)]
        [Description("Which edge to detect for pulses.")]
        public EdgeMode TriggerEdge
        {
            get => _triggerEdge;
            set { if (!Equals(_triggerEdge, value)) { _triggerEdge = value; OnPropertyChanged(nameof(TriggerEdge)); } }
        }

        [Category("Signal")]
        [Display(Order = 1)]
        [Description("Trigger threshold voltage (0.0–5.0 V).")]
        [Range(0.0, 5.0)]
        public float TriggerLevelVoltage
        {
            get => _triggerLevelVoltage;
            set
            {
                // The value is clamped before the comparison, so 7.2 stores 5.0 and -1 stores 0.0,
                // and the change event fires only when the stored value really changes.
                var clamped = (float)Math.Max(0.0, Math.Min(5.0, value));
                if (!Equals(_triggerLevelVoltage, clamped)) { _triggerLevelVoltage = clamped; OnPropertyChanged(nameof(TriggerLevelVoltage)); }
            }
        }

        /// <summary>
        /// This property hides the base FilterLevel rather than overriding it, so an assignment
        /// through a base-typed reference reaches the base setter without this clamp.
        /// </summary>
        [Category("Filtering")]
        [Display(Order = 2)]
        [Description("Input filtering / debouncing level (0–100, higher = more filtering).")]
        [Range(0, 100)]
        public new float FilterLevel
        {
            get => base.FilterLevel;
            set
            {
                // For example, 150 stores 100 and -5 stores 0.
                var clamped = (float)Math.Max(0, Math.Min(100, value));
                if (!Equals(base.FilterLevel, clamped)) { base.FilterLevel = clamped; OnPropertyChanged(nameof(FilterLevel)); }
            }
        }
        /// <summary>
        /// Both values are read from the output buffer at the offsets that OutputIndex defines.
        /// </summary>
        [JsonIgnore] public float CurrentFreq => GetOutputValue((int)OutputIndex.CurrentFreq);
        [JsonIgnore] public float TimeSinceLastPulse => GetOutputValue((int)OutputIndex.TimeSinceLastPulse);

        // ── Output links metadata ──
        public override Type GetOutputStatesEnumType() => typeof(OutputStates);

        protected override string GetLinkValueAsString(OutPutLink link)
        {
            // A CurrentFreq value of 12.34567 shows as "12.346 Hz" and 3 shows as "3 Hz". Any ID
            // other than 0 or 1 falls through to the base formatting.
            if (link == null) return "N/A";
            switch ((OutputIndex)(byte)link.OutputLinkID)
            {
                case OutputIndex.CurrentFreq:
                    return $"{link.CurrentValue:0.###} Hz";
                case OutputIndex.TimeSinceLastPulse:
                    return $"{link.CurrentValue:0.###} ms";
                default:
                    return base.GetLinkValueAsString(link);
            }
        }

        // No dedicated triggers
        protected override TriggerSource GetTriggerSourceByIndex(Enum index) => null;

        // ---------- common side ----------
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // The base header has to come first, because the count bytes and the config values
            // follow directly after it.
            base.SerializeToFirmwareBinary(writer);

            // Sorting by byte value sends the configs in ascending ConfigIndex order, which is the
            // order the reader maps them back by.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                                      .Cast<ConfigIndex>()
                                      .OrderBy(c => (byte)c)
                                      .ToList();
            var supportedTrigs = GetSupportedTriggerIndices();

            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)supportedTrigs.Count);

            // The stream order is config floats, then link IDs, then trigger slots, matching the
            // three counts just written.
            SerializeConfigValues(writer, validCfgs);
            foreach (var link in OutputLinks)
                writer.Write((UInt16)LinkidToFW(ObjectID, link.OutputLinkID));
            // Each trigger slot is written as zero, because GetTriggerSourceByIndex never returns
            // a source for this object.
            foreach (var _ in supportedTrigs)
                writer.Write((UInt16)0);
        }

        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Only the count byte and the config floats are written here, with no links or
            // triggers.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        private void SerializeConfigValues(BinaryWriter writer, System.Collections.Generic.List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    // Each value goes out as a float, and TriggerEdge is cast through byte to get
                    // its 0 or 1.
                    case ConfigIndex.SourcePin:          writer.Write((float)GetIntSourcePin()); break;
                    case ConfigIndex.TriggerEdge:        writer.Write((float)(byte)TriggerEdge); break;
                    case ConfigIndex.TriggerLevelVoltage:writer.Write(TriggerLevelVoltage);      break;
                    case ConfigIndex.FilterLevel:        writer.Write(FilterLevel);              break;
                }
            }
        }

        // object side
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var validCfgs  = Capability.Supported<ConfigIndex>(ObjectVersion);
            byte cfgCount  = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte trigCount = reader.ReadByte();

            // A stream whose config count differs from what this ObjectVersion supports fails
            // here, before any config float is read.
            if (cfgCount != validCfgs.Count)
                throw new InvalidOperationException($"Mismatch in number of configs: expected {validCfgs.Count}, got {cfgCount}");

            for (int i = 0; i < cfgCount; i++)
            {
                float val = reader.ReadSingle();
                // Once the count check has passed, this skip never triggers, but it keeps
                // validCfgs[i] inside its range.
                if (i >= validCfgs.Count) continue;

                // Each float is mapped by its position to the config at the same index in
                // validCfgs.
                switch (validCfgs[i])
                {
                    case ConfigIndex.SourcePin:
                        SetIntSourcePin((int)val);
                        break;
                    case ConfigIndex.TriggerEdge:
                        // The value is truncated and then clamped to 0–1, so 1.7 becomes Falling,
                        // 3 becomes Falling and -2 becomes Rising.
                        TriggerEdge = (EdgeMode)(byte)Math.Max(0, Math.Min(1, (int)val));
                        break;
                    case ConfigIndex.TriggerLevelVoltage:
                        // The assignment goes through the clamping setter, so firmware values
                        // outside 0–5 V are pulled back into range.
                        TriggerLevelVoltage = val;
                        break;
                    case ConfigIndex.FilterLevel:
                        FilterLevel = val;
                        break;
                }
            }

            // The link and trigger counts come from the header bytes that were read before the
            // configs.
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);
        }

        /// <summary>
        /// Explicit firmware cfg indices (order MUST match firmware).
        /// </summary>
        public enum ConfigIndex : byte
        {
            /// <summary>
            /// Each byte value gives the sort position used when the configs are serialized.
            /// </summary>
            [FirmwareRange(1)] SourcePin           = 0,
            [FirmwareRange(1)] TriggerEdge         = 1,
            [FirmwareRange(1)] TriggerLevelVoltage = 2,
            [FirmwareRange(1)] FilterLevel         = 3
        }

        /// <summary>
        /// Explicit firmware output indices.
        /// </summary>
        public enum OutputIndex : byte
        {
            /// <summary>
            /// The byte values are the output buffer offsets that CurrentFreq and
            /// TimeSinceLastPulse read.
            /// </summary>
            [FirmwareRange(1)][Description("Current Frequency (Hz)")] CurrentFreq = 0,
            [FirmwareRange(1)][Description("Time Since Last Pulse (ms)")] TimeSinceLastPulse = 1
        }
    }
}
