using EVLAZA.CustomEditors;
using EVLAZA.Core;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Collections.Generic;

namespace EVLAZA.PDMObjects
{
    public class objDenumerator : PDMobjBaseClass
    {
        private TriggerSource _stateInput = new TriggerSource();

        [JsonConstructor]
        public objDenumerator(int ObjectVersion) : base(ObjectVersion)
        {
            // Establish a default name so the sidebar tooltip shows something meaningful
            this.Name = "SD_NOSOURCE";
        }



        // ───────────────────────────────────────────────
        // Meta / Overrides
        // ───────────────────────────────────────────────

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.Denumerator;

        [JsonIgnore]
        protected override string DefaultBaseName => "StateDecoder";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;



        // ───────────────────────────────────────────────
        // User-Facing Properties
        // ───────────────────────────────────────────────

        [Category("Data Source")]
        [System.ComponentModel.DataAnnotations.Display(Order = 1)]
        [Description("Connect this to the state output of your chosen object. If it is simply a number input, the object will 'on' the relevant output ID.")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]

        public TriggerSource StateInput
        {
            get => _stateInput;
            set
            {
                // Equality is by reference here, so assigning a new TriggerSource with the same
                // ids still rebuilds the outputs and raises the change.
                if (!ReferenceEquals(_stateInput, value))
                {
                    _stateInput = value;
                    // Rebuild output links so they show the correct states/values for the newly selected source
                    BuildOutputLinks();
                    OnPropertyChanged(nameof(StateInput));
                }
            }
        }



        // ───────────────────────────────────────────────
        // Runtime Display Values
        // ───────────────────────────────────────────────

        [Category("Real-Time Data")]
        [JsonIgnore]
        [System.ComponentModel.DataAnnotations.Display(Order = 1)]
        [ReadOnly(true)]
        [Description("The output choice of this denumerator.")]
        public float OutputValue { get; set; }

        [Category("Real-Time Data")]
        [JsonIgnore]
        [System.ComponentModel.DataAnnotations.Display(Order = 1)]
        [ReadOnly(true)]
        [Description("The input (from chosen source or just a number) value.")]
        public float InputValue { get; set; }

        // ───────────────────────────────────────────────
        // Label / Display Helpers
        // ───────────────────────────────────────────────



        public override string GetObjectTypeAsString()
            => "State Decoder";

        public override string ToString() => OutputValue.ToString();


        /// <summary>
        /// Builds state outputs (or single output for numbers).
        /// </summary>
        public override List<OutPutLink> BuildRawOutputLinks()
        {
            List<OutPutLink> outputLinks = new();

            // Handle a no-connection state - user just entered a number or it's not connected...
            // Literally just gives us a tooltip with a generic output 0 name, no colour change
            if (StateInput == null || StateInput.SourceObjectID == 0)
            {
                outputLinks.Add(new OutPutLink
                {
                    OutputLinkID = 0,
                    OutputLinkName = "Value"
                });
                return outputLinks;
            }

            // Otherwise we need them.
            PDMobjBaseClass? source = (EVLAZA.Core.PDMApplicationCoordinator.Instance.Repository.GetById(StateInput.SourceObjectID));

            // A source id that the repository no longer holds gets the same single output as no
            // connection.
            if (source == null)
            {
                outputLinks.Add(new OutPutLink
                {
                    OutputLinkID = 0,
                    OutputLinkName = "Value"
                });
                return outputLinks;
            }

            Type? enumType = source.GetOutputStatesEnumType();

            if (enumType != null && enumType.IsEnum)
            {
                
                // Multiple states - add link per state
                foreach (Enum stateEnum in Enum.GetValues(enumType))
                {
                    // Each state's numeric value becomes the output id, so the ids follow the
                    // source's enum values and need not be contiguous from 0.
                    int stateId = Convert.ToInt32(stateEnum);
                    // Use the description as display text
                    string stateText = GetEnumDescription(stateEnum);
                    
                    outputLinks.Add(new OutPutLink
                    {
                        OutputLinkID = stateId,
                        OutputLinkName = stateText
                    });
                    AppLogger.LogInformation($"[Denumerator] Added OutputLinkID={stateId}, Name=\"{stateText}\"");
                }
            }
            else
            {
                // A source with no enum states gets one output id 0 for a plain number.
                outputLinks.Add(new OutPutLink
                {
                    OutputLinkID = 0,
                    OutputLinkName = "Value"
                });
            }

            return outputLinks;
        }

