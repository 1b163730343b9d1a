/*
 * Describes a toggle latch object with one output, Q, three trigger sources named Pulse, Reset and
 * Set, and no configurable settings. The trigger sources are edited in the property grid, and
 * GetTriggerSourceByIndex resolves them by index when writing to firmware. The firmware layout is:
 * base data, three count bytes for configs, output links and triggers, then config floats, then
 * one ushort per output link and one per supported trigger. ConfigIndex is empty, so the config
 * section carries no values. Even so, the header still holds a config count and the reader still
 * checks it against the expected list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DataAnnotations = System.ComponentModel.DataAnnotations;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;

namespace EVLAZA.PDMObjects
{
    public partial class objToggleLatch : PDMobjBaseClass
    {
        // ============================================================
        // ENUMS & FIRMWARE MAPPING
        // ============================================================

        public enum TriggerIndex : byte { [FirmwareRange(1)] Pulse = 0, [FirmwareRange(1)] Reset, [FirmwareRange(1)] Set }
        /// <summary>
        /// ConfigIndex declares no members, so SerializeConfigValues has no case to write and emits
        /// no config bytes.
        /// </summary>
        public enum ConfigIndex : byte { }
        /// <summary>
        /// Q's byte value 0 is the output link ID that GetLinkValueAsString matches against.
        /// </summary>
        public enum OutputIndex : byte { [Description("Out")] [FirmwareRange(1)] Q = 0 }

        public enum OutputStates
        {
            /// <summary>
            /// OutputStates defines only OK, so GetOutputStatesEnumType reports a single state.
            /// </summary>
            [Description("OK")] OK = 0
        }

        // ============================================================
        // PROPERTIES
        // ============================================================

        [Description("Momentary pulse input. Rising edge toggles Q.")]
        private TriggerSource _pulse = new TriggerSource();

        [Description("Optional: Force output OFF when active.")]
        private TriggerSource _reset = new TriggerSource();

        [Description("Optional: Force output ON when active.")]
        private TriggerSource _set = new TriggerSource();

        // ============================================================
        // CONSTRUCTORS & REQUIRED OVERRIDES
        // ============================================================
        [JsonIgnore] public override PDMObjectType ObjectType => PDMObjectType.ToggleLatch;
        [JsonIgnore] protected override string DefaultBaseName => "ToggleLatch";
        public override bool hasVisualRepresentation => true;

        [JsonConstructor]
        public objToggleLatch(int ObjectVersion) : base(ObjectVersion)
        {
        }

        /// <summary>
        /// Display orders 7, 8 and 9 place Pulse, Reset and Set in that order within the Triggering
        /// category. Each setter raises OnPropertyChanged only when the value actually changes.
        /// </summary>
        [Category("Triggering")]
        [DataAnnotations.Display(Order = 7)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource Pulse { get => _pulse; set { if (!Equals(_pulse, value)) { _pulse = value; OnPropertyChanged(nameof(Pulse)); } } }
        [Category("Triggering")]
        [DataAnnotations.Display(Order = 8)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource Reset { get => _reset; set { if (!Equals(_reset, value)) { _reset = value; OnPropertyChanged(nameof(Reset)); } } }
        [Category("Triggering")]
        [DataAnnotations.Display(Order = 9)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource Set { get => _set; set { if (!Equals(_set, value)) { _set = value; OnPropertyChanged(nameof(Set)); } } }

        // ============================================================
        // GRID VIEWER & UI IMPLEMENTATIONS
        // ============================================================
        public override string GetObjectTypeAsString() { return "Toggle Latch"; }

        public override Type? GetOutputStatesEnumType() { return typeof(OutputStates); }

        protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
        {
            // Maps each TriggerIndex to its property. Enums of other types and undefined values
            // return null, which the serializer writes as a zero placeholder.
            if (index is not TriggerIndex trgIndex) return null;
            return trgIndex switch
            {
                TriggerIndex.Pulse => Pulse,
                TriggerIndex.Reset => Reset,
                TriggerIndex.Set => Set,
                _ => null
            };
        }

        protected override string GetLinkValueAsString(OutPutLink? link)
        {
            // A null link gives "N/A". Q prints as a whole number, so 1.0 shows as "1", and any
            // other link ID is passed to the base formatting.
            return link == null ? "N/A" : ((OutputIndex)link.OutputLinkID switch
            {
                OutputIndex.Q => $"{link.CurrentValue:F0}",
                _ => base.GetLinkValueAsString(link)
            });
        }

        // ============================================================
        // BINARY SERIALIZATION
        // ============================================================

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Base data goes first, matching the base read at the start of
            // DeserializeFromFirmwareBinary.
            base.SerializeToFirmwareBinary(writer);

            // --- 1. Get Sorted Lists ---
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                .Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            var validTrgs = GetSupportedTriggerIndices();

            // --- 2. Write Counts ---
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTrgs.Count);

            // --- 3. Write Config Values ---
            SerializeConfigValues(writer, validCfgs);

            // --- 4. Write Output Links ---
            foreach (OutPutLink o in OutputLinks!)
                writer.Write((ushort)LinkidToFW(ObjectID, o.OutputLinkID));

            // --- 5. Write Triggers ---
            foreach (var triggerIdx in validTrgs)
            {
                var src = GetTriggerSourceByIndex(triggerIdx);
                // A missing source still writes a zero ushort, so the trigger section holds
                // exactly as many entries as the header count states.
                if (src != null)
                    writer.Write((ushort)LinkidToFW(src.SourceObjectID, src.OutputLinkID));
                else
                    writer.Write((ushort)0);
            }
        }

        /// <summary>
        /// Writes a config-only payload: a count byte followed by the config values, of which this
        /// object has none.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// A new ConfigIndex member needs a case here, because a config with no matching case
        /// writes nothing.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    // No configs
                }
            }
        }
        
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            // --- 1. Determine what we expect ---
            var expectedCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            // --- 2. Read Header ---
            byte count = reader.ReadByte();    // What the FIRMWARE sent
            byte linkCount = reader.ReadByte();
            byte trgCount = reader.ReadByte();

            // --- 3. Validation ---
            if (count != expectedCfgs.Count)
            {
                // A config count other than the expected one is logged and then aborts the read
                // with InvalidOperationException, before any links or triggers are read.
                AppLogger.LogError($"Mismatch in number of configs: Expected {expectedCfgs.Count}, but got {count}. Extra values will be ignored.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {expectedCfgs.Count}, but got {count}. Extra values will be ignored.");
            }

            // --- 3.1 Read everything into a Dictionary first ---
            // We do NOT try to apply it immediately because we need to map the Firmware Order -> Property
            var readValues = new Dictionary<ConfigIndex, float>();

            for (int i = 0; i < count; i++)
            {
                float fwValue = reader.ReadSingle();

                // We assume the Firmware sent data in the same order as 'expectedCfgs'
                if (i < expectedCfgs.Count)
                {
                    var enumKey = expectedCfgs[i];
                    readValues[enumKey] = fwValue;
                }
            }

            // --- 4. Read Links & Triggers (Standard) ---
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            // Triggers follow links, in the same order the writer uses, and both counts come from
            // the header bytes read above.
            DeserializeTriggersFromFirmwareBinary(reader, trgCount);
        }
    }
}
