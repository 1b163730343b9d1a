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
    /// Lighting object that maps trigger inputs to lamp outputs and packs its settings, output
    /// links and trigger links into the firmware binary layout.
    /// </summary>
    public class objModuleLighting : PDMobjBaseClass
    {



        //Be careful here. The FirmwareRange attribute and the order of these enums are used to pack the firmware
        //packet down.
        //DO NOT remove or change the order of these enums without changing the firmware as well.
        private enum ConfigIndex : byte
        {
            /// <summary>
            /// Each config is written as one float, and its position in the stream comes from its
            /// byte value.
            /// </summary>
            [FirmwareRange(1)]
            AllowCombinedDippedMains = 0,
            [FirmwareRange(1)]
            PassMode = 1,
            [FirmwareRange(1)]
            PassFlashInterval = 2,
            [FirmwareRange(1)]
            PassFlashCount = 3
        }

        //Naming of enums is critical for proper operation.
        //Names can be anything with the exception of the words Input and Output as those get
        //stripped off. (This enables FW to be setup to know when outputs and inputs are being processed).
        //using the Description attribute, applies a default name to the trigger to use when 
        //Serializing to the firmware - Because the user may change the trigger's name, while
        //the FW expects certain names.
        // InputIndex and OutputIndex are critical since they are used and expected in the firmware.
        // Changing them around will break the FW! ADD ONLY - Never remove or reorder.
        private enum TriggerIndex : byte
        {
            /// <summary>
            /// The byte value fixes the slot in the trigger list, while the Description gives the
            /// default name, independent of any name the user sets.
            /// </summary>
            [Description("Single Button Trigger"), FirmwareRange(1)]
            SingleButtonTrigger = 0,
            [Description("Side Light Trigger"), FirmwareRange(1)]
            SideLights = 1,
            [Description("Dipped/Low Beam Trigger"), FirmwareRange(1)]
            DippedBeamTrigger = 2,
            [Description("Main/High Beam Trigger"), FirmwareRange(1)]
            MainBeamTrigger = 3,
            [Description("Pass/Flash Main Trigger"), FirmwareRange(1)]
            PassTrigger = 4,
            [Description("Rear Fog Trigger"), FirmwareRange(1)]
            RearFogTrigger = 5,
            [Description("Front Fog Trigger"), FirmwareRange(1)]
            FrontFogTrigger = 6,
        }

        /// <summary>
        /// The value 2 is not defined, so Fault keeps its value of 3 to match what the unit
        /// reports.
        /// </summary>
        public enum OutputStates
        {
            [Description("Off")]
            Off = 0,
            [Description("Passing")]
            Passing = 1,
            [Description("Fault")]
            Fault = 3
        }

        //Output Value Enums are used to make the UI easier to understand
        //at a glance - but they do not get serialized with the PDM data.
        public enum SimpleOutputStates
        {
            [Description("Off")]
            Off,
            [Description("On")]
            On
        }

        //Naming of enums is critical for proper operation.
        //Names can be anything with the exception of the words Input and Output as those get
        //stripped off. (This enables FW to be setup to know when outputs and inputs are being processed).
        //using the Description attribute, applies a default display name to the output to use when 
        //displayed on the UI and Serializing to the firmware - because the user may change the output's name, while
        //the FW expects certain names.
        // OutputIndex is critical since it is used and expected in the firmware.
        // Changing them around will break the FW! ADD ONLY - Never remove or reorder.
        public enum OutputIndex : byte
        {
            /// <summary>
            /// The byte value of each entry is the OutputLinkID used in the firmware and by the
            /// output properties below.
            /// </summary>
            [Description("Status"), FirmwareRange(1)]
            Status = 0,
            [Description("Left SideLight Out"), FirmwareRange(1)]
            LeftSideLightOut = 1,
            [Description("Right SideLight Out"), FirmwareRange(1)]
            RightSideLightOut = 2,
            [Description("Left Low/Dipped Beam"), FirmwareRange(1)]
            LeftDippedOut = 3,
            [Description("Right Low/Dipped Beam"), FirmwareRange(1)]
            RightDippedOut = 4,
            [Description("Left High/Main Beam"), FirmwareRange(1)]
            LeftMainOut = 5,
            [Description("Right High/Main Beam"), FirmwareRange(1)]
            RightMainOut = 6,
            [Description("Front Fog"), FirmwareRange(1)]
            FrontFogOut = 7,
            [Description("Rear Fog"), FirmwareRange(1)]
            RearFogOut = 8,

        }

        //Modes controlling driving the Pass/Flash Main Beams
        public enum LightingPassMode
        {
            [Description("On While Triggered")]
            OnWhileTriggered,
            [Description("Flash While Triggered")]
            FlashWhileTriggered,
            [Description("Flash Fixed Count")]
            FlashFixedCount
        }
        /// <summary>
        /// ObjectVersion decides which configs and triggers are supported when packing and reading
        /// the firmware binary.
        /// </summary>
        [JsonConstructor]
        public objModuleLighting(int ObjectVersion) : base(ObjectVersion) { }

        //Specifying what type of PDM Object this class represents.
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.ModuleLighting;

        [JsonIgnore]
        protected override string DefaultBaseName => "Lighting";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        // ======== CONFIG  ========
        //These are the input values that get sent to the firmware.
        //Default values are important to setup and to make the UI easier to use.
        #region Config Variables

        private float _passFlashInterval = 0.5f;

        /// <summary>
        /// This is sent to firmware unchanged, as a float in seconds. The default of 0.5 gives one
        /// on/off cycle every half second.
        /// </summary>
        [Category("Pass Settings"), Display(Order = 3)]
        [Description("Time in seconds for a single On/Off flash cycle.")]
        public float PassFlashInterval
        {
            get => _passFlashInterval; // Default value for the interval
            // The change event fires only when the value differs, so assigning the same value
            // during a load raises no notification.
            set { if (!Equals(_passFlashInterval, value)) { _passFlashInterval = value; OnPropertyChanged(nameof(PassFlashInterval)); } }
        }

        private int _passFlashCount = 3;

        [Category("Pass Settings"), Display(Order = 3)]
        [Description("Number of times to flash when configured for fixed count.")]
        public int PassFlashCount
        {
            get => _passFlashCount; // Default fixed count
            // The value is sent to firmware as a float and comes back truncated to int.
            set { if (!Equals(_passFlashCount, value)) { _passFlashCount = value; OnPropertyChanged(nameof(PassFlashCount)); } }
        }

        #endregion

        // ======== TRIGGERS (Inputs) ========
        //Triggers are the inputs to the object. 
        //they follow various rules to behave as desired by the module.
        //Triggers are NOT serialized to the firmware - only linked values are serialized.
        #region Input Variables/Triggers

        [Description("Single Button Trigger")]
        private TriggerSource _singleButtonTrigger = new TriggerSource();
        [Category("Triggering"), Display(Order = 1), Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource SingleButtonTrigger
        {
            get => _singleButtonTrigger;
            set { if (!Equals(_singleButtonTrigger, value)) { _singleButtonTrigger = value; OnPropertyChanged(nameof(SingleButtonTrigger)); } }
        }

        [Description("Side Light Trigger")]
        private TriggerSource _sideLights = new TriggerSource();
        [Category("Triggering"), Display(Order = 1), Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource SideLights
        {
            get => _sideLights;
            set { if (!Equals(_sideLights, value)) { _sideLights = value; OnPropertyChanged(nameof(SideLights)); } }
        }

        [Description("Dipped/Low Beam Trigger")]
        private TriggerSource _dippedBeam = new TriggerSource();
        [Category("Triggering"), Display(Order = 1), Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource DippedBeamTrigger
        {
            get => _dippedBeam;
            set { if (!Equals(_dippedBeam, value)) { _dippedBeam = value; OnPropertyChanged(nameof(DippedBeamTrigger)); } }
        }

        [Description("Main/High Beam Trigger")]
        private TriggerSource _mainBeamTrigger = new TriggerSource();
        [Category("Triggering"), Display(Order = 1), Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource MainBeamTrigger
        {
            get => _mainBeamTrigger;
            set { if (!Equals(_mainBeamTrigger, value)) { _mainBeamTrigger = value; OnPropertyChanged(nameof(MainBeamTrigger)); } }
        }

        [Description("Pass/Flash Main Trigger")]
        private TriggerSource _passTrigger = new TriggerSource();
        [Category("Triggering"), Display(Order = 1), Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource PassTrigger
        {
            get => _passTrigger;
            set { if (!Equals(_passTrigger, value)) { _passTrigger = value; OnPropertyChanged(nameof(PassTrigger)); } }
        }

        [Description("Rear Fog Trigger")]
        private TriggerSource _rearFogTrigger = new TriggerSource();
        [Category("Triggering"), Display(Order = 1), Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource RearFogTrigger
        {
            get => _rearFogTrigger;
            set { if (!Equals(_rearFogTrigger, value)) { _rearFogTrigger = value; OnPropertyChanged(nameof(RearFogTrigger)); } }
        }

        [Description("Front Fog Trigger")]
        private TriggerSource _frontFogTrigger = new TriggerSource();
        [Category("Triggering"), Display(Order = 1), Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource FrontFogTrigger
        {
            get => _frontFogTrigger;
            set { if (!Equals(_frontFogTrigger, value)) { _frontFogTrigger = value; OnPropertyChanged(nameof(FrontFogTrigger)); } }
        }



        #endregion

        // ======== variables linked to Configs and/or triggers ========
        #region Linked Variables

        private bool _allowDippedWithMains;
        /// <summary>
        /// Stored in firmware under ConfigIndex.AllowCombinedDippedMains as 1.0 or 0.0.
        /// </summary>
        [Category("Lighting Settings"), Display(Order = 2), Description("Single Bulb Drive Mode - If this is true, then only the mains or dipped can be on at once (unless passing). Otherwise, mains when commanded will come on and dipped will also remain on.")]
        public bool AllowDippedWithMains
        {
            get => _allowDippedWithMains;
            set { if (!Equals(_allowDippedWithMains, value)) { _allowDippedWithMains = value; OnPropertyChanged(nameof(AllowDippedWithMains)); } }
        }
        private LightingPassMode _passMode;
        /// <summary>
        /// Stored in firmware as the enum ordinal in a float, so reordering LightingPassMode
        /// changes the meaning of stored values.
        /// </summary>
        [Category("Pass Settings"), Display(Order = 3), Description("Determines behavior when Pass Trigger is active.")]
        public LightingPassMode PassMode
        {
            get => _passMode;
            set { if (!Equals(_passMode, value)) { _passMode = value; OnPropertyChanged(nameof(PassMode)); } }
        }
        #endregion

        public override Type GetOutputStatesEnumType()
        {
            return typeof(OutputStates);
        }

        public override string GetObjectTypeAsString()
        {
            return "Lighting";
        }

        protected override string GetLinkValueAsString(OutPutLink link)
        {
            if (link == null)
                return "N/A";

            // Only the low byte of OutputLinkID is used to pick the OutputIndex.
            var index = (OutputIndex)(byte)link.OutputLinkID;
            switch (index)
            {
                case OutputIndex.Status:
                {
                    int value = (int)link.CurrentValue;
                    Type enumType = GetOutputStatesEnumType();

                    // Only 0, 1 and 3 are defined, so a Status value of 2 shows as "Unknown State
                    // (2)". F0 prints the raw float with no decimals.
                    if (Enum.IsDefined(enumType, value))
                        return $"{GetEnumDescription((Enum)Enum.ToObject(enumType, value))} [{link.CurrentValue:F0}]";

                    return $"Unknown State ({value})";
                }

                case OutputIndex.LeftSideLightOut:
                case OutputIndex.RightSideLightOut:
                case OutputIndex.LeftDippedOut:
                case OutputIndex.RightDippedOut:
                case OutputIndex.LeftMainOut:
                case OutputIndex.RightMainOut:
                case OutputIndex.FrontFogOut:
                case OutputIndex.RearFogOut:
                {
                    int value = (int)link.CurrentValue;
                    // Lamp outputs are shown as Off/On. Any value other than 0 or 1 falls through
                    // to the unknown text.
                    Type enumType = typeof(SimpleOutputStates);

                    if (Enum.IsDefined(enumType, value))
                        return $"{GetEnumDescription((Enum)Enum.ToObject(enumType, value))} [{link.CurrentValue:F0}]";

                    return $"Unknown State ({value})";
                }
            }
            

            // IDs that are not listed in OutputIndex are formatted by the base class.
            return base.GetLinkValueAsString(link);
        }

        protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
        {
            if (index is TriggerIndex inf)
            {
                // Any TriggerIndex value not listed here, or a non-TriggerIndex enum, returns
                // null. In the firmware stream that null becomes a zero word.
                return inf switch
                {
                    TriggerIndex.SingleButtonTrigger => SingleButtonTrigger,
                    TriggerIndex.SideLights => SideLights,
                    TriggerIndex.DippedBeamTrigger => DippedBeamTrigger,
                    TriggerIndex.MainBeamTrigger => MainBeamTrigger,
                    TriggerIndex.PassTrigger => PassTrigger,
                    TriggerIndex.FrontFogTrigger => FrontFogTrigger,
                    TriggerIndex.RearFogTrigger => RearFogTrigger,

                    _ => null
                };
            }

            return null;
        }

        /// <summary>
        /// Local Properties to map the OutPutLink Values into a common property name.
        /// Note that they are JsonIgnore, meaning they do not get serialized to the 
        /// json file. Instead, the OutPutLink objects are  serialized and 
        /// output link values are resolved after the load is complete.
        /// </summary>
        [JsonIgnore]
        public float Status => GetOutputValue((int)OutputIndex.Status);
        /// <summary>
        /// Reads the live value by OutputIndex, so each property depends on the enum value staying
        /// the same.
        /// </summary>
        [JsonIgnore]
        public float LeftSideLightOut => GetOutputValue((int)OutputIndex.LeftSideLightOut);
        [JsonIgnore]
        public float RightSideLightOut => GetOutputValue((int)OutputIndex.RightSideLightOut);
        [JsonIgnore]
        public float LeftDippedOut => GetOutputValue((int)OutputIndex.LeftDippedOut);
        [JsonIgnore]
        public float RightDippedOut => GetOutputValue((int)OutputIndex.RightDippedOut);
        [JsonIgnore]
        public float LeftMainOut => GetOutputValue((int)OutputIndex.LeftMainOut);
        [JsonIgnore]
        public float RightMainOut => GetOutputValue((int)OutputIndex.RightMainOut);
        [JsonIgnore]
        public float FrontFogOut => GetOutputValue((int)OutputIndex.FrontFogOut);
        [JsonIgnore]
        public float RearFogOut => GetOutputValue((int)OutputIndex.RearFogOut);

        #region Serialization

        /// <summary>
        /// Method to serialize the PDM Object as binary (for writing to firmware).
        /// Note, this implimentation is a mirror/parallel of how the firmware
        /// writes the object to the PDM - so any changes here need similar changes
        /// in the firmware and versaion control would also be required.
        /// </summary>
        /// <param name="writer"></param>

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Base data comes first in the stream, and the deserializer reads it first in the same
            // way.
            base.SerializeToFirmwareBinary(writer);

            // Configs are sorted by their byte value so that the float values follow ConfigIndex
            // order. The reader maps the i-th float to the i-th supported index, so both sides
            // must use the same order.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                                      .Cast<ConfigIndex>()
                                      .OrderBy(c => (byte)c)
                                      .ToList();
            var validTrigs = GetSupportedTriggerIndices();
            // The header is three single bytes: config count, output link count and trigger count,
            // in that order. Each count is cast to byte, so a count above 255 would wrap.
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTrigs.Count);

            //Write out our Config Items
            SerializeConfigValues(writer, validCfgs);
            
            //Write out our Output Items
            foreach (var link in OutputLinks)
            {
                // Each output link is packed into one UInt16 made of two bytes, a source index and
                // a source ID, so every link takes exactly two bytes.
                writer.Write((UInt16)LinkidToFW(ObjectID, link.OutputLinkID)); //SourceIndex 1 BYTE, SourceID 1 BYTE
            }

            //Write out Trigger Items
            foreach (var trIndex in validTrigs)
            {
                // Triggers are looked up by enum value, so the byte order follows validTrigs and
                // not the order of the properties in this class.
                TriggerSource? tr = GetTriggerSourceByIndex(trIndex);
                if (tr != null)
                {
                    writer.Write((UInt16)LinkidToFW(tr.SourceObjectID, tr.OutputLinkID)); //SourceIndex 1 BYTE, SourceID 1 BYTE 
                }
                else //no valid link found
                {
                    // A zero word marks a trigger with no source. Writing it keeps the number of
                    // trigger words equal to the trigger count already written in the header.
                    writer.Write((UInt16)0x0000);
                }
            }
        }

        /// <summary>
        /// Method to serialize just the config values (no name or triggers/links)
        /// </summary>
        /// <param name="writer"></param>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Writes only the count byte and the config floats, with no base data, output links or
            // triggers. The floats follow the order Capability.Supported returns.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var index in validCfgs)
            {
                switch (index)
                {
                    case ConfigIndex.AllowCombinedDippedMains:
                        // Every config is sent as a 4-byte float. This bool goes out as 1.0 or 0.0
                        // and is read back with a 0.5 threshold.
                        writer.Write(AllowDippedWithMains ? 1.0f : 0.0f);
                        break;
                    case ConfigIndex.PassMode:
                        // The pass mode goes out as its ordinal. For example, FlashFixedCount is
                        // sent as 2.0.
                        writer.Write((float)PassMode);
                        break;
                    case ConfigIndex.PassFlashInterval:
                        writer.Write(PassFlashInterval);
                        break;
                    case ConfigIndex.PassFlashCount:
                        // The count goes out as a float. For example, 3 is sent as 3.0. On
                        // reading, the (int) cast truncates toward zero, so 2.9 becomes 2.
                        writer.Write((float)PassFlashCount);
                        break;
                }
            }

        }

        /// <summary>
        /// USed to reconstruct the object from the firmware binary data.
        /// </summary>
        /// <param name="reader"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // Deserialize base object
            base.DeserializeFromFirmwareBinary(reader);
            // The supported set depends on ObjectVersion, so a binary from a different object
            // version can fail the count check below.
            var supportedConfigIndices = Capability.Supported<ConfigIndex>(ObjectVersion);
            // Read expected counts from firmware
            byte configCount = reader.ReadByte();
            byte outputCount = reader.ReadByte();
            byte triggerCount = reader.ReadByte();

            // Validate config counts
            if (configCount != supportedConfigIndices.Count)
            {
                
                string errorMsg = $"Mismatch in number of configs: Expected {supportedConfigIndices.Count}, but got {configCount}.";
                AppLogger.LogError(errorMsg, nameof(DeserializeFromFirmwareBinary));
                throw new InvalidOperationException(errorMsg);
            }

            // Read config values after validation
            var configValues = new Dictionary<ConfigIndex, float>();
            // Reads exactly configCount floats. The i-th float belongs to the i-th supported
            // index, so this relies on the same ordering the writer uses.
            for (int i = 0; i < configCount; i++)
            {
                var cfgValue = reader.ReadSingle();
                if (i < supportedConfigIndices.Count)
                {
                    var configIndex = supportedConfigIndices[i]; // Ensuring correct enum mapping
                    configValues[configIndex] = cfgValue;
                }
            }
            // Apply deserialized config values to properties
            if (configValues.TryGetValue(ConfigIndex.AllowCombinedDippedMains, out var allowDippedWithMains))
                AllowDippedWithMains = allowDippedWithMains > 0.5f;

            if (configValues.TryGetValue(ConfigIndex.PassMode, out var passMode))
                PassMode = (LightingPassMode)(int)passMode;

            if (configValues.TryGetValue(ConfigIndex.PassFlashInterval, out var flashInterval))
                PassFlashInterval = flashInterval;

            if (configValues.TryGetValue(ConfigIndex.PassFlashCount, out var flashCount))
                PassFlashCount = (int)flashCount;

            // Process Output Links and Triggers
            DeserializeOutputLinksFromFirmwareBinary(reader, outputCount);
            DeserializeTriggersFromFirmwareBinary(reader, triggerCount);

        }

        #endregion
    }
}
