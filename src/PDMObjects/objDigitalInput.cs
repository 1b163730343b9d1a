using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;


namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Static helper class to provide generic functions for handling output links.
    /// </summary>
    public static class OutputLinkHelper
    {
        /// <summary>
        /// Generates a list of OutPutLink objects indexed by an enumeration.
        /// </summary>
        /// <typeparam name="TEnum">The enumeration to generate links from.</typeparam>
        /// <returns>A list of OutPutLink objects.</returns>
        public static List<OutPutLink> GenerateIndexedLinksFromEnum<TEnum>() where TEnum : Enum
        {
            // Enum.GetValues returns the declared members, so an enum with duplicate numeric
            // values yields the same index twice and the later member overwrites the earlier link.
            var enumValues = Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
            // Create a list indexed by enum value
            var indexedLinks = new List<OutPutLink>(new OutPutLink[enumValues.Max(e => Convert.ToInt32(e)) + 1]);

            foreach (var enumValue in enumValues)
            {
                // Convert.ToInt32 throws for an enum whose underlying type is uint or ulong and
                // holds a value above int.MaxValue, and a negative value would make the indexer
                // throw.
                int index = Convert.ToInt32(enumValue);
                // Get the description for the enum value
                string description = GetEnumDescription(enumValue);
                // Initialize the link with the enum index and description
                indexedLinks[index] = new OutPutLink
                {
                    OutputLinkID = index,
                    OutputLinkName = description
                };
            }
            return indexedLinks;
        }

        /// <summary>
        /// Gets the description of an enum value.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>The description of the enum value, or its string representation if no description is found.</returns>
        public static string GetEnumDescription(Enum value)
        {
            if (value == null) return "null";
            // A value that matches no named member, or a flags combination, has no field of that
            // name, so GetField returns null and the plain ToString text is used.
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }

    /// <summary>
    /// Represents a digital input PDM object.
    /// </summary>
    public class objDigitalInput : objWiredInput
    {
        private DigitalType _type = DigitalType.PushMomentary;
        private float _tripLevel = 2.5f;
        private float _hysteresis = 0.5f;
        private int _debounceTime = 50;
        private int _incResetVal = 5;
        private DigitalInputTriggerDir _triggerDir;

        public enum DigitalInputTriggerDir
        {
            GoingHigh = 0,
            GoingLow = 1,
            Both = 2
        }
        public enum DigitalType
        {
            Toggle = 0,
            PushMomentary = 1,
            Incrementer = 2,
        }

        [JsonIgnore] public float TestCfgFloat = 0f;

        // Output value offsets within the object's output data buffer.
        // Each offset corresponds to a specific output value for this object type.
        // Offset matters only during serialize/deserialize for GUI render. Firmware defines its own structure.
        public enum OutputIndex : byte
        {
            /// <summary>
            /// Each number is the slot in the live output buffer read through GetOutputValue, and
            /// it is also the OutputLinkID switched on when formatting link values.
            /// </summary>
            [FirmwareRange(1)][Description("State")]   State = 0,
            [FirmwareRange(1)][Description("Voltage")] Voltage = 1,
        }

        public enum OutputStates { Low, High , Error}

        /// <summary>
        /// Explicitly numbered configuration indices matching firmware.
        /// Each value corresponds to a configuration setting for this object type.
        /// Offset matters only during serialize/deserialize for GUI config. Firmware defines its own structure.
        /// The byte value represents the config index in the serialized config array.
        /// Each value must be assigned a capability level for firmware serialization.
        /// </summary>
        public enum ConfigIndex : byte
        {
            /// <summary>
            /// The numeric order of these members sets the order of the floats in the config block,
            /// so renumbering one changes where it lands in the firmware stream.
            /// </summary>
            [FirmwareRange(1)] SourcePin        = 0,
            [FirmwareRange(1)] Filter           = 1,
            [FirmwareRange(1)] PullUp           = 2,
            [FirmwareRange(1)] TriggerType      = 3,   // Rising/Falling/Both
            [FirmwareRange(1)] TriggerVoltage   = 4,
            [FirmwareRange(1)] HysteresisVoltage= 5,
            [FirmwareRange(1)] DigitalType      = 6, // Toggle/PushMomentary/Incrementer
            [FirmwareRange(1)] IncResetVal      = 7  // For Incrementer mode
        }

        [JsonConstructor]
        public objDigitalInput(int ObjectVersion) : base(ObjectVersion) { }

        // Implementations for abstract properties
        [JsonIgnore] public override PDMObjectType ObjectType => PDMObjectType.DigitalInput;
        [JsonIgnore] protected override string DefaultBaseName => "DigInput";
        [JsonIgnore] public override bool hasVisualRepresentation => true;

        public DigitalType Type
        {
            get => _type;
            // The event fires only on a real change, so assigning the same value during
            // deserialization does not mark the object as changed.
            set { if (!Equals(_type, value)) { _type = value; OnPropertyChanged(nameof(Type)); } }
        }
        public float TripLevel
        {
            get => _tripLevel;
            set { if (!Equals(_tripLevel, value)) { _tripLevel = value; OnPropertyChanged(nameof(TripLevel)); } }
        }
        public float Hysteresis
        {
            get => _hysteresis;
            set { if (!Equals(_hysteresis, value)) { _hysteresis = value; OnPropertyChanged(nameof(Hysteresis)); } }
        }
        public int DebounceTime
        {
            get => _debounceTime;
            set { if (!Equals(_debounceTime, value)) { _debounceTime = value; OnPropertyChanged(nameof(DebounceTime)); } }
        }
        public int incResetVal
        {
            get => _incResetVal;
            set { if (!Equals(_incResetVal, value)) { _incResetVal = value; OnPropertyChanged(nameof(incResetVal)); } }
        }
        public DigitalInputTriggerDir TriggerDir
        {
            get => _triggerDir;
            set { if (!Equals(_triggerDir, value)) { _triggerDir = value; OnPropertyChanged(nameof(TriggerDir)); } }
        }

        // Return simple type description
        public override string GetObjectTypeAsString() => "Digital Input";

        // Return short name description with settings
        public override string ToString() => $"{base.ToString()}, Type: {Type}, TripLevel: {TripLevel}V, Hysteresis: {Hysteresis}V, Debounce: {DebounceTime}ms";
         
        [JsonIgnore] public float State => GetOutputValue((int)OutputIndex.State);
        [JsonIgnore] public float CurrentVoltage => GetOutputValue((int)OutputIndex.Voltage);

        // Link metadata
        public override Type GetOutputStatesEnumType() => typeof(OutputStates);

        /// <summary>
        /// Returns the TriggerSource for the given index, or null if not supported.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            // DigitalInput module does not support dedicated triggers
            return null;
        }

        protected override string GetLinkValueAsString(OutPutLink link)
        {
            if (link == null)
            {
                return "N/A";
            }

            // The ID is cut to a byte before the switch, so IDs above 255 wrap around. ID 256 is
            // treated as State.
            switch ((OutputIndex)(byte)link.OutputLinkID)
            {
                case OutputIndex.State:
                    // Casting the float truncates toward zero, so a live value of 1.9 shows as
                    // High and the bracketed raw value shows 2.
                    int state = (int)link.CurrentValue;
                    Type? enumType = GetOutputStatesEnumType();
                    if (Enum.IsDefined(enumType, state))
                    {
                        // Any value outside Low, High and Error (0 to 2) falls through to the
                        // Unknown State text.
                        return $"{PDMobjBaseClass.GetEnumDescription((Enum)Enum.ToObject(enumType, state))} [{link.CurrentValue:F0}]";
                    }
                    else
                    {
                        return $"Unknown State ({state})";
                    }
                case OutputIndex.Voltage:
                    return $"{link.CurrentValue:F2}";
                default:
                    return base.GetLinkValueAsString(link);
            }
        }

        // Firmware Serialization
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {

            // The base header has to come first in the stream, because deserialization reads it
            // before the three count bytes.
            base.SerializeToFirmwareBinary(writer); // writes common header + common links/triggers

            // gather valid configs for this firmware version
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                .Cast<ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();
            // All three count bytes are written before any payload, and the reader depends on that
            // order: configs, then links, then triggers.
            var supportedTrigs = GetSupportedTriggerIndices();

            // write counts
            writer.Write((byte)validCfgs.Count);           // how many config values follow
            // Null links are counted as zero here, but the loop below enumerates OutputLinks
            // directly.
            writer.Write((byte)(OutputLinks?.Count ?? 0)); // link count
            writer.Write((byte)supportedTrigs.Count);      // trigger slot count (every version)

            // config floats
            SerializeConfigValues(writer, validCfgs);
            // Each link is written as a 16-bit ID built from this object's ID and the link index.
            foreach (var link in OutputLinks)
                writer.Write((UInt16)LinkidToFW(ObjectID, link.OutputLinkID));
            // Each supported trigger slot still gets a zero placeholder, so the firmware sees the
            // same slot count as in the header.
            foreach (var t in supportedTrigs)
                writer.Write((UInt16)0); // serialize 0 if trigger not linked. No trigger linking on this object
        }

        // just cfg block
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Unlike the full serializer, this block keeps the order returned by
            // Capability.Supported without sorting by index.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        // single-source-of-truth: iterate in same order as validCfgs
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            // Every value goes out as a 4-byte float, including pins, enums and counts, which is
            // why the reader uses ReadSingle for all of them.
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.SourcePin:        writer.Write((float)GetIntSourcePin()); break;
                    case ConfigIndex.Filter:           writer.Write(FilterLevel);           break;
                    case ConfigIndex.PullUp:           writer.Write((float)Pullup);         break;
                    case ConfigIndex.TriggerType:      writer.Write((float)TriggerDir);     break;
                    case ConfigIndex.TriggerVoltage:   writer.Write(TripLevel);             break;
                    case ConfigIndex.HysteresisVoltage:writer.Write(Hysteresis);            break;
                    case ConfigIndex.DigitalType:      writer.Write((float)Type);           break;
                    case ConfigIndex.IncResetVal:      writer.Write((float)incResetVal );   break;
                    // The exception stops output partway through, so a ConfigIndex member added
                    // without a case here leaves the stream shorter than its count byte says.
                    default: throw new ArgumentOutOfRangeException(nameof(cfg), cfg, null);
                }
            }
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // Header & config
            base.DeserializeFromFirmwareBinary(reader);

            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            byte cfgCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte trigCount = reader.ReadByte();

            // A count that differs from what this object version supports throws after logging, so
            // the loop below never reads extra or missing values.
            if (cfgCount != validCfgs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {cfgCount}. Extra values will be ignored.", "DeserializeFromFirmwareBinary");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {cfgCount}. Extra values will be ignored.");
            }

            
            Dictionary<ConfigIndex, float> cfgValues = new Dictionary<ConfigIndex, float>();
            for (int i = 0; i < cfgCount; i++)
            {
                float val = reader.ReadSingle();
                // Values are matched to configs by position, so a given cfgCount maps onto
                // validCfgs in the same order the serializer used.
                if (i < validCfgs.Count)
                {
                    ConfigIndex cfg = validCfgs[i];
                    cfgValues[cfg] = val;
                }

            }

            // assign only if present
            if (cfgValues.TryGetValue(ConfigIndex.SourcePin, out var sourcePin))
                SetIntSourcePin((int)sourcePin);
            if (cfgValues.TryGetValue(ConfigIndex.Filter, out var filter))
                FilterLevel = filter;
            if (cfgValues.TryGetValue(ConfigIndex.PullUp, out var pullup))
                Pullup = (PullupMode)pullup;
            if (cfgValues.TryGetValue(ConfigIndex.TriggerType, out var trigType))
                TriggerDir = (DigitalInputTriggerDir)trigType;
            if (cfgValues.TryGetValue(ConfigIndex.TriggerVoltage, out var trigVolt))
                TripLevel = trigVolt;
            if (cfgValues.TryGetValue(ConfigIndex.HysteresisVoltage, out var hyst))
                Hysteresis = hyst;
            if (cfgValues.TryGetValue(ConfigIndex.DigitalType, out var type))
                Type = (DigitalType)type;
            if (cfgValues.TryGetValue(ConfigIndex.IncResetVal, out var incReset))
                incResetVal = ((int)(incReset));

            // Links & triggers
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            // Trigger data has to be read after the links to keep the reader in step with the
            // writer.
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);
        }
    }
}
