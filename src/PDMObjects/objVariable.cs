using EVLAZA.Core;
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
    /// <summary>
    /// A value taken from a linked source, or a constant when no source is set, adjusted by an
    /// offset and a multiplier.
    /// </summary>
    public class objVariable : PDMobjBaseClass
    {
        /// <summary>
        /// The enum values fix the order in which config floats are written and read: Offset first,
        /// then Multiplier.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)]  // this is the base firmware range
            Offset = 0,
            [FirmwareRange(1)]  // this is the base firmware range
            Multiplier = 1,
        }

        public enum OutputIndex : byte
        {
            [Description("Value")]
            [FirmwareRange(1)]  // this is the base firmware range
            Value = 0,
        }

        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)]  // this is the base firmware range
            ValueSource = 0,
        }


        /// <summary>
        /// How far to offset the number from the input source (or 0). This can be positive or negative. If you are not using a datasource,
        /// set this a number for it to be the constant value of this variable.
        /// </summary>
        private float _constantOffset = 0.0f;

        /// <summary>
        /// Something to hold the set number (or alt) coming in from a source.
        /// </summary>
        [Description("If the input value is to be obtained from another source, select it here.")]
        private TriggerSource _valueSource = new TriggerSource();

        /// <summary>
        /// The multiplier applied to the result.
        /// </summary>
        private float _multiplier = 1.0f;


        [JsonConstructor]
        public objVariable(int ObjectVersion) : base(ObjectVersion)
        {
        }

        // --- base class abstract members ---
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.Variable;

        [JsonIgnore]
        protected override string DefaultBaseName => "Var";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        // ValueSource property with change notification
        [Category("Data Source")]
        [Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource ValueSource
        {
            get => _valueSource;
            set
            {
                if (!Equals(_valueSource, value))
                {
                    _valueSource = value;
                    OnPropertyChanged("ValueSource");
                }
            }
        }
        [Category("Modifiers")]
        [Display(Order = 1)]
        [Description("How far to offset the number from the input source (or 0). This can be positive or negative. If you are not using a datasource, set this a number for it to be the constant value of this variable.")]
        public float ConstantOffset
        {
            get => _constantOffset;
            set
            {
                if (!Equals(_constantOffset, value))
                {
                    _constantOffset = value;
                    OnPropertyChanged("ConstantOffset");
                }
            }
        }
        [Category("Modifiers")]
        [Display(Order = 1)]
        [Description("How we should multiple the result.")]
        public float Multiplier
        {
            get => _multiplier;
            set
            {
                if (!Equals(_multiplier, value))
                {
                    _multiplier = value;
                    OnPropertyChanged("Multiplier");
                }
            }
        }

        public override string GetObjectTypeAsString()
        {
            return "VAR";
        }

        [JsonIgnore]

        public float curValue
        {
            get { return GetOutputValue(0); }
        }

        /// <summary>
        /// Checks if the ValueSource is broken,the source is unavailable/deleted or can't be identified.
        /// </summary>
        /// <returns>True if no value input has been set, this is to do fallback logic</returns>
        [Browsable(false)]
        public bool IsValueSourceBroken()
        {
            if (ValueSource == null) return true;

            if (ValueSource.SourceObjectID == 0 && ValueSource.OutputLinkID == 0)
            {
                return true;
            }

            var repo = PDMApplicationCoordinator.Instance.Repository;
            var source = repo.GetById(ValueSource.SourceObjectID);
            if (source?.OutputLinks == null) return true;

            var link = source.OutputLinks.FirstOrDefault(l => l.OutputLinkID == ValueSource.OutputLinkID);
            return link == null;
        }

        /// <summary>
        /// Fetches the source object and link that the ValueSource points to.
        /// </summary>
        /// <returns></returns>
        public (PDMobjBaseClass? obj, OutPutLink? link) GetValueSourceObjectAndLink()
        {
            // After the broken check, the repository is queried again, so a failed lookup still
            // returns an empty pair rather than throwing.
            if (IsValueSourceBroken()) return (null, null);

            var repo = PDMApplicationCoordinator.Instance.Repository;
            var source = repo.GetById(ValueSource.SourceObjectID);
            if (source?.OutputLinks == null) return (null, null);

            var link = source.OutputLinks.FirstOrDefault(l => l.OutputLinkID == ValueSource.OutputLinkID);
            return link != null ? (source, link) : (null, null);
        }

        /// <summary>
        /// Gets the TriggerSource this variable uses to basically inform the parent pdm variable what it's source triggers object is.
        /// </summary>
        /// <returns></returns>
        public PDMobjBaseClass? GetMyTriggerObject()
        {
            // The object is returned even when the link id no longer matches one of its outputs;
            // use GetValueSourceObjectAndLink when the link must also resolve.
            if (ValueSource is not null)
            {
                return PDMApplicationCoordinator.Instance.Repository.GetById(ValueSource.SourceObjectID);
            }

            return null;
        }

        /// <summary>
        /// Gets the Trigger Variable and Instance it originates from.
        /// </summary>
        /// <returns></returns>
        public (objCANInputMessage? message, objCANInputVariable? variable) GetCANMessageAndVariable()
        {
            if (ValueSource is null)
                return (null, null);

            int sourceId = ValueSource.SourceObjectID;
            var allMessages = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANInputMessage>();

            foreach (var msg in allMessages)
            {
                var matchingVariable = msg.Variables.FirstOrDefault(v => v.ObjectID == sourceId);
                if (matchingVariable != null)
                    return (msg, matchingVariable);
            }

            return (null, null);
        }

        /// <summary>
        /// Gets the CAN keypad, and it's respective button for this variable.
        /// </summary>
        /// <returns></returns>
        public (objCANKeyPad? keyPad, objCANKeyPadButton? button) GetKeyPadAndButton()
        {
            if (ValueSource is not null)
            {
                // The source counts as a keypad button only when its parent in the repository is a
                // keypad and that keypad lists it among its buttons.
                if (PDMApplicationCoordinator.Instance.Repository.GetParentOf(ValueSource.SourceObjectID) is objCANKeyPad keyPad)
                {
                    var button = keyPad.Buttons?.FirstOrDefault(b => b.ObjectID == ValueSource.SourceObjectID);
                    if (button != null)
                    {
                        return (keyPad, button);
                    }
                }
            }
            return (null, null);
        }

        // --- Helpers ---

        protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
        {
            if (index is not TriggerIndex i) return null;
            return i switch
            {
                TriggerIndex.ValueSource => ValueSource,
                _ => null
            };
        }

        /// <summary>
        /// Record layout: base values, then the config, output and trigger count bytes, then the
        /// config floats, the output link ids and the trigger link ids.
        /// DeserializeFromFirmwareBinary reads this same order.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // calling the base class's VALUES (not serialization) serialization first used for PropertyAccess
            base.SerializeToFirmwareBinary(writer);

            // Use the object’s OBJECT version for capability lookups

            var configIndexes = Capability.Supported(typeof(ConfigIndex), this.ObjectVersion)
                                          .Cast<ConfigIndex>()
                                          .OrderBy(c => (byte)c)
                                          .ToList();

            // this is the number of triggers that are supported by this object (User objects do not have triggers)
            // this method is never expected to return more than one entry.
            // this is the required action of the class at present
            var triggerIndexes = this.GetSupportedTriggerIndices();


            // Counts: 
            writer.Write((byte)configIndexes.Count);
            // When OutputLinks is null the count is written as zero, but the loop below still
            // dereferences the list, so it must be non-null before this call.
            writer.Write((byte)(this.OutputLinks?.Count ?? 0));
            writer.Write((byte)triggerIndexes.Count);    // will be 0 or 1

            // --- CFG payload (values only, no index bytes)
            SerializeConfigValues(writer, configIndexes);

            // --- OUT payload
            foreach (var outputLink in this.OutputLinks!)
            {
                writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(this.ObjectID, outputLink.OutputLinkID));
            }

            // --- TRG payload (exactly one entry, depending on version)
            
            foreach (Enum idx in triggerIndexes)
            {
                var src = GetTriggerSourceByIndex(idx);   // returns the ONE actual TriggerSource
                if (src != null)
                {
                    writer.Write((UInt16)PDMobjBaseClass.LinkidToFW(src.SourceObjectID, src.OutputLinkID));
                }
                else
                {
                    // A zero entry is still written, so the number of TRG entries always matches
                    // the count byte above.
                    writer.Write((UInt16)0);  // Unset or unresolved source
                }
            }
        }

        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var configIndices = Capability.Supported(typeof(ConfigIndex), this.ObjectVersion);
            writer.Write((byte)configIndices.Count);
            SerializeConfigValues(writer, configIndices.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Writes only the floats, with no index bytes, so the reader maps the values to configs by
        /// position; validCfgs must therefore be sorted in enum order.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var cfgIndex in validCfgs)
            {
                switch (cfgIndex)
                {
                    case ConfigIndex.Offset:
                        writer.Write(ConstantOffset);
                        break;

                    case ConfigIndex.Multiplier:
                        writer.Write(Multiplier);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the layout written by SerializeToFirmwareBinary. An unexpected config count throws
        /// before any property is changed.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            var configIndices = Capability.Supported<ConfigIndex>(this.ObjectVersion);
            byte count = reader.ReadByte();
            byte expectedOutputs = reader.ReadByte();
            byte expectedTriggers = reader.ReadByte();

            // A count that differs from the version's capability list makes the remaining field
            // positions unreliable, so the read stops here.
            if (count != configIndices.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {configIndices.Count}, but got {count}. Extra values will be ignored.", nameof(DeserializeFromFirmwareBinary));
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {configIndices.Count}, but got {count}. Extra values will be ignored.");
            }

            Dictionary<ConfigIndex, float> values = new();

            for (int i = 0; i < count; i++)
            {
                float value = reader.ReadSingle();

                // Any extra values are ignored, so we only process them if we have enough indices
                // to match the versioning of this object.

                // If we have more values than GetCapabilities provides, we ignore the extra ones.
                if (i < configIndices.Count)
                {
                    ConfigIndex cfg = configIndices[i];
                    values[cfg] = value;
                }
            }

            // Apply values based on version-safe enums
            if (values.TryGetValue(ConfigIndex.Offset, out var offsetVal))
                ConstantOffset = offsetVal;

            // A config the version does not support keeps its current value instead of being
            // reset.
            if (values.TryGetValue(ConfigIndex.Multiplier, out var multiplierVal))
                Multiplier = multiplierVal;

            // Fill OutputLinks without allocating the list yourself
            DeserializeOutputLinksFromFirmwareBinary(reader, expectedOutputs);

            // Fill the TriggerSource without allocating the list yourself
            DeserializeTriggersFromFirmwareBinary(reader, expectedTriggers);
        }
    }
}
