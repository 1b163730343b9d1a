/*
 * Configures a two-relay motor with five trigger inputs, timing and polarity settings and stall
 * detection options, and moves them to and from the firmware binary format. Each config slot that
 * Capability selects for the ObjectVersion is sent as one float, and the five boolean options
 * share the Flags slot as a bitmask. Serialization writes three count bytes, config floats, output
 * link ids and trigger ids. Deserialization reads them back in the same order and maps floats to
 * configs by position. Incoming real-time data is not used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Bi-directional motor controlled by two relays (forward / reverse).
    ///
    /// Logic and safety are enforced in firmware. The UI is intentionally simple.
    /// </summary>
    public partial class objBiDirMotor : PDMobjBaseClass
    {
        #region Constructors

        /// <summary>Default constructor for JSON deserialization.</summary>
        [JsonConstructor]
        public objBiDirMotor(int ObjectVersion) : base(ObjectVersion)
        {
        }

        #endregion

        #region Overrides

        [JsonIgnore] public override PDMObjectType ObjectType { get { return PDMObjectType.BiDirMotor; } }
        [JsonIgnore] protected override string DefaultBaseName => "Motor";
        [JsonIgnore] public override bool hasVisualRepresentation { get { return true; } }

        /// <summary>
        /// Maps each TriggerIndex to its input property. A value of any other enum type, or an
        /// unlisted value, gives null, which serializes as a 0 slot.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            if (index is not TriggerIndex ti) return null;

            return ti switch
            {
                TriggerIndex.CmdForward => CmdForward,
                TriggerIndex.CmdReverse => CmdReverse,
                TriggerIndex.CmdStop    => CmdStop,
                TriggerIndex.Enable     => Enable,
                TriggerIndex.CurrentSense => CurrentSense,
                _ => null
            };
        }
        /// <summary>
        /// Position in this enum is the order of trigger ids in the firmware stream, starting with
        /// CmdForward.
        /// </summary>
        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)] CmdForward = 0,
            [FirmwareRange(1)] CmdReverse,
            [FirmwareRange(1)] CmdStop,
            [FirmwareRange(1)] Enable,
            [FirmwareRange(1)] CurrentSense
        }

        #endregion

        #region Inputs

        /// <summary>
        /// Each input defaults to a new TriggerSource rather than null, so GetTriggerSourceByIndex
        /// returns an object for every slot and its ids are passed to LinkidToFW.
        /// </summary>
        [Category("Inputs")]
        [Display(Order = 1)]
        [Description("Command Forward (digital / trigger).")]
        [FirmwareRange(1)]
        public TriggerSource CmdForward { get; set; } = new();

        [Category("Inputs")]
        [Display(Order = 2)]
        [Description("Command Reverse (digital / trigger).")]
        [FirmwareRange(1)]
        public TriggerSource CmdReverse { get; set; } = new();

        [Category("Inputs")]
        [Display(Order = 3)]
        [Description("Command Stop (digital / trigger). Optional but recommended.")]
        [FirmwareRange(1)]
        public TriggerSource CmdStop { get; set; } = new();

        [Category("Inputs")]
        [Display(Order = 4)]
        [Description("Enable interlock (digital / trigger). If false, commands are ignored and motor is stopped.")]
        [FirmwareRange(1)]
        public TriggerSource Enable { get; set; } = new();

        [Category("Inputs")]
        [Display(Order = 5)]
        [Description("Current sense input. Connect the Current output from the Motor Power Output.")]
        [FirmwareRange(1)]
        public TriggerSource CurrentSense { get; set; } = new();

        #endregion

        #region Behaviour & Protection

        /// <summary>
        /// Defaults to RelayOffIsForward, the enum's 0 value.
        /// </summary>
        private DirectionPolarity _polarity;
        [Category("Behaviour")]
        [Display(Order = 10)]
        [Description("Defines which direction corresponds to relay de-energised.")]
        public DirectionPolarity RelayPolarity
        {
            get => _polarity;
            // Unlike the analog input's setters, these raise a change on every assignment, even
            // when the value is unchanged.
            set { _polarity = value; OnPropertyChanged(nameof(RelayPolarity)); }
        }

        /// <summary>
        /// Held as a ushort, so the range is 0 to 65535 ms; the float read back from firmware is
        /// cast to ushort.
        /// </summary>
        private ushort _maxRunTimeMs = 10000;
        [Category("Behaviour")]
        [Display(Order = 11)]
        [Description("Safety timeout in milliseconds. Motor will be stopped if exceeded.")]
        public ushort MaxRunTimeMs
        {
            get => _maxRunTimeMs;
            set { _maxRunTimeMs = value; OnPropertyChanged(nameof(MaxRunTimeMs)); }
        }

        private ushort _dirChangeDeadtimeMs = 300;
        [Category("Behaviour")]
        [Display(Order = 12)]
        [Description("Deadtime between power-off and relay toggle when changing direction, in milliseconds.")]
        public ushort DirectionChangeDeadtimeMs
        {
            get => _dirChangeDeadtimeMs;
            set { _dirChangeDeadtimeMs = value; OnPropertyChanged(nameof(DirectionChangeDeadtimeMs)); }
        }

        /// <summary>
        /// This and the next four booleans have no config slot of their own; they travel as bits of
        /// the Flags config.
        /// </summary>
        private bool _allowReverseWhileRunning;
        [Category("Behaviour")]
        [Display(Order = 13)]
        [Description("If true, allows direction reversal while motor is running (not recommended).")]
        public bool AllowReverseWhileRunning
        {
            get => _allowReverseWhileRunning;
            set { _allowReverseWhileRunning = value; OnPropertyChanged(nameof(AllowReverseWhileRunning)); }
        }

        private bool _invertCommand;
        [Category("Behaviour")]
        [Display(Order = 14)]
        [Description("If true, swaps Forward/Reverse commands (useful if wiring is reversed).")]
        public bool InvertCommand
        {
            get => _invertCommand;
            set { _invertCommand = value; OnPropertyChanged(nameof(InvertCommand)); }
        }

        #endregion

        #region Stall Detection

        private bool _enableStallDetection;
        [Category("Stall Detection")]
        [Display(Order = 20)]
        [Description("Enable current-based stall detection.")]
        public bool EnableStallDetection
        {
            get => _enableStallDetection;
            set { _enableStallDetection = value; OnPropertyChanged(nameof(EnableStallDetection)); }
        }

        /// <summary>
        /// The only config written as a raw float with no conversion, so fractions of an amp
        /// survive the round trip.
        /// </summary>
        private float _stallCurrentThreshold;
        [Category("Stall Detection")]
        [Display(Order = 21)]
        [Description("Current level (amps) above which the motor is considered stalled.")]
        public float StallCurrentThreshold
        {
            get => _stallCurrentThreshold;
            set { _stallCurrentThreshold = value; OnPropertyChanged(nameof(StallCurrentThreshold)); }
        }

        private ushort _stallTimeMs = 300;
        [Category("Stall Detection")]
        [Display(Order = 22)]
        [Description("Duration (ms) current must exceed threshold before stall is declared.")]
        public ushort StallTimeMs
        {
            get => _stallTimeMs;
            set { _stallTimeMs = value; OnPropertyChanged(nameof(StallTimeMs)); }
        }

        /// <summary>
        /// Defaults to true, so a new motor has flag bit 0x08 set.
        /// </summary>
        private bool _autoStopOnStall = true;
        [Category("Stall Detection")]
        [Display(Order = 23)]
        [Description("Automatically stop motor when stall is detected.")]
        public bool AutoStopOnStall
        {
            get => _autoStopOnStall;
            set { _autoStopOnStall = value; OnPropertyChanged(nameof(AutoStopOnStall)); }
        }

        private bool _reverseOnStall;
        [Category("Stall Detection")]
        [Display(Order = 24)]
        [Description("Briefly reverse motor after stall to relieve mechanical stress.")]
        public bool ReverseOnStall
        {
            get => _reverseOnStall;
            set { _reverseOnStall = value; OnPropertyChanged(nameof(ReverseOnStall)); }
        }

        #endregion

        #region Display / Serialisation

        public override string GetObjectTypeAsString()
        {
            return "BiDirMotor";
        }

        /// <summary>
        /// Left empty, so incoming real-time bytes are ignored for this object.
        /// </summary>
        public override void UpdateRealTimeData(byte[] data)
        {
            // No VOut / RTU payload required for this object.
        }


        /// <summary>
        /// Writes the base header, config count, output link count and trigger count, then one
        /// float per config, one ushort per link and one ushort per trigger. At version 1 the
        /// counts are 6, n and t, followed by 24 bytes of floats. The order must match
        /// DeserializeFromFirmwareBinary.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);

            /* index layout (match FW order):
             * - config valid entries (variable)
             * - number of output links (1 byte)  
             * - number of triggers (1 byte)      
             * - config values (variable size)
             * - output links (size dependent on output link entry count)
             * - triggers (size dependent on trigger entry count)
            */
            List<ConfigIndex> validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)!
                .Cast<ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();
            List<Enum> validTriggers = GetSupportedTriggerIndices();

            // This count must equal the number of floats SerializeConfigValues writes; both use
            // validCfgs.
            writer.Write((byte)validCfgs.Count);
            // A null link list counts as zero.
            writer.Write((byte)(OutputLinks?.Count ?? 0));  
            writer.Write((byte)validTriggers.Count);        

            // Config block (values) 
            SerializeConfigValues(writer, validCfgs);

            // Output links
            foreach (OutPutLink ol in this.OutputLinks)
                writer.Write((ushort)LinkidToFW(ObjectID, ol.OutputLinkID));

            // Triggers
            foreach (Enum trigIdx in validTriggers)
            {
                // Each supported trigger index is resolved to its input and written as a two-byte
                // firmware link id, or as 0 when no source is returned.
                TriggerSource src = GetTriggerSourceByIndex(trigIdx);
                if (src is not null)
                    writer.Write((ushort)LinkidToFW(src.SourceObjectID, src.OutputLinkID));
                else
                    writer.Write((ushort)0);
            }
        }

        /// <summary>
        /// Writes just a count byte and the config floats. Supported returns values in ascending
        /// enum order, matching the full serializer's OrderBy.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            //highest index determines config size
            IReadOnlyList<Enum> validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);

            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Mirrors SerializeToFirmwareBinary. If the config count differs from the version's
        /// supported count, the mismatch is logged and an InvalidOperationException is thrown
        /// before any float is read.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);
            IReadOnlyList<ConfigIndex> validConfigsInOrder = Capability.Supported<ConfigIndex>(ObjectVersion);

            // Read counts
            byte numCfgs = reader.ReadByte();
            byte outputLinks = reader.ReadByte();
            byte numTriggers = reader.ReadByte();

            if (numCfgs != validConfigsInOrder.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {validConfigsInOrder.Count}, but got {numCfgs}. Extra values will be ignored.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {validConfigsInOrder.Count}, but got {numCfgs}. Extra values will be ignored.");
            }

            var cfgValues = new Dictionary<ConfigIndex, float>();

            // The i-th float belongs to the i-th supported ConfigIndex, so at version 1 the fourth
            // float is Flags.
            for (int i = 0; i < numCfgs; i++)
            {
                float value = reader.ReadSingle();

                if (i < validConfigsInOrder.Count)
                {
                    ConfigIndex cfgEnum = validConfigsInOrder[i];
                    cfgValues[cfgEnum] = value;
                }
            }

            // Set properties based on parsed values
            if (cfgValues.TryGetValue(ConfigIndex.MaxRunTimeMs, out float mrv))
                MaxRunTimeMs = (ushort)mrv;

            if (cfgValues.TryGetValue(ConfigIndex.DirectionChangeDeadtimeMs, out float dcdv))
                DirectionChangeDeadtimeMs = (ushort)dcdv;

            // The float goes through byte before the enum cast, so 1.0f becomes RelayOffIsReverse.
            if (cfgValues.TryGetValue(ConfigIndex.RelayPolarity, out float rpv))
                RelayPolarity = (DirectionPolarity)(byte)rpv;

            if (cfgValues.TryGetValue(ConfigIndex.Flags, out float fv))
            {
                // The Flags float is truncated to a byte, and each bit sets one option. For
                // example, 14.0f is 0x0E, which sets InvertCommand, EnableStallDetection and
                // AutoStopOnStall and clears the other two.
                byte flags = (byte)fv;
                AllowReverseWhileRunning = (flags & 0x01) != 0;
                InvertCommand            = (flags & 0x02) != 0;
                EnableStallDetection     = (flags & 0x04) != 0;
                AutoStopOnStall          = (flags & 0x08) != 0;
                ReverseOnStall           = (flags & 0x10) != 0;
            }

            if (cfgValues.TryGetValue(ConfigIndex.StallCurrentThreshold, out float sctv))
                StallCurrentThreshold = sctv;

            if (cfgValues.TryGetValue(ConfigIndex.StallTimeMs, out float stmv))
                StallTimeMs = (ushort)stmv;
            
            
            // Output connections 
            DeserializeOutputLinksFromFirmwareBinary(reader, outputLinks);
            // Trigger ids follow the output link ids, and both counts come from the header bytes.
            DeserializeTriggersFromFirmwareBinary(reader, numTriggers);
        }
        /// <summary>
        /// Emits one float per config in list order, widening integers and the polarity to float. A
        /// ConfigIndex member without a case here writes nothing, leaving the stream shorter than
        /// its count byte states.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (ConfigIndex cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.MaxRunTimeMs:
                        writer.Write((float)MaxRunTimeMs);
                        break;

                    case ConfigIndex.DirectionChangeDeadtimeMs:
                        writer.Write((float)DirectionChangeDeadtimeMs);
                        break;

                    case ConfigIndex.RelayPolarity:
                        writer.Write((float)(byte)RelayPolarity);
                        break;

                    case ConfigIndex.Flags:
                        // Bits 0x01 to 0x10 must stay in step with the decoding in
                        // DeserializeFromFirmwareBinary. For example, InvertCommand plus
                        // AutoStopOnStall gives 0x02 | 0x08 = 0x0A, which is sent as 10.0f.
                        byte flags = 0;
                        if (AllowReverseWhileRunning) flags |= 0x01;
                        if (InvertCommand)            flags |= 0x02;
                        if (EnableStallDetection)     flags |= 0x04;
                        if (AutoStopOnStall)          flags |= 0x08;
                        if (ReverseOnStall)           flags |= 0x10;
                        writer.Write((float)flags);
                        break;

                    case ConfigIndex.StallCurrentThreshold:
                        writer.Write(StallCurrentThreshold);
                        break;

                    case ConfigIndex.StallTimeMs:
                        writer.Write((float)StallTimeMs);
                        break;
                }
            }
        }
        #endregion
    }
}
