using System.Text.Json.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace EVLAZA.PDMObjects
{
    
    /// <summary>
    /// Constant object - outputs a fixed configured value
    /// </summary>
    public class objConstant : PDMobjBaseClass
    {
        #region Properties
        private float _constantValue;

        [JsonConstructor]
        public objConstant(int ObjectVersion) : base(ObjectVersion) { }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.Constant;

        [JsonIgnore]
        protected override string DefaultBaseName => "Con";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        [Category("Value")]
        [Display(Order = 1)]
        [Description("The value ofthis constant. 1=TRUE, 0=FALSE but can be a float i.e. 3.78")]
        public float ConstantValue
        {
            get => _constantValue;
            set
            {
                // Equals on floats treats NaN as equal to NaN, so setting NaN twice raises only
                // one change notification.
                if (!Equals(_constantValue, value))
                {
                    _constantValue = value;
                    OnPropertyChanged(nameof(ConstantValue));
                }
            }
        }

        public override Type GetOutputStatesEnumType() => typeof(PDMobjBaseClass.OutputStates);

        public override string GetObjectTypeAsString()
        {
            return "Constant";
        }

        /// <summary>
        /// No one is allow to trigger this object
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index) => null;

        #region Real-Time Data
        public override void UpdateRealTimeData(byte[] data)
        {
            // No real time data for this object
        }

        /// <summary>
        /// The value of the constant is not real time data, but we can treat it as an output since this is usually from a datastream/request
        /// </summary>
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float Value => GetOutputValue((byte)OutputIndex.Value);
        #endregion
        #endregion

        #region Serialization / Deserialization
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)]
            ConstantValue = 0
        }

        public enum OutputIndex : byte
        {
            [Description("Value")]
            [FirmwareRange(1)]
            Value = 0
        }
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Serialize base properties
            base.SerializeToFirmwareBinary(writer);

            // Get all config values
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                              .Cast<ConfigIndex>()
                              .OrderBy(c => (byte)c)
                              .ToList();

            var validTriggers = GetSupportedTriggerIndices();

            writer.Write((byte)validCfgs.Count); // config count
            writer.Write((byte)(OutputLinks?.Count ?? 0)); // link count
            // No trigger is ever resolved for this object, so each supported trigger index is
            // written as link ID 0.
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
            // Get all config values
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
                    case ConfigIndex.ConstantValue:
                        // The value is written as a float without conversion, so fractional values
                        // like 3.78 are kept exactly.
                        writer.Write(ConstantValue);
                        break;
                }
            }
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var supportedConfigs = Capability.Supported<ConfigIndex>(ObjectVersion);

            #region PeekLists
            // Read counts for configs, links (except triggers)  and outputs
            byte configCount = reader.ReadByte();
            byte linkCount = reader.ReadByte(); // Read the link count
            byte outputCount = reader.ReadByte(); // Read the output count

            // Check if the config count matches the number of supported configurations
            if (configCount != supportedConfigs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {configCount}. Extra values will be ignored.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {configCount}. Extra values will be ignored.");
            }
            #endregion

            #region Config Deserialization

            // Read config value
            var deserializedConfigs = new Dictionary<ConfigIndex, float>();

            // Iterate over configCount instead of supportedConfigs.Count
            for (int i = 0; i < configCount; i++)
            {
                var value = reader.ReadSingle();

                // If there are extra values, ignore them
                if (i < supportedConfigs.Count)
                {
                    var cfg = supportedConfigs[i];
                    deserializedConfigs[cfg] = value;
                }
            }


            // Handle missing configs (for backward compatibility)
            if (deserializedConfigs.TryGetValue(ConfigIndex.ConstantValue, out float value1))
            {
                ConstantValue = value1;
            }
            #endregion

            // Read link IDs
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);;

            // 2. Handling of output
            // Read output value
            DeserializeTriggersFromFirmwareBinary(reader, outputCount);

        }
        #endregion
    }
}
