/*
 * Describes a blinker module that can be edited as a set of properties and converted to and from a
 * firmware binary record. Each property setter stores the new value and raises a change
 * notification only when the value differs. SerializeToFirmwareBinary writes the base data first.
 * It then writes three count bytes, the config floats, the output link ids and the trigger link
 * ids. Capability and ObjectVersion decide which config and trigger slots are written.
 * DeserializeFromFirmwareBinary reads the same layout back in the same order and rejects a config
 * count that differs from what the version supports. GetLinkValueAsString uses the nested enums to
 * turn live output values into display labels.
 */
namespace EVLAZA.PDMObjects
{
    using EVLAZA.CustomEditors;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Drawing.Design;
    using System.IO;
    using System.Linq;
    using System.Text.Json.Serialization;

    /// <summary>
    /// The nested enums give the slots of this module. The byte values of OutputIndex and
    /// TriggerIndex are the ids used by GetOutputValue, GetTriggerSourceByIndex and the binary
    /// layout.
    /// </summary>
    public class objModuleBlinker : PDMobjBaseClass
    {
        /// <summary>
        /// Each member's byte value is an output link id. GetLinkValueAsString switches on these
        /// ids, and the read-only value properties further down pass them to GetOutputValue.
        /// </summary>
        public enum OutputIndex : byte
        {
            [Description("Status")]
            [FirmwareRange(1)]
            Status = 0,
            [Description("Left Out")]
            [FirmwareRange(1)]
            LeftOut = 1,
            [Description("Right Out")]
            [FirmwareRange(1)]
            RightOut = 2,
            [Description("Left TellTale")]
            [FirmwareRange(1)]
            LeftOutTellTale = 3,
            [Description("Right TellTale")]
            [FirmwareRange(1)]
            RightOutTellTale = 4,
            [Description("Hazard TellTale")]
            [FirmwareRange(1)]
            HazardOutTellTale = 5,

        }
        /// <summary>
        /// Gives labels for the Status output. GetOutputStatesEnumType returns this type, and
        /// GetLinkValueAsString shows the Description text of the matching member.
        /// </summary>
        public enum OutputStates
        {
            [Description("Off")]
            Off = 0,
            [Description("LeftFlashing")]
            LeftFlashing = 1,
            [Description("RightFlashing")]
            RightFlashing = 2,
            [Description("HazardsFlashing")]
            HazardsFlashing = 3,
            [Description("FastMode")]
            FastModeActive = 4,
            [Description("Fault")]
            Fault = 5,
        }

        /// <summary>
        /// Gives labels for the five on/off outputs. Only 0 and 1 are defined, so any other value
        /// is shown as an unknown state.
        /// </summary>
        public enum SimpleOutputStates
        {
            [Description("Off")]
            Off = 0,
            [Description("On")]
            On = 1,

        }

        /// <summary>
        /// Lists the config slots. Full serialization sorts them by byte value. Deserialization
        /// assigns the i-th float read to the i-th supported entry, so the order of these members
        /// decides which value lands in which property.
        /// </summary>
        private enum ConfigIndex : byte
        {
            [FirmwareRange(1)]
            BlinkTimeOff = 0,
            [FirmwareRange(1)]
            BlinkTimeOn = 1,
            [FirmwareRange(1)]
            FastOnFault = 2,
            [FirmwareRange(1)]
            MinCurrentFault = 3
        }

        /// <summary>
        /// Lists the trigger slots. GetTriggerSourceByIndex maps each member to its property.
        /// BrakeTrg is the only member marked FirmwareRange(2); all the others are marked 1.
        /// </summary>
        private enum TriggerIndex : byte
        {
            [Description("Left Trigger")]
            [FirmwareRange(1)]
            LeftTrg = 0,
            [Description("Right Trigger")]
            [FirmwareRange(1)]
            RightTrg = 1,
            [Description("Hazard Trigger")]
            [FirmwareRange(1)]
            HazardTrg = 2,
            [Description("Left Current Source")]
            [FirmwareRange(1)]
            LeftCurSource = 3,
            [Description("Right Current Source")]
            [FirmwareRange(1)]
            RightCurSource = 4,
            [Description("Brake Trigger")]
            [FirmwareRange(2)]
            BrakeTrg = 5
        }


        /// <summary>
        /// Defaults to false, so the fast-on-fault behaviour is off until it is set.
        /// </summary>
        private bool _fastOnFault;

        [Description("If this is !0 then the 'left' blinker will be active.")]
        private TriggerSource _leftTrg = new TriggerSource();

        [Description("If this is !0 then the 'right' blinker will be active.")]
        private TriggerSource _rightTrg = new TriggerSource();

        [Description("If this is !0 then the 'Hazard' (i.e both left & right) will be active.")]
        private TriggerSource _hazardTrg = new TriggerSource();

