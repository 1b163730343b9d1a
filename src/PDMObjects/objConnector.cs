/*
 * Models a pass-through node with one input trigger source and one output value, configured by a
 * single Mode whose only value is Passthrough. Firmware serialization writes three byte counts,
 * Mode as a float, the output link IDs, then one link ID per supported trigger, using 0 when a
 * trigger has no source. Deserialization reads that layout back and throws when the config count
 * differs from what ObjectVersion supports. GetLinkValueAsString shows the COutput link's current
 * value to two decimals and passes other links to the base class.
 */
using EVLAZA.CustomEditors;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Design;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    
    /// <summary>
    /// Connector object - acts like a wire connecting a source to destination(s)
    /// </summary>
    public class objConnector : PDMobjBaseClass
    {
        #region Properties
        public enum ConnectorMode
        {
            [Description("Passthrough")]
            Passthrough
        }
        /// <summary>
        /// Starts as Passthrough, the enum's zero value, which serializes as 0.0.
        /// </summary>
        private ConnectorMode _mode;

        /// <summary>
        /// The description stays here: on the property it would name the canvas socket.
        /// </summary>
        [Description("Input Link - The value from this source will be passed through to the connector output")]
        private TriggerSource _inputTrigger = new TriggerSource();

        /// <summary>
        /// Adds nothing to the base constructor; _inputTrigger starts as a new TriggerSource rather
        /// than null.
        /// </summary>
        [JsonConstructor]
        public objConnector(int ObjectVersion) : base(ObjectVersion) { }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.Connector;

        [JsonIgnore]
        protected override string DefaultBaseName => "Connector";

        public override bool hasVisualRepresentation => true;

        public override string GetObjectTypeAsString()
        {
            return "Connector";
        }

        public override Type GetOutputStatesEnumType() => typeof(OutputStates);

        [Category("Triggering")]
        [Display(Order = 7)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource InputTrigger
        {
            get => _inputTrigger;
            set
            {
                // object.Equals treats two nulls as equal and null versus non-null as different,
                // otherwise using TriggerSource's own Equals. Only a change raises
                // OnPropertyChanged.
                if (!Equals(_inputTrigger, value))
                {
                    _inputTrigger = value;
                    OnPropertyChanged(nameof(InputTrigger));
                }
            }
        }

        [Category("Connector Settings")]
        [Display(Order = 1)]
        [Description("The operating mode of the connector")]
        public ConnectorMode Mode
        {
            get => _mode;
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    OnPropertyChanged(nameof(Mode));
                }
            }
        }

        #region Trigger sources
        /// <summary>
        /// The single trigger slot, which GetTriggerSourceByIndex maps to InputTrigger.
        /// </summary>
        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)]
            InputTrigger = 0
        }

        public enum OutputIndex : byte
        {
            [Description("Output Value")]
            [FirmwareRange(1)]
            COutput = 0
        }

        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)]
            Mode = 0
        }

        /// <summary>
        /// Any enum that isn't a TriggerIndex, and any unlisted TriggerIndex value, yields null,
        /// which serialization writes as link ID 0.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index) => index is TriggerIndex tIndex ? tIndex switch
        {
            TriggerIndex.InputTrigger=>InputTrigger,
            _ => null
        } : null;
        #endregion

        /// <summary>
        /// Custom link display:
        /// - Output value: show current numeric value
        /// </summary>
        protected override string GetLinkValueAsString(OutPutLink link)
        {
            // A null link shows as N/A instead of throwing.
            if (link == null)
                return "N/A";

            // The check compares bytes, so any link whose output index is 0 counts as COutput. F2
            // rounds to two places in the current culture, e.g. 3.14159 becomes 3.14, or 3,14
            // where a comma is the decimal separator.
            if ((byte)link.OutputLinkID == (byte)OutputIndex.COutput)
                return link.CurrentValue.ToString("F2");

            return base.GetLinkValueAsString(link);
        }
        #endregion
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Serialize base properties
            base.SerializeToFirmwareBinary(writer);

            // OrderBy on the enum sorts by its underlying value, the order deserialization
            // assumes.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                            .Cast<ConfigIndex>()
                            .OrderBy(c => c)
                            .ToList();

            var validTriggers = GetSupportedTriggerIndices();

            writer.Write((byte)validCfgs.Count); // config count
            writer.Write((byte)(OutputLinks?.Count ?? 0)); // link count
            writer.Write((byte)(validTriggers.Count)); // output count

            SerializeConfigValues(writer, validCfgs);

            // Write c link IDs
            foreach (var link in OutputLinks)
                writer.Write((ushort)PDMobjBaseClass.LinkidToFW(this.ObjectID, link.OutputLinkID));

            // Serialize triggers - iterate through supported triggers and serialize their sources as Link IDs
            foreach (var index in validTriggers)
            {
                var source = GetTriggerSourceByIndex(index);
                if (source != null)
                {
                    // LinkidToFW packs the source object's ID and its output index into one
                    // ushort.
                    writer.Write((ushort)PDMobjBaseClass.LinkidToFW(source.SourceObjectID, source.OutputLinkID));
                }
                else
                {
                    writer.Write((ushort)0); // Write Link ID 0
                }
            }
        }

        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Unlike SerializeToFirmwareBinary, this doesn't sort, but with Mode as the only
            // config the order can't differ.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);

            writer.Write((byte)validCfgs.Count); // config count

            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.Mode:
                        // Converting the enum to float writes 0.0 for Passthrough.
                        writer.Write((float)Mode);
                        break;
                }
            }
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            // Value i read below goes to supportedConfigs[i], matching the serializer's ascending
            // order.
            var supportedConfigs = Capability.Supported<ConfigIndex>(ObjectVersion);

            #region PeekLists
            // Read counts for configs, links (except triggers)  and outputs
            byte configCount = reader.ReadByte();
            byte linkCount = reader.ReadByte(); // Read the link count
            byte outputCount = reader.ReadByte(); // Read the output count

            // Check if the config count matches the number of supported configurations
            if (configCount != supportedConfigs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {configCount}.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {configCount}.");
            }
            #endregion

            #region Config Deserialization

            // Read config value
            var deserializedConfigs = new Dictionary<ConfigIndex, float>();

            // Iterate over configCount instead of supportedConfigs.Count
            for (int i = 0; i < configCount; i++)
            {
                float value = reader.ReadSingle();

                // If there are extra values, ignore them
                if (i < supportedConfigs.Count)
                {
                    var cfg = supportedConfigs[i];
                    deserializedConfigs[cfg] = value;
                }
            }


            // Handle missing configs (for backward compatibility)
            if (deserializedConfigs.TryGetValue(ConfigIndex.Mode, out float value1))
            {
                // The cast truncates the float, so both 0.0 and 0.7 yield Passthrough.
                Mode = (ConnectorMode)value1;
            }
            #endregion

            // Read link IDs
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);;

            // 2. Handling of output
            // Read output value
            DeserializeTriggersFromFirmwareBinary(reader, outputCount);
        }

        #region Output states
        /// <summary>
        /// GetOutputStatesEnumType reports this enum, not OutputIndex, as the object's output
        /// states.
        /// </summary>
        public enum OutputStates
        {
            [Description("Disconnected")]
            Disconnected = 0,
            [Description("Connected")]
            Connected = 1
        }
        #endregion
    }
}
