/*
 * Defines a node with one trigger input and one output that holds a 1D transfer function table,
 * and moves its setup to and from the firmware binary format. SerializeToFirmwareBinary writes the
 * base block, then three count bytes (config, outputs, triggers), then the config floats, one
 * UInt16 per output link, one UInt16 per trigger source, and finally the transfer function's own
 * block. DeserializeFromFirmwareBinary reads the same parts in the same order, so any change to
 * one side must be mirrored in the other. OutputValue is a runtime value only: it is never
 * serialized and is what ToString shows.
 */
using EVLAZA.CustomEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    public partial class objTransferFunction1D : PDMobjBaseClass
    {
        public enum OutputIndex : byte
        {
            [Description("Output")]
            [FirmwareRange(1)]  // this is not configurable and is the same for all object versions
            Output = 0,
        }

        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)]  // this is not configurable and is the same for all object versions
            Input = 0,
        }

        public enum ConfigIndex : byte
        {
        }

        /// <summary>
        /// The final computed value of this transfer function.
        /// </summary>

        [Category("Real-Time Data")]
        [Display(Order = 1)]
        [Description("The final computed value of this transfer function.")]
        [ReadOnly(true)]
        [JsonIgnore]
        public float OutputValue;

        /// <summary>
        /// Input 1 
        /// </summary>

        [Description("The input source (the X Axis) for the transfer function.")]
        private TriggerSource _Input = new TriggerSource();

        /// <summary>
        /// Each new object starts with a 16-entry table using these unit strings; firmware
        /// deserialization replaces it with a new instance.
        /// </summary>
        private TransferFunction _transferFunction = new TransferFunction(16, "V Volts", "V (Volts)");


        [JsonConstructor]
        public objTransferFunction1D(int ObjectVersion) : base(ObjectVersion)
        {
        }

        // --- base class abstract members ---
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.TransferFunction1D;

        [JsonIgnore]
        protected override string DefaultBaseName => "Tfr1D";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        // Input property with change notification
        [Category("Data Source")]
        [Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource Input
        {
            get => _Input;
            set
            {
                // TriggerSource does not override Equals, so this compares references. Assigning
                // the same instance raises no notification, but a new instance with identical IDs
                // does.
                if (!Equals(_Input, value))
                {
                    _Input = value;
                    OnPropertyChanged("Input");
                }
            }
        }

        [DisplayName("Transfer Function")]
        [Category("Data Translation")]
        [Display(Order = 1)]
        [Description("This represents how voltages in (0-5v) are translated to your chosen unit type and value.")]
        [Editor(typeof(TransferFunctionEditor), typeof(UITypeEditor))]
        public TransferFunction TransferFunction
        {
            get => _transferFunction;
        
            // Unlike Input, this setter raises PropertyChanged on every assignment, even when the
            // same table is assigned again.
            set
            {
                _transferFunction = value;
                OnPropertyChanged("TransferFunction");
            }
        }

        public override string GetObjectTypeAsString()
        {
            return "1D Transfer Function";
        }

        public override string ToString()
        {
            return OutputValue.ToString();
        }

        protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
        {
            // An index from another object's TriggerIndex enum, or any other enum type, yields
            // null rather than throwing.
            if (index is not TriggerIndex i) return null;
            return i switch
            {
                TriggerIndex.Input => Input,
                _ => null
            };
        }

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // calling the base class's VALUES (not serialization) serialization first used for PropertyAccess
            base.SerializeToFirmwareBinary(writer);

            // Use the object’s OBJECT version for capability lookups
            var configIndexes = Capability.Supported(typeof(ConfigIndex), this.ObjectVersion)
                                          .Cast<ConfigIndex>()
                                          .OrderBy(c => (byte)c)
                                          .ToList();

            // The number of entries here sets both the trigger count byte and the number of UInt16
            // values in the trigger block below.
            var triggerIndexes = this.GetSupportedTriggerIndices();

            // Counts modeled on objVariable
            writer.Write((byte)configIndexes.Count);
            // The reader takes this byte as the number of output link IDs that follow, so it must
            // match the number of entries the loop below writes.
            writer.Write((byte)(this.OutputLinks?.Count ?? 0));
            writer.Write((byte)triggerIndexes.Count);            // TRG_count (0 or 1)

            // CFG block
            SerializeConfigValues(writer, configIndexes);

            // OUT block
            foreach (var outputLink in this.OutputLinks!)
                writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(this.ObjectID, outputLink.OutputLinkID));

            // TRG block (ONE entry depending on the object version)
            foreach (Enum idx in triggerIndexes)
            {
                // With TriggerIndex.Input this is the Input property. For example, a source with
                // object ID 5 and link 0 is written as LinkidToFW(5, 0).
                var src = GetTriggerSourceByIndex(idx);   // returns the Input TriggerSource
                // A null source is written as 0, which keeps the trigger block at one UInt16 per
                // counted trigger.
                if (src != null)
                    writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(src.SourceObjectID, src.OutputLinkID));
                else
                    writer.Write((UInt16)0); // not connected (firmware will treat as 0)
            }

            // TransferFunction
            TransferFunction.Serialize(writer);
        }

        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Writes only the config section (a count byte, then the values), without the base
            // block, links or table.
            var configIndices = Capability.Supported(typeof(ConfigIndex), this.ObjectVersion);
            writer.Write((byte)configIndices.Count);
            SerializeConfigValues(writer, configIndices.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// ConfigIndex declares no members, and this method writes nothing for any index it is
        /// given.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            // This object has no configuration values to write at present.
            foreach (var cfgIndex in validCfgs)
            {
            }
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // The base block comes first in the stream, so it has to be read before the three
            // count bytes.
            base.DeserializeFromFirmwareBinary(reader);

            var configIndices = Capability.Supported<ConfigIndex>(this.ObjectVersion);
            byte count = reader.ReadByte();
            byte expectedOutputs = reader.ReadByte();
            byte expectedTriggers = reader.ReadByte(); // just for validation (0 or 1)

            // A mismatch is logged and then thrown, so nothing after the three count bytes is
            // read.
            if (count != configIndices.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {configIndices.Count}, but got {count}. Extra values will be ignored.", nameof(DeserializeFromFirmwareBinary));
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {configIndices.Count}, but got {count}. Extra values will be ignored.");
            }

            // This object has no valuetype configurations at present; the values are read to consume the bytes.

            Dictionary<ConfigIndex, float> values = new();
         
            for (int i = 0; i < count; i++)
            {
                // Each config value is a 4-byte float and is matched to an index by its position.
                float value = reader.ReadSingle();

                if (i < configIndices.Count)
                {
                    ConfigIndex cfg = configIndices[i];
                    values[cfg] = value;
                }
            }

            // Consumes exactly expectedOutputs link IDs, so the trigger block that follows starts
            // at the right byte.
            DeserializeOutputLinksFromFirmwareBinary(reader, expectedOutputs);

            DeserializeTriggersFromFirmwareBinary(reader, expectedTriggers);

            // Reads the table last, as the writer wrote it. Assigning it through the setter raises
            // PropertyChanged.
            this.TransferFunction = EVLAZA.PDMObjects.TransferFunction.Deserialize(reader);
        }

    }
}
