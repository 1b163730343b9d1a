/*
 * Models an up/down counter block that a property grid edits, that saves to JSON, and that
 * converts to and from a firmware byte stream. Two integer settings and three trigger links are
 * exposed as properties, and each setter raises a change notification only when the value differs.
 * SerializeToFirmwareBinary writes the base data first, then three count bytes, then the config
 * floats, then one UInt16 per output link and one per trigger. DeserializeFromFirmwareBinary reads
 * in that same order, maps each config float by its position and truncates it back to an integer.
 */
using EVLAZA.CustomEditors;
using EVLAZA.Core;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
	public class objCounter : PDMobjBaseClass
	{
		/// <summary>
		/// Starts at 0 as the C# default and goes to firmware as a float.
		/// </summary>
		private int _resetValue;

		/// <summary>
		/// Defaults to 10 until set or read back from firmware. It is sent as a float, which holds
		/// every integer exactly only up to 16,777,216 in magnitude.
		/// </summary>
		private int _resetWhenValue = 10;

		[Description("When this trigger goes from 0->1 the counter will step by UP one.")]
		private TriggerSource  _stepUpTriggerSource=new TriggerSource();

		[Description("When this trigger goes from 0->1 the counter will step by DOWN one.")]
		private TriggerSource  _stepDownTriggerSource=new TriggerSource();

		[Description("When this trigger goes from 0->1 the counter will Reset to its ResetValue.")]
		private TriggerSource  _resetTriggerSource=new TriggerSource();

		[JsonConstructor]
		public objCounter(int ObjectVersion) : base(ObjectVersion)
		{
		}

		[JsonIgnore]
		public override PDMObjectType ObjectType => PDMObjectType.Counter;

		[JsonIgnore]
		protected override string DefaultBaseName => "Counter";

		[JsonIgnore]
		public override bool hasVisualRepresentation => true;

		[Category("Counter Settings")]
		[Description("The value the counter will reset to (or start from on powerup).")]
		public int ResetValue
		{
			get
			{
				return _resetValue;
			}
			set
			{
				// Setting the same value again raises no PropertyChanged, so bindings see no
				// redundant updates.
				if (!object.Equals(_resetValue, value))
				{
					_resetValue = value;
					OnPropertyChanged("ResetValue");
				}
			}
		}

		[Category("Counter Settings")]
		[Description("The value of the counter which auto resets the Counter back to the Reset Value.")]
		public int ResetWhenValue
		{
			get
			{
				return _resetWhenValue;
			}
			set
			{
				if (!object.Equals(_resetWhenValue, value))
				{
					_resetWhenValue = value;
					OnPropertyChanged("ResetWhenValue");
				}
			}
		}

		[Category("Triggering")]
		[System.ComponentModel.DataAnnotations.Display(Order = 7)]
		[Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
		public TriggerSource StepUpTriggerSource
		{
			get
			{
				return _stepUpTriggerSource;
			}
			set
			{
				// Equality here is whatever TriggerSource.Equals reports. An incoming object it
				// counts as equal leaves the old instance in place and raises no event.
				if (!object.Equals(_stepUpTriggerSource, value))
				{
					_stepUpTriggerSource = value;
					OnPropertyChanged("StepUpTriggerSource");
				}
			}
		}

		[Category("Triggering")]
		[System.ComponentModel.DataAnnotations.Display(Order = 7)]
		[Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
		public TriggerSource StepDownTriggerSource
		{
			get
			{
				return _stepDownTriggerSource;
			}
			set
			{
				if (!object.Equals(_stepDownTriggerSource, value))
				{
					_stepDownTriggerSource = value;
					OnPropertyChanged("StepDownTriggerSource");
				}
			}
		}

		[Category("Triggering")]
		[System.ComponentModel.DataAnnotations.Display(Order = 7)]
		[Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
		public TriggerSource ResetTriggerSource
		{
			get
			{
				return _resetTriggerSource;
			}
			set
			{
				if (!object.Equals(_resetTriggerSource, value))
				{
					_resetTriggerSource = value;
					OnPropertyChanged("ResetTriggerSource");
				}
			}
		}

		public override string GetObjectTypeAsString()
		{
			return "Counter";
		}

		public override Type GetOutputStatesEnumType()
		{
			return typeof(OutputStates);
		}

		/// <summary>
		/// Only TriggerIndex values map to a source. Any other enum type or an unmatched value
		/// gives null, and SerializeToFirmwareBinary writes 0 for that slot.
		/// </summary>
		protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
		{
			if (!(index is TriggerIndex triggerIndex))
			{
				return null;
			}

			return triggerIndex switch
			{
				TriggerIndex.StepUp => StepUpTriggerSource,
				TriggerIndex.StepDown => StepDownTriggerSource,
				TriggerIndex.Reset => ResetTriggerSource,
				_ => null,
			};
		}

		/// <summary>
		/// Reads output slot 0, the same slot as OutputIndex.CurrentCount.
		/// </summary>
		[JsonIgnore]
		public float CurrentCount => GetOutputValue(0);

		protected override string GetLinkValueAsString(OutPutLink? link)
		{
			if (link == null)
			{
				return "N/A";
			}
			
			// Special case for the first output (CurrentCount) to show as integer
			if ((OutputIndex)link.OutputLinkID == OutputIndex.CurrentCount)
			{
				return link.CurrentValue.ToString("F0");
			}
			
			// Fall back to base implementation for other outputs
			return base.GetLinkValueAsString(link);
		}

		public override void SerializeToFirmwareBinary(BinaryWriter writer)
		{
			// The base data must come first, because DeserializeFromFirmwareBinary also calls its
			// base before reading the count bytes.
			base.SerializeToFirmwareBinary(writer);

			// Config values - get valid configs for this object version
			var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
			
			// Triggers - supported indices for this object version
			var validTriggers = GetSupportedTriggerIndices();

			//send the values...
			writer.Write((byte)validCfgs.Count);
			// Each count is cast to byte, so it is correct only for 0 to 255. A count of 256 would
			// be written as 0.
			writer.Write((byte)(OutputLinks?.Count ?? 0));
			writer.Write((byte)validTriggers.Count);
			// Now the config values.
			SerializeConfigValues(writer, validCfgs);

			// Get a list of valid outputs, serialize a U16 for each...
			foreach (var output in OutputLinks)
			{
				// Writes one UInt16 per output link, in list order, built from this object's ID
				// and the link ID.
				writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(ObjectID,output.OutputLinkID));
			}
				
			// Finally do triggers - use exact same order as getter
			foreach (var triggerIndex in validTriggers)
			{
				// Each supported trigger always takes one UInt16, so the slot count matches the
				// count byte written above.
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
			
			// Writes the count and then the values in the order Capability.Supported returns them,
			// without the byte sort used by SerializeToFirmwareBinary.
			writer.Write((byte)validCfgs.Count);
			SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
		}
		
		private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
		{
			foreach (var cfg in validCfgs)
			{
				switch (cfg)
				{
					case ConfigIndex.ResetValue:
						// The int is widened to float. For example, 5 is written as 5.0f.
						writer.Write((float)ResetValue);
						break;
					case ConfigIndex.ResetWhenValue:
						writer.Write((float)ResetWhenValue);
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
			// The count bytes are read in the order they are written: configs, then outputs, then
			// triggers.
			byte fwOutputCount = reader.ReadByte();
			byte fwTriggerCount = reader.ReadByte();

			// 3. Validate Config Count
			if (fwConfigCount != supportedConfigs.Count)
			{
				// On a mismatch, the method throws before any config float is read, so no setting
				// is applied.
				AppLogger.LogError($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {fwConfigCount}. Extra values will be ignored.", nameof(DeserializeFromFirmwareBinary));
				throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedConfigs.Count}, but got {fwConfigCount}. Extra values will be ignored.");
			}

			// 5. Deserialize Config Values
			var rawCfgMap = new Dictionary<ConfigIndex, float>();
			for (int i = 0; i < fwConfigCount; i++) // Read firmware count
			{
				float value = reader.ReadSingle();
				// The value at position i goes to the ith supported config, so the position on the
				// wire decides which setting receives it.
				if (i < supportedConfigs.Count) // Check against expected order for mapping
				{
					var cfgEnum = supportedConfigs[i]; // Get enum via index
					rawCfgMap[cfgEnum] = value;
				}
			}

			// 6. Apply configs explicitly.
			if (rawCfgMap.TryGetValue(ConfigIndex.ResetValue, out float tempResetValue))
			{
				// The cast truncates toward zero, so 9.7 becomes 9 and -2.9 becomes -2.
				this.ResetValue = (int)tempResetValue;
			}

			if (rawCfgMap.TryGetValue(ConfigIndex.ResetWhenValue, out float tempResetWhenValue))
			{
				this.ResetWhenValue = (int)tempResetWhenValue;
			}
			
			// 7. Output Links
			DeserializeOutputLinksFromFirmwareBinary(reader, fwOutputCount);

			// 8. Triggers (count is third byte now)
			DeserializeTriggersFromFirmwareBinary(reader, fwTriggerCount);
		}
		
		public enum ConfigIndex : byte
		{
			/// <summary>
			/// The byte values 0 and 1 set the wire order after the sort in
			/// SerializeToFirmwareBinary, so ResetValue is written first.
			/// </summary>
			[FirmwareRange(1)] ResetValue,
			[FirmwareRange(1)] ResetWhenValue
		}
	
		public enum OutputIndex : byte
		{
			[FirmwareRange(1)]
			[Description("Count")]
			CurrentCount = 0
		}
		
		public enum TriggerIndex : byte
		{
			[FirmwareRange(1)] StepUp,
			[FirmwareRange(1)] StepDown,
			[FirmwareRange(1)] Reset
		}
	}

}
