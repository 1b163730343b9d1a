/*
 * Describes a three-input multiplexer object (a choice input and two source inputs, each a
 * TriggerSource bound through the property editor) with one real-time output, and converts it to
 * and from the firmware binary format. SerializeToFirmwareBinary writes the base data, then three
 * count bytes, then config values, then output link IDs, then one trigger link ID per supported
 * trigger index. DeserializeFromFirmwareBinary reads the same layout in the same order, so the two
 * methods must change together. The config enum has no members, so nothing is written or read in
 * the config section.
 */
using EVLAZA.CustomEditors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;
namespace EVLAZA.PDMObjects
{


    public class objMultiplexer : PDMobjBaseClass
    {
        /// <summary>
        /// Slot 0 is the only output; RT_Output reads its current value through GetOutputValue.
        /// </summary>
        public enum OutputIndex : byte
        {
            [System.ComponentModel.Description("Output Value")]
            [FirmwareRange(1)]
            Output = 0,
        }

        /// <summary>
        /// Each value is the index GetTriggerSourceByIndex maps to one of the three input
        /// properties.
        /// </summary>
        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)]
            Choice = 0,
            [FirmwareRange(1)]
            Source1 = 1,
            [FirmwareRange(1)]
            Source2 = 2
        }

        public enum ConfigIndex : byte
        {
        }

        /// <summary>
        /// Each input starts as a new TriggerSource rather than null, so the getters return an
        /// object unless a caller assigns null.
        /// </summary>
        [System.ComponentModel.Description("Selects which source to pass: 0 → Source1, 1 → Source2.")]
        private TriggerSource _choice = new TriggerSource();

        [System.ComponentModel.Description("Source value used when Choice = 0.")]
        private TriggerSource _source1 = new TriggerSource();

        [System.ComponentModel.Description("Source value used when Choice = 1.")]
        private TriggerSource _source2 = new TriggerSource();


        [JsonConstructor]
        public objMultiplexer(int ObjectVersion) : base(ObjectVersion)
        {
        }

        // === Identity / capabilities ===
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.Multiplexer;

        [JsonIgnore]
        protected override string DefaultBaseName => "Multiplexer";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        // === Public config ===

        [System.ComponentModel.Category("Inputs")]
        [System.ComponentModel.DataAnnotations.Display(Order = 1)]
        [System.ComponentModel.Editor(typeof(PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource Choice
        {
            get => _choice;
            set
            {
                // Equals skips the property-changed notification when the same value is assigned
                // again.
                if (!Equals(_choice, value))
                {
                    _choice = value;
                    OnPropertyChanged(nameof(Choice));
                }
            }
        }

        [System.ComponentModel.Category("Inputs")]
        [System.ComponentModel.DataAnnotations.Display(Order = 2)]
        [System.ComponentModel.Editor(typeof(PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource Source1
        {
            get => _source1;
            set
            {
                if (!Equals(_source1, value))
                {
                    _source1 = value;
                    OnPropertyChanged(nameof(Source1));
                }
            }
        }
        [System.ComponentModel.Category("Inputs")]
        [System.ComponentModel.DataAnnotations.Display(Order = 3)]
        [System.ComponentModel.Editor(typeof(PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource Source2
        {
            get => _source2;
            set
            {
                if (!Equals(_source2, value))
                {
                    _source2 = value;
                    OnPropertyChanged(nameof(Source2));
                }
            }
        }

        [JsonIgnore]
        [System.ComponentModel.Category("Real-Time Data")]
        public float RT_Output => GetOutputValue((byte)OutputIndex.Output);


        public override string GetObjectTypeAsString() => "Multiplexer";

        /// <summary>
        /// Link ID 0 (the Choice index) is shown as a number with two decimals, for example 1 shown
        /// as "1.00". Every other ID falls through to the base formatting.
        /// </summary>
        protected override string GetLinkValueAsString(OutPutLink link)
        {

            if (link == null) return "N/A";
            switch ((EVLAZA.PDMObjects.objMultiplexer.TriggerIndex)link.OutputLinkID)
            {
                case TriggerIndex.Choice:
                    return link.CurrentValue.ToString("F2");
                default:
                    return base.GetLinkValueAsString(link);
            }
        }
        /// <summary>
        /// An index outside the three trigger values yields null. SerializeToFirmwareBinary then
        /// writes 0 in that slot, so the slot count still matches trgCount.
        /// </summary>
        protected override TriggerSource? GetTriggerSourceByIndex(Enum index) => index switch
        {
            TriggerIndex.Choice => Choice,
            TriggerIndex.Source1 => Source1,
            TriggerIndex.Source2 => Source2,
            _ => null
        };
        /// <summary>
        /// The layout is: base data, then cfgCount, outCount and trgCount as single bytes, then a
        /// float for each config, a u16 link ID for each output and a u16 link ID for each trigger.
        /// Changing the order breaks DeserializeFromFirmwareBinary.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);

            // 1) Determine counts (valid only) and collect valid configs
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                                        .Cast<ConfigIndex>()
                                        .OrderBy(c => (byte)c)
                                        .ToList();
            var validTrgs = GetSupportedTriggerIndices();

            int cfgCount = validCfgs.Count;
            int outCount = OutputLinks?.Count ?? 0;
            int trgCount = validTrgs.Count;

            // 2) Write counts
            writer.Write((byte)cfgCount);
            // The counts are cast to byte, so each section can describe at most 255 entries.
            writer.Write((byte)outCount);
            writer.Write((byte)trgCount);

            // 3) Write config values
            SerializeConfigValues(writer, validCfgs);

            // 4) Write outputs as FW Linkids (config-gated)
            foreach (var link in OutputLinks)
            {
                // Each output is encoded as this object's ID paired with the output's link ID,
                // converted through LinkidToFW.
                writer.Write((ushort)LinkidToFW(ObjectID, link.OutputLinkID));
            }

            // 5) Write triggers as FW Linkids (config-gated)
            foreach (var idx in validTrgs)
            {
                // Trigger link IDs use the bound source's object ID, not this object's ID, so the
                // firmware reads the value from the source object's output.
                var ts = GetTriggerSourceByIndex(idx);
                if (ts is not null)
                    writer.Write((ushort)LinkidToFW(ts.SourceObjectID, ts.OutputLinkID));
                else
                    writer.Write((ushort)0);
            }
        }
        /// <summary>
        /// Writes only the config count byte followed by the config values, in the order
        /// Capability.Supported returns them.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Determine capability-gated, ordered config list for this object/version
            var wanted = Capability.Supported(typeof(ConfigIndex), ObjectVersion);

            writer.Write((byte)wanted.Count);
            SerializeConfigValues(writer, wanted.Cast<ConfigIndex>().ToList());
        }


        /// <summary>
        /// The method has nothing to write, because ConfigIndex has no members.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, System.Collections.IList validCfgs)
        {
            // This object currently has no firmware-relevant configs.
        }


        /// <summary>
        /// Reads the fields in the same order SerializeToFirmwareBinary writes them: base data,
        /// three count bytes, config floats, output links, trigger links.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            // Expected capability-gated list
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            byte cfgCount = reader.ReadByte();
            byte outCount = reader.ReadByte();
            byte trgCount = reader.ReadByte();
            // A config count that differs from the one this object version supports stops the read
            // before any further bytes are consumed.
            if (cfgCount != validCfgs.Count)
                throw new InvalidOperationException($"Mismatch in number of configs: expected {validCfgs.Count}, got {cfgCount}");
            // 1) Read config values (mirror the writer)
            var cfgs = new Dictionary<ConfigIndex, float>();
            for (int i = 0; i < cfgCount; i++)
            {
                float value = reader.ReadSingle();
                if (i >= validCfgs.Count) continue; // ignore unsupported configs

                var cfgIndex = validCfgs[i];
                cfgs[cfgIndex] = value;
            }
            // Output links and triggers are read by the base helpers, using the counts read from
            // the header.
            DeserializeOutputLinksFromFirmwareBinary(reader, outCount);
            DeserializeTriggersFromFirmwareBinary(reader, trgCount);
            return;
        }
    }
}