        /// <summary>
        /// Builds the input links/trigger sources for this object
        /// </summary>
        /// <returns>List of input links for this object</returns>
        protected override List<InputLink> BuildRawInputLinks()
        {
            // Always exactly one input; a null StateInput shows as an empty TriggerSource rather
            // than being left out.
            return new List<InputLink>
            {
                new InputLink(){ triggerSource = StateInput ?? new TriggerSource(), InputLinkName = "StateInput"}
            };
        }

       protected override TriggerSource? GetTriggerSourceByIndex(Enum index) {
			if (!(index is TriggerIndex triggerIndex))
			{
				return null;
			}

			return triggerIndex == TriggerIndex.StateInput ? StateInput : null;
		}


        // ───────────────────────────────────────────────
        // Serialization
        // ───────────────────────────────────────────────

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);

            // Config values - get valid configs for this object version
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            
            // Triggers - supported indices for this object version
            var validTriggers = GetSupportedTriggerIndices();

			//send the values...
			writer.Write((byte)validCfgs.Count);
			// The output count follows the states of the connected source, so it changes when
			// StateInput changes.
			writer.Write((byte)(OutputLinks?.Count ?? 0));
			writer.Write((byte)validTriggers.Count);
			// Now the config values.
			SerializeConfigValues(writer, validCfgs);

			// Get a list of valid outputs, serialize a U16 for each...
			foreach (var output in OutputLinks)
			{
				writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(ObjectID,output.OutputLinkID));
			}
				
			// Finally do triggers - use exact same order as getter
			foreach (var triggerIndex in validTriggers)
			{
				var triggerSource = GetTriggerSourceByIndex(triggerIndex);
				if (triggerSource != null)
				{
					writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(triggerSource.SourceObjectID,triggerSource.OutputLinkID));
				}
				else
				{
					writer.Write((UInt16)0); // No/Undefined source.
				}
				
			}
        }
        
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Get valid configs for this object version
			var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
			
			writer.Write((byte)validCfgs.Count);
			SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

		/// <summary>
		/// ConfigIndex is empty, so this writes no floats and the config count byte sent is 0.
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
            base.DeserializeFromFirmwareBinary(reader); // Call base first

            // 1. Get Supported Configs (Ordered List)
            var supportedConfigs = Capability.Supported<ConfigIndex>(ObjectVersion);

            // 2. Read Counts from Firmware
            byte fwConfigCount = reader.ReadByte();
            byte fwOutputCount = reader.ReadByte();
            byte fwTriggerCount = reader.ReadByte();

			// 3. Validate Config Count
			if (fwConfigCount != supportedConfigs.Count)
			{
				AppLogger.LogError($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {fwConfigCount}. Extra values will be ignored.", nameof(DeserializeFromFirmwareBinary));
				// Any nonzero config count from firmware throws, since this version expects none.
				throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {fwConfigCount}. Extra values will be ignored.");
			}

			// 5. Deserialize Config Values
			var rawCfgMap = new Dictionary<ConfigIndex, float>();
			for (int i = 0; i < fwConfigCount; i++) // Read firmware count
			{
				float value = reader.ReadSingle();
				if (i < supportedConfigs.Count) // Check against expected order for mapping
				{
					var cfgEnum = supportedConfigs[i]; // Get enum via index
					rawCfgMap[cfgEnum] = value;
				}
			}

			// 6. Output Links (Plain loop for U16s) - read and discarded
			for (int i = 0; i < fwOutputCount; i++)
			{
				// The firmware output ids are read only to advance the stream, because outputs
				// here are rebuilt from the connected source instead.
				reader.ReadUInt16(); // Consumed only
			}

			// 8. Triggers (count is third byte now)
			DeserializeTriggersFromFirmwareBinary(reader, fwTriggerCount);
        }
        
		/// <summary>
		/// Empty on purpose to match the firmware layout, which has no config values for this
		/// object.
		/// </summary>
		public enum ConfigIndex: byte
		{
		}

		public enum TriggerIndex: byte
		{
			[FirmwareRange(1)] StateInput
		}




    }
}
