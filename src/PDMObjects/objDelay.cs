/*
 * Models a block with one input trigger and one delay setting in milliseconds, edited in a
 * property grid, saved to JSON and converted to and from a firmware byte stream. Serialization
 * writes the base data, then config, output and trigger count bytes, then the delay as a float,
 * then one UInt16 per output link and one per trigger. Deserialization reads the same layout and
 * casts the delay back to an integer.
 */
using EVLAZA.CustomEditors;
using EVLAZA.Core;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
	public class objDelay : PDMobjBaseClass
	{
		/// <summary>
		/// The 1000 ms default applies until the user or the firmware read-back changes it.
		/// </summary>
		private int _delayTimeMs = 1000; // Default to 1000 ms

		[Description("The input signal/pulse to be delayed.")]
		private TriggerSource _inputTriggerSource = new TriggerSource();

		[JsonConstructor]
		public objDelay(int ObjectVersion) : base(ObjectVersion)
		{
		}

		[JsonIgnore]
		public override PDMObjectType ObjectType => PDMObjectType.Delay;

		[JsonIgnore]
		protected override string DefaultBaseName => "Delay";

		[JsonIgnore]
		public override bool hasVisualRepresentation => true;

		[Category("Delay Settings")]
		[Description("The delay time in milliseconds before the input pulse is output.")]
		public int DelayTimeMs
		{
			get
			{
				return _delayTimeMs;
			}
			set
			{
				// A change notification is raised only when the new delay differs from the stored
				// one.
				if (!object.Equals(_delayTimeMs, value))
				{
					_delayTimeMs = value;
					OnPropertyChanged("DelayTimeMs");
				}
			}
		}

		[Category("Triggering")]
		[System.ComponentModel.DataAnnotations.Display(Order = 1)]
		[Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
		public TriggerSource Trigger
		{
			get
			{
				return _inputTriggerSource;
			}
			set
			{
				// Equality here is whatever TriggerSource.Equals reports. An incoming object it
				// counts as equal raises no event.
				if (!object.Equals(_inputTriggerSource, value))
				{
					_inputTriggerSource = value;
					OnPropertyChanged("Trigger");
				}
			}
		}

		public override string GetObjectTypeAsString()
		{
			return "Delay";
		}

		public override Type GetOutputStatesEnumType()
		{
			return typeof(OutputStates);
		}

		/// <summary>
		/// Only TriggerIndex.Input returns the Trigger property. Any other enum gives null, which
		/// serializes as 0.
		/// </summary>
		protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
		{
			if (!(index is TriggerIndex triggerIndex))
			{
				return null;
			}

			return triggerIndex == TriggerIndex.Input ? Trigger : null;
		}

		

		/// <summary>
		/// Reads output slot 0, the slot named OutputIndex.DelayedOutput.
		/// </summary>
		[JsonIgnore]
		public float DelayedOutput => GetOutputValue(0);

		public override void SerializeToFirmwareBinary(BinaryWriter writer)
		{
			// The base data goes first, which matches the base call at the start of
			// DeserializeFromFirmwareBinary.
			base.SerializeToFirmwareBinary(writer);

			// Config values - get valid configs for this object version
			var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
			
			// Triggers - supported indices for this object version
			var validTriggers = GetSupportedTriggerIndices();

			//send the values...
			writer.Write((byte)validCfgs.Count);
			// The counts are byte casts, so 256 links would be written as 0.
			writer.Write((byte)(OutputLinks?.Count ?? 0));
			writer.Write((byte)validTriggers.Count);
			// Now the config values.
			SerializeConfigValues(writer, validCfgs);

			// Get a list of valid outputs, serialize a U16 for each...
			foreach (var output in OutputLinks)
			{
				// Writes one UInt16 per output link, combining this object's ID with the link ID.
				writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(ObjectID,output.OutputLinkID));
			}
				
			// Finally do triggers - use exact same order as getter
			foreach (var triggerIndex in validTriggers)   
			{
				// A null source still writes a 0 slot, so the number of trigger slots always
				// equals the trigger count byte.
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
			
			// The config count comes first, then the float values in the order
			// Capability.Supported returns them.
			writer.Write((byte)validCfgs.Count);
			SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
		}
		
		private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
		{
			foreach (var cfg in validCfgs)
			{
				switch (cfg)
				{
					case ConfigIndex.DelayTimeMs:
						// 1000 is written as 1000.0f. Delays above 16,777,216 ms cannot all be
						// held exactly as a float and round to a nearby value.
						writer.Write((float)DelayTimeMs);
						break;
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
				// The method throws before any float is read, so DelayTimeMs keeps its previous
				// value.
				AppLogger.LogError($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {fwConfigCount}. Extra values will be ignored.", nameof(DeserializeFromFirmwareBinary));
				throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {fwConfigCount}. Extra values will be ignored.");
			}

			// 5. Deserialize Config Values
			for (int i = 0; i < fwConfigCount; i++) // Read firmware count
			{
				// Every float is read even when it is not used, so the reader stays positioned at
				// the output links.
				float value = reader.ReadSingle();
				if (i < supportedConfigs.Count && supportedConfigs[i] == ConfigIndex.DelayTimeMs) 
				{
					// The cast truncates, so 1500.9 becomes 1500.
					this.DelayTimeMs = (int)value;
				}
			}

			// 6. Deserialize Output Links and triggers...
			DeserializeOutputLinksFromFirmwareBinary(reader, fwOutputCount);

			// 8. Triggers (count is third byte now)
			DeserializeTriggersFromFirmwareBinary(reader, fwTriggerCount);
		}
		
		/// <summary>
		/// DelayTimeMs is the only config and has byte value 0.
		/// </summary>
		public enum ConfigIndex : byte { [FirmwareRange(1)] DelayTimeMs }
	
		public enum OutputIndex : byte
		{
			[FirmwareRange(1)]
			[Description("Output")]
			DelayedOutput = 0
		}
		
		public enum TriggerIndex : byte
		{
			/// <summary>
			/// Input is the sole trigger, so exactly one trigger slot is written.
			/// </summary>
			[FirmwareRange(1)] Input
		}
	}
}