        [Description("If this is !0 then the brake output will be active. Used for US-style combined brake/turn lights.")]
        private TriggerSource _brakeTrg = new TriggerSource();

        /// <summary>
        /// The on and off times both start at 0.5, which gives equal on and off periods by default.
        /// </summary>
        private float _blinkTimeOff = 0.5f;

        private float _blinkTimeOn = 0.5f;

        [Description("Current (Amps) of the LEFT Power Output.")]
        private TriggerSource _leftCurSource = new TriggerSource();

        private TriggerSource _rightCurSource = new TriggerSource();
        /// <summary>
        /// Sent to firmware as the MinCurrentFault config value.
        /// </summary>
        private float _typicalLowTriggerAmps = 3.0f; // 3 Amp


        /// <summary>
        /// The ObjectVersion passed to the base decides which config and trigger entries Capability
        /// reports as supported during firmware serialization.
        /// </summary>
        [JsonConstructor]
        public objModuleBlinker(int ObjectVersion) : base(ObjectVersion)
        {
        }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.ModuleBlinker;

        [JsonIgnore]
        protected override string DefaultBaseName => "Blinker";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        [Category("Triggering")]
        [Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource LeftTrigger
        {
            get => _leftTrg;
            set
            {
                // Equals goes through TriggerSource's own equality. Assigning an equal source
                // changes nothing and raises no notification.
                if (!Equals(_leftTrg, value))
                {
                    _leftTrg = value;
                    this.OnPropertyChanged("LeftTrigger");
                }
            }
        }

        [Category("Triggering")]
        [Display(Order = 2)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource RightTrigger
        {
            get => _rightTrg;
            set
            {
                if (!Equals(_rightTrg, value))
                {
                    _rightTrg = value;
                    this.OnPropertyChanged("RightTrigger");
                }
            }
        }

        [Category("Triggering")]
        [Display(Order = 3)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource HazardTrigger
        {
            get => _hazardTrg;
            set
            {
                if (!Equals(_hazardTrg, value))
                {
                    _hazardTrg = value;
                    this.OnPropertyChanged("HazardTrigger");
                }
            }
        }

        [Category("Triggering")]
        [Display(Order = 4)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource BrakeTrigger
        {
            get => _brakeTrg;
            set
            {
                if (!Equals(_brakeTrg, value))
                {
                    _brakeTrg = value;
                    this.OnPropertyChanged("BrakeTrigger");
                }
            }
        }

        [Category("Blinker Settings")]
        [Display(Order = 1)]
        [Description("The time when blinking the outputs will be int he OFF state.")]
        public float BlinkTimeOff
        {
            get => _blinkTimeOff;
            set
            {
                // object.Equals boxes the floats and uses float.Equals, which treats NaN as equal
                // to NaN. Reassigning NaN therefore raises no notification.
                if (!Equals(_blinkTimeOff, value))
                {
                    _blinkTimeOff = value;
                    this.OnPropertyChanged("BlinkTimeOff");
                }
            }
        }

        [Category("Blinker Settings")]
        [Display(Order = 2)]
        [Description("The time when blinking the outputs will be int he ON state.")]
        public float BlinkTimeOn
        {
            get => _blinkTimeOn;
            set
            {
                if (!Equals(_blinkTimeOn, value))
                {
                    _blinkTimeOn = value;
                    this.OnPropertyChanged("BlinkTimeOn");
                }
            }
        }

        [Category("Fast-On-Fault")]
        [Display(Order = 1)]
        [Description("If either of the output channel current are below 'typical min' current, flashing will double.")]
        public bool FastOnFault
        {
            get => _fastOnFault;
            set
            {
                // Setting the current value again is ignored, so no notification is sent.
                if (!Equals(_fastOnFault, value))
                {
                    _fastOnFault = value;
                    this.OnPropertyChanged("FastOnFault");
                }
            }
        }

        [Category("Fast-On-Fault")]
        [Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [Description("Left Current Input")]
        public TriggerSource LeftCurSource
        {
            get => _leftCurSource;
            set
            {
                if (!Equals(_leftCurSource, value))
                {
                    _leftCurSource = value;
                    this.OnPropertyChanged("LeftCurSource");
                }
            }
        }

        [Category("Fast-On-Fault")]
        [Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [Description("Right Current Input")]
        public TriggerSource RightCurSource
        {
            get => _rightCurSource;
            set
            {
                if (!Equals(_rightCurSource, value))
                {
                    _rightCurSource = value;
                    this.OnPropertyChanged("RightCurSource");
                }
            }
        }

        /// <summary>
        /// Written in SerializeConfigValues for the MinCurrentFault slot and restored from that
        /// slot during deserialization.
        /// </summary>
        [Category("Fast-On-Fault")]
        [Display(Order = 1)]
        [Description("Set this to the Current (Amps) of a channel (either LEFT or RIGHT) that below which, we can assume at least one bulb has failed. \n Note this wil llikely  be above the 'open circuit' current minimum of the Power Output settings. \n If the current falls below this whilst on, the flash rate will double, simulating classic failure mode of an indicator bulb.")]
        public float TypicalLowTriggerAmps
        {
            get => _typicalLowTriggerAmps;
            set
            {
                if (!Equals(_typicalLowTriggerAmps, value))
                {
                    _typicalLowTriggerAmps = value;
                    this.OnPropertyChanged("TypicalLowTriggerAmps");
                }
            }
        }

        /// <summary>
        /// GetLinkValueAsString calls this to decode the Status output, so changing the returned
        /// type changes those labels.
        /// </summary>
        public override Type GetOutputStatesEnumType()
        {
            return typeof(OutputStates);
        }

        public override string GetObjectTypeAsString()
        {
            return "Blinker";
        }

        /// <summary>
        /// Builds a label for a link's live value. The value is truncated to an int for the lookup
        /// but formatted with F0, which rounds. Example: Status with 2.7 becomes 2 (RightFlashing)
        /// and prints "RightFlashing [3]". A null link gives "N/A".
        /// </summary>
        protected override string GetLinkValueAsString(OutPutLink link)
        {
            if (link == null) return "N/A";
            switch (link.OutputLinkID)
            {
                case (byte)OutputIndex.Status:
                    {
                        // The (int) cast truncates toward zero, so a value such as 4.9 is looked
                        // up as FastModeActive.
                        int intValue = (int)link.CurrentValue;
                        var enumType = this.GetOutputStatesEnumType();
                        if (Enum.IsDefined(enumType, intValue))
                        {
                            Enum enumValue = (Enum)Enum.ToObject(enumType, intValue);
                            var description = GetEnumDescription(enumValue);
                            return $"{description} [{link.CurrentValue:F0}]";
                        }
                        return $"Unknown State ({intValue})";

                    }
                // All five on/off outputs share SimpleOutputStates. A value of 1 gives "On [1]",
                // and a value of 2 gives "Unknown State (2)".
                case (byte)OutputIndex.LeftOut:
                case (byte)OutputIndex.RightOut:
                case (byte)OutputIndex.LeftOutTellTale:
                case (byte)OutputIndex.RightOutTellTale:
                case (byte)OutputIndex.HazardOutTellTale:
                    {
                        int intValue = (int)link.CurrentValue;
                        var enumType = typeof(SimpleOutputStates);
                        if (Enum.IsDefined(enumType, intValue))
                        {
                            SimpleOutputStates enumValue = (SimpleOutputStates)Enum.ToObject(enumType, intValue);
                            var description = GetEnumDescription(enumValue);
                            return $"{description} [{link.CurrentValue:F0}]";
                        }
                        return $"Unknown State ({intValue})";

                    }

                // Output ids that this switch does not know are passed to the base class to
                // format.
                default:
                    {
                        return base.GetLinkValueAsString(link);
                    }
            }
        }

        /// <summary>
        /// Returns null for any enum that is not a TriggerIndex, such as a ConfigIndex.
        /// Serialization writes 0 for a null source.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            if (index is not TriggerIndex triggerIndex)
            {
                return null;
            }
            return triggerIndex switch
            {
                TriggerIndex.LeftTrg => LeftTrigger,
                TriggerIndex.RightTrg => RightTrigger,
                TriggerIndex.HazardTrg => HazardTrigger,
                TriggerIndex.LeftCurSource => LeftCurSource,
                TriggerIndex.RightCurSource => RightCurSource,
                TriggerIndex.BrakeTrg => BrakeTrigger,
                _ => null,
            };
        }

        /// <summary>
        /// The live values are read by output id through GetOutputValue. They are marked
        /// JsonIgnore, so they are never written to JSON.
        /// </summary>
        [JsonIgnore]
        public float Status => this.GetOutputValue((byte)OutputIndex.Status);

        [JsonIgnore]
        public float LeftOut => this.GetOutputValue((byte)OutputIndex.LeftOut);

        [JsonIgnore]
        public float RightOut => this.GetOutputValue((byte)OutputIndex.RightOut);

        [JsonIgnore]
        public float LeftOutTellTale => this.GetOutputValue((byte)OutputIndex.LeftOutTellTale);

        [JsonIgnore]
        public float RightOutTellTale => this.GetOutputValue((byte)OutputIndex.RightOutTellTale);

        [JsonIgnore]
        public float HazardOutTellTale => this.GetOutputValue((byte)OutputIndex.HazardOutTellTale);

        /// <summary>
        /// The layout is: the base record, then three count bytes (configs, output links,
        /// triggers), then one float per config, then one ushort per output link, then one ushort
        /// per trigger. DeserializeFromFirmwareBinary reads in exactly this order.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);
            // determine number of valid configs and triggers
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();
            // The returned trigger list sets both the trigger count byte and the order in which
            // trigger ids are written.
            var validTriggers = GetSupportedTriggerIndices();
            // serialize values for config, output link and trigger counts
            writer.Write((byte)validCfgs.Count);
            // When OutputLinks is null, the count is written as 0.
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTriggers.Count);
            // serialize config values
            SerializeConfigValues(writer, validCfgs);
            // serialize output links
            foreach (var link in OutputLinks)
            {
                // Each output link is written as a 16-bit id that LinkidToFW builds from this
                // object's ObjectID and the link's id.
                writer.Write((ushort)LinkidToFW(ObjectID, link.OutputLinkID));
            }
            // serialize triggers
            foreach (var trigger in validTriggers)
            {
                // Each trigger is encoded from its source object's id and the output link id of
                // that source.
                var source = GetTriggerSourceByIndex(trigger);
                if (source != null)
                {
                    writer.Write((ushort)LinkidToFW(source.SourceObjectID, source.OutputLinkID));
                }
                else
                {
                    // A trigger slot with no source still takes a ushort of 0, so the reader keeps
                    // its place in the stream.
                    writer.Write((ushort)0);
                }
            }
        }

        /// <summary>
        /// Writes only the config block: a count byte followed by the floats. It takes Capability's
        /// order as returned, without the sort used in full serialization.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            this.SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Every config slot is written as a 4-byte float. Booleans are encoded as 1.0 or 0.0. A
        /// slot not named in the switch writes nothing.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            // serialize config values according to what Capability states are valid for this module version
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.BlinkTimeOff:
                        writer.Write(BlinkTimeOff);
                        break;
                    case ConfigIndex.BlinkTimeOn:
                        writer.Write(BlinkTimeOn);
                        break;
                    case ConfigIndex.FastOnFault:
                        // The reader decodes this value with a 0.5 threshold, so only 1.0 and 0.0
                        // need to be produced here.
                        writer.Write(FastOnFault ? 1.0f : 0.0f);
                        break;
                    case ConfigIndex.MinCurrentFault:
                        writer.Write(TypicalLowTriggerAmps);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the layout written by SerializeToFirmwareBinary. The base record must be consumed
        /// first so the stream is positioned at the count bytes.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);
            // get valid config and trigger counts for current object version
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);
            // The three counts are read in the order they were written: configs, output links,
            // triggers.
            var cfgCount = reader.ReadByte();
            var outputLinkCount = reader.ReadByte();
            var validTriggers = reader.ReadByte();
            // A config count that differs from the version's supported count is logged and then
            // throws. Execution stops here, so no properties are changed and no later data is
            // read.
            if (cfgCount != validCfgs.Count)
            {
                AppLogger.LogError(
                    $"Mismatch in number of configs: Expected {validCfgs.Count}, but got {cfgCount}. Extra values will be ignored.",
                    nameof(DeserializeFromFirmwareBinary));
                throw new InvalidOperationException(
                    $"Mismatch in number of configs: Expected {validCfgs.Count}, but got {cfgCount}. Extra values will be ignored."
                );
            }

            // Store config values in a dictionary with their ConfigIndex for explicit mapping
            var configValues = new Dictionary<ConfigIndex, float>();
            // After the check above, cfgCount equals validCfgs.Count. Every float read is
            // therefore stored under the slot at the same position.
            for (int i = 0; i < cfgCount; i++)
            {
                var value = reader.ReadSingle();
                if (i < validCfgs.Count)
                {
                    var cfgIndex = validCfgs[i];
                    configValues[cfgIndex] = value;
                }
            }

            // The values are assigned through the property setters, so any value that changes
            // raises its change notification.
            if (configValues.TryGetValue(ConfigIndex.BlinkTimeOn, out var blinkOn))
                this.BlinkTimeOn = blinkOn;
            if (configValues.TryGetValue(ConfigIndex.BlinkTimeOff, out var blinkOff))
                this.BlinkTimeOff = blinkOff;
            // Any value above 0.5 counts as true. For example, 1.0 gives true and 0.0 gives false.
            if (configValues.TryGetValue(ConfigIndex.FastOnFault, out var fastOnFault))
                this.FastOnFault = fastOnFault > 0.5f;
            if (configValues.TryGetValue(ConfigIndex.MinCurrentFault, out var minCurrentFault))
                this.TypicalLowTriggerAmps = minCurrentFault;

            // Output links are read before triggers to match the write order. Each block uses the
            // count read at the start.
            DeserializeOutputLinksFromFirmwareBinary(reader, outputLinkCount);
            DeserializeTriggersFromFirmwareBinary(reader, validTriggers);
        }
    }

}
