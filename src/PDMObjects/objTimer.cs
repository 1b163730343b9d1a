/*
 * Models a timer object for the firmware. It holds a mode, a reset time in milliseconds and three
 * trigger sources for start, reset and stop, and it exposes live output values by output index.
 * SerializeToFirmwareBinary and DeserializeFromFirmwareBinary mirror each other: base data first,
 * then three count bytes for configs, output links and triggers, then each config as a float, then
 * each output link and each trigger as a ushort. Capability.Supported, given the object's
 * ObjectVersion, decides which configs take part. Values are matched to configs by position, so
 * the writer and reader must agree on that list and its order.
 */
using EVLAZA.PDMObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DataAnnotations = System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
	public class objTimer : PDMobjBaseClass
	{

		/// <summary>
		/// Goes to firmware as its ordinal cast to float, so CountDown travels as 2.0, and a 2.0
		/// that is read back becomes CountDown again.
		/// </summary>
		public enum TimerMode
		{
			CountUp,
			CountUpLooping,
			CountDown,
			CountDownLooping
		}

		/// <summary>
		/// The writer sorts configs by these byte values, so Mode is written before ResetTimeMs.
		/// </summary>
		public enum ConfigIndex : byte
		{
			[FirmwareRange(1)] Mode = 0,
			[FirmwareRange(1)] ResetTimeMs,
		}

		public enum TriggerIndex : byte
		{
			[FirmwareRange(1)] StartTriggerSource = 0,
			[FirmwareRange(1)] ResetTriggerSource,
			[FirmwareRange(1)] StopTriggerSource,
		}

		public enum OutputStates
		{
			[Description("Stopped")]
			Stopped = 0,
			[Description("Running")]
			Running = 1,
		}

		/// <summary>
		/// These byte values double as output link IDs. The read-only properties below fetch by
		/// them, and GetLinkValueAsString casts link IDs back to this enum, so renumbering affects
		/// both.
		/// </summary>
		public enum OutputIndex : byte
		{
			[Description("isRunning")] [FirmwareRange(1)] isRunning = 0,
			[Description("Current Time (ms)")] [FirmwareRange(1)] CurrentTimeMs = 1, //ms
			[Description("Time-To-Go")] [FirmwareRange(1)] TimeToGo,
			[Description("Elapsed Count")] [FirmwareRange(1)] ElapsedCount,
	}
		#region Parameters

		private TimerMode _mode;

		/// <summary>
		/// The 3000 ms default applies until a property set or a firmware read replaces it.
		/// </summary>
		private int _resetTimeMs = 3000;

		[Description("When this trigger goes from 0->1 the timer will start/resume.")]
		private TriggerSource _startTriggerSource = new TriggerSource();

		[Description("When this trigger goes from 0->1 the timer will Reset (And Stop).")]
		private TriggerSource _resetTriggerSource = new TriggerSource();

		[Description("When this trigger goes from 0->1 the timer will Stop/Pause.")]
		private TriggerSource _stopTriggerSource = new TriggerSource();

		#endregion
		[JsonIgnore]
		public override PDMObjectType ObjectType => PDMObjectType.Timer;

		[JsonIgnore]
		protected override string DefaultBaseName => "Timer";

		public override bool hasVisualRepresentation { get { return true; } }

		[JsonConstructor]
		public objTimer(int ObjectVersion) : base(ObjectVersion)
		{
		}

		[Category("Timer Settings")]
		public TimerMode Mode
		{
			get { return _mode; }
			set
			{
				// Every setter in this class raises OnPropertyChanged only when the new value
				// differs, so assigning the same value causes no refresh.
				if (!Equals(_mode, value))
				{
					_mode = value;
					OnPropertyChanged(nameof(Mode));
				}
			}
		}
		
		[Category("Timer Settings"), Description("The value the timer will reset to (or start from on powerup).")]
		public int ResetTimeMs
		{ 
			get { return _resetTimeMs; }
			set { if (!Equals(_resetTimeMs, value))
				{
					_resetTimeMs = value;
					OnPropertyChanged(nameof(ResetTimeMs));
				} 
			}
		}

		[Category("Triggering")]
		[DataAnnotations.Display(Order = 7)]
		[Editor(typeof(CustomEditors.PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public TriggerSource StartTriggerSource
		{
			get { return _startTriggerSource; }
			set
			{
				if (!Equals(_startTriggerSource, value))
				{
					_startTriggerSource = value;
					OnPropertyChanged(nameof(StartTriggerSource));
				}
			}
		}

		[Category("Triggering")]
		[DataAnnotations.Display(Order = 7)]
		[Editor(typeof(CustomEditors.PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public TriggerSource ResetTriggerSource
		{
			get { return _resetTriggerSource; }
			set
			{
				if (!Equals(_resetTriggerSource, value))
				{
					_resetTriggerSource = value;
					OnPropertyChanged(nameof(ResetTriggerSource));
				}
			}
		}
		[Category("Triggering")]
		[DataAnnotations.Display(Order = 7)]
		[Editor(typeof(CustomEditors.PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public TriggerSource StopTriggerSource
		{
			get { return _stopTriggerSource; }
			set
			{
				if (!Equals(_stopTriggerSource, value))
				{
					_stopTriggerSource = value;
					OnPropertyChanged(nameof(StopTriggerSource));
				}
			}
		}

		public override string GetObjectTypeAsString() { return "Timer"; }

		public override Type GetOutputStatesEnumType() { return typeof(OutputStates); }

		protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
		{
			// Any index that is not a TriggerIndex, such as another object's enum, gives null, and
			// the serializer writes that as a zero placeholder.
			if (index is not TriggerIndex trgIndex) return null;
			return trgIndex switch
			{
				TriggerIndex.StartTriggerSource => StartTriggerSource,
				TriggerIndex.ResetTriggerSource => ResetTriggerSource,
				TriggerIndex.StopTriggerSource => StopTriggerSource,
				_ => null
			};
		}

		[JsonIgnore] public float isRunning => GetOutputValue((byte)OutputIndex.isRunning);
		[JsonIgnore] public float TimeToGo => GetOutputValue((byte)OutputIndex.TimeToGo);
		[JsonIgnore] public float ElapsedCount => GetOutputValue((byte)OutputIndex.ElapsedCount);
		[JsonIgnore] public float CurrentTimeMs => GetOutputValue((byte)OutputIndex.CurrentTimeMs);

		protected override string GetLinkValueAsString(OutPutLink? link)
		{
			if (link == null) return "N/A";
			// Link IDs outside the four OutputIndex values fall through to the base formatting.
			switch ((OutputIndex)link.OutputLinkID)
			{
				case OutputIndex.isRunning:
					// The value is truncated to an int before the lookup. For example, 1.0 gives
					// "Running [1]", while 2.0, which OutputStates does not define, gives "Unknown
					// State (2)".
					int intVal = (int)link.CurrentValue;
					Type enumType = GetOutputStatesEnumType();
					if (Enum.IsDefined(enumType, intVal))
						return GetEnumDescription((Enum)Enum.ToObject(enumType, intVal)) + $" [{link.CurrentValue:F0}]";
					else
						return $"Unknown State ({intVal})";

				case OutputIndex.CurrentTimeMs:
				case OutputIndex.TimeToGo:
				case OutputIndex.ElapsedCount:
					// Times and counts print with no decimals, rounded to whole numbers.
					return $"{link.CurrentValue:F0}";

				default:
					return base.GetLinkValueAsString(link);
			}
		}

		public override void SerializeToFirmwareBinary(BinaryWriter writer)
		{
			// Base data must come first, because DeserializeFromFirmwareBinary calls the base
			// reader before it reads this header.
			base.SerializeToFirmwareBinary(writer);

			var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
				.Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
			var validTrgs = GetSupportedTriggerIndices();

			// Each count is one byte, so the header is three bytes in the fixed order configs,
			// links, triggers, which the reader follows.
			writer.Write((byte)validCfgs.Count);
			writer.Write((byte)(OutputLinks?.Count ?? 0));
			writer.Write((byte)validTrgs.Count);
	
			// --- 2. Write Config Values ---
			SerializeConfigValues(writer, validCfgs);
			// --- 3. Write Output Links ---
			foreach (OutPutLink o in OutputLinks!)
				writer.Write((ushort)LinkidToFW(ObjectID, o.OutputLinkID));

			// --- 4. Write Triggers ---
			// We iterate over the pre-calculated indices to ensure we write exactly what we promised the header
			foreach (var triggerIdx in validTrgs)
			{
				// The GetTriggerSourceByIndex method understands the enum types contained in the list
				var src = GetTriggerSourceByIndex(triggerIdx);

				if (src != null)
				{
					// LinkidToFW is given the source object's ID here, whereas the output links
					// above pass this object's own ObjectID.
					writer.Write((ushort)LinkidToFW(src.SourceObjectID, src.OutputLinkID));
				}
				else
				{
					// If the trigger is null, we must still write the placeholder because 
					// we promised 'validTrgs.Count' triggers in the header.
					writer.Write((ushort)0);
				}
			}
		}

		/// <summary>
		/// Writes only the config count byte and the config values, with no base data, output links
		/// or triggers.
		/// </summary>
		public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
		{
			var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);

			writer.Write((byte)validCfgs.Count);

			SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
		}

		/// <summary>
		/// Every config is written as a 4-byte float whatever its property type, so a ResetTimeMs
		/// of 3000 goes out as 3000.0.
		/// </summary>
		private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
		{
			foreach (var cfg in validCfgs)
			{
				switch (cfg)
				{
					case ConfigIndex.Mode: writer.Write((float)Mode); break;
					case ConfigIndex.ResetTimeMs: writer.Write((float)ResetTimeMs); break;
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
				AppLogger.LogError($"Mismatch in number of configs: Expected {expectedCfgs.Count}, but got {count}. Extra values will be ignored.");
				// The mismatch is logged and then aborts the read before any config value is
				// consumed, so Mode and ResetTimeMs keep their earlier values.
				throw new InvalidOperationException($"Mismatch in number of configs: Expected {expectedCfgs.Count}, but got {count}. Extra values will be ignored.");
			}

			// --- 3.1 Read everything into a Dictionary first ---
			// We do NOT try to apply it immediately because we need to map the Firmware Order -> Property
			var readValues = new Dictionary<ConfigIndex, float>();

			// Value i goes to expectedCfgs[i]. If Mode and then ResetTimeMs are expected, stream
			// values 1.0 and 500.0 set Mode to CountUpLooping and ResetTimeMs to 500.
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

			// Now we can safely access properties by the Enum key found in the dictionary
			if (readValues.TryGetValue(ConfigIndex.Mode, out float modeVal))
				Mode = (TimerMode)modeVal;

			// The float is truncated toward zero, so 2999.9 reads back as 2999 ms; the Mode cast
			// above truncates the same way.
			if (readValues.TryGetValue(ConfigIndex.ResetTimeMs, out float tOn))
				ResetTimeMs = (int)tOn;

			// --- 4. Read Links & Triggers (Standard) ---
			DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
			// Links are read before triggers to match the order SerializeToFirmwareBinary writes
			// them.
			DeserializeTriggersFromFirmwareBinary(reader, trgCount);
		}
	}
}
