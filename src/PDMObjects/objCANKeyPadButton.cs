/*
 * Models one CAN keypad button for the PDM editor: its button type, number, icon, count of ON
 * states, LED colour per state and the trigger source that drives each LED state. Property setters
 * notify listeners only on a real change, and those same properties feed display, UI testing and
 * firmware serialization. SerializeToFirmwareBinary and DeserializeFromFirmwareBinary must stay in
 * step: base data, a three-byte header of config, link and trigger counts, configs as floats,
 * links and triggers as ushorts, then one trailing byte. LED colours travel as R, G, B floats and
 * are rebuilt into the nearest enum colour on read.
 */
using EVLAZA.CustomEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Represents a CAN Keypad Button object for the PDM system.
    /// </summary>
    public class objCANKeyPadButton : PDMobjBaseClass
    {
        /// <summary>
        /// Written to firmware as a float of its underlying value (Momentary 0, Latching 1,
        /// StateBased 2) and read back through Convert.ToInt32.
        /// </summary>
        public enum eCANButtonType { Momentary, Latching, StateBased }

        private eCANButtonType _buttonType = eCANButtonType.Momentary;

        private int _buttonNumber = 1;

        private int _buttonIcon = 0;

        /// <summary>
        /// Count of ON states besides state 0. The NumStates setter and the firmware reader both
        /// clamp it to 1-3, and UITesting_IncreaseState uses it as the highest ON state before the
        /// fault step.
        /// </summary>
        private int _states = 1;

        private bool _extSrcLEDFeedback = false;

        private bool _holdToReset = false;

        // LED Color 
        public enum KeypadLEDColor
        {
            /// <summary>
            /// The numbers here are only enum values. Both GetDrawingColor and GetRGBComponents map
            /// each member explicitly, so adding a member needs a case in both, and also in
            /// ResolveColorFromRGB if it must survive a firmware round trip.
            /// </summary>
            [Description("Off")] Off = 0,
            [Description("Red")] Red = 1,
            [Description("Green")] Green = 2,
            [Description("Blue")] Blue = 3,
            [Description("Yellow")] Yellow = 4,
            [Description("Cyan")] Cyan = 5,
            [Description("Magenta")] Magenta = 6,
            [Description("White")] White = 7
        }

        /// <summary>
        /// Default colours: Off for state 0, then Green, Yellow and Red for states 1-3, and Red for
        /// fault.
        /// </summary>
        private KeypadLEDColor _ledColorOff = KeypadLEDColor.Off;

        private KeypadLEDColor _ledColorState1 = KeypadLEDColor.Green;

        private KeypadLEDColor _ledColorState2 = KeypadLEDColor.Yellow;

        private KeypadLEDColor _ledColorState3 = KeypadLEDColor.Red;

        private KeypadLEDColor _ledColorFault = KeypadLEDColor.Red;

        /// <summary>
        /// Each LED condition starts as its own new TriggerSource instance. These five are returned
        /// by GetTriggerSourceByIndex and written as trigger links during serialization.
        /// </summary>
        [Description("LED Condition (Off State)")]
        private TriggerSource _ledConditionOff = new TriggerSource();

        [Description("LED Condition (State 1)")]
        private TriggerSource _ledConditionState1 = new TriggerSource();

        [Description("LED Condition (State 2)")]
        private TriggerSource _ledConditionState2 = new TriggerSource();

        [Description("LED Condition (State 3)")]
        private TriggerSource _ledConditionState3 = new TriggerSource();

        [Description("LED Condition (Fault State)")]
        private TriggerSource _ledConditionFault = new TriggerSource();

        /// <summary>
        /// Step of the UI test cycle: 0 is off, 1-3 are ON states, and 4 is the fault step set by
        /// UITesting_IncreaseState.
        /// </summary>
        [Category("UI Testing State")]
        [Description("Current Testing State of the Button")]
        [ReadOnly(true)]
        public int _currentUITestingState = 0;

        [Category("Real-Time Data")]
        [Description("Current State of the Button")]
        [ReadOnly(true)]
        public int _currentState = 0;

        [Category("Real-Time Data")]
        [Description("On Time (ms)")]
        [ReadOnly(true)]
        public int _onTime = 0;

        [Category("Real-Time Data")]
        [Description("Off Time (ms)")]
        [ReadOnly(true)]
        public int _offTime = 0;

        /// <summary>
        /// Computed from the class rather than stored, so it is excluded from JSON.
        /// </summary>
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.CANKeyPadButton;

        [JsonIgnore]
        protected override string DefaultBaseName => "KPBtn";

        // Properties
        [Category("Button Settings")]
        [Description("Button Type")]
        public eCANButtonType ButtonType
        {
            get => _buttonType;
            set
            {
                // The same guard is used in every setter below: assign and raise OnPropertyChanged
                // only when the value actually differs, so re-setting an equal value sends no
                // notification.
                if (_buttonType != value)
                {
                    _buttonType = value;
                    OnPropertyChanged(nameof(ButtonType));
                }
            }
        }

        [Category("Button Settings")]
        [Description("The number of the button on the keypad")]
        public int ButtonNumber
        {
            get => _buttonNumber;
            set
            {
                if (_buttonNumber != value)
                {
                    _buttonNumber = value;
                    OnPropertyChanged(nameof(ButtonNumber));
                }
            }
        }

        [Category("Button Settings")]
        [Description("The Icon code of the button on the keypad")]
        public int ButtonIcon
        {
            get => _buttonIcon;
            set
            {
                if (_buttonIcon != value)
                {
                    _buttonIcon = value;
                    OnPropertyChanged(nameof(ButtonIcon));
                }
            }
        }

        [Category("Button Settings")]
        [Description("Possible ON States count (1-3). Thisis how many states it can be in (besides 0=OFF). Most On/Off buttonswould have 1 ON State for example (0=OFF, 1=ON)")]
        public int NumStates
        {
            get => _states;
            set
            {
                // The comparison runs on the raw value and the clamp only after it. For example,
                // with _states at 3, setting 5 stores 3 again and still raises the notification.
                // Setting 0 stores 1.
                if (_states != value)
                {
                    _states = Math.Clamp(value, 1, 3);
                    OnPropertyChanged(nameof(NumStates));
                }
            }
        }

        [Category("Button Settings")]
        [Description("Use external source for button light.")]
        public bool ExtSrcLEDFeedback
        {
            get => _extSrcLEDFeedback;
            set 
            { 
                if (_extSrcLEDFeedback != value)
                {
                    _extSrcLEDFeedback = value;
                    OnPropertyChanged(nameof(ExtSrcLEDFeedback));
                }
            }
        }

        [Category("Button Settings")]
        [Description("When held, the button will reset to State 0.")]
        public bool HoldToReset
        {
            get => _holdToReset;
            set 
            { 
                if (_holdToReset != value)
                {
                    _holdToReset = value;
                    OnPropertyChanged(nameof(HoldToReset));
                }
            }
        }

        [Category("Button Settings")]
        [Description("LED Color (State 0 (OFF))")]
        public KeypadLEDColor LEDColorOff
        {
            get => _ledColorOff;
            set
            {
                if (_ledColorOff != value)
                {
                    _ledColorOff = value;
                    OnPropertyChanged(nameof(LEDColorOff));
                }
            }
        }

        [Category("Button Settings")]
        [Description("LED Color (State 1 (ON))")]
        public KeypadLEDColor LEDColorState1
        {
            get => _ledColorState1;
            set
            {
                if (_ledColorState1 != value)
                {
                    _ledColorState1 = value;
                    OnPropertyChanged(nameof(LEDColorState1));
                }
            }
        }

        [Category("Button Settings")]
        [Description("LED Color (State 2)")]
        public KeypadLEDColor LEDColorState2
        {
            get => _ledColorState2;
            set
            {
                if (_ledColorState2 != value)
                {
                    _ledColorState2 = value;
                    OnPropertyChanged(nameof(LEDColorState2));
                }
            }
        }

        [Category("Button Settings")]
        [Description("LED Color (State 3)")]
        public KeypadLEDColor LEDColorState3
        {
            get => _ledColorState3;
            set
            {
                if (_ledColorState3 != value)
                {
                    _ledColorState3 = value;
                    OnPropertyChanged(nameof(LEDColorState3));
                }
            }
        }

        [Category("Button Settings")]
        [Description("LED Color (Fault State)")]
        public KeypadLEDColor LEDColorFault
        {
            get => _ledColorFault;
            set
            {
                if (_ledColorFault != value)
                {
                    _ledColorFault = value;
                    OnPropertyChanged(nameof(LEDColorFault));
                }
            }
        }

        /// <summary>
        /// The five LED condition properties use PDMObjectsSelectorEditor in the property grid to
        /// choose a source. Their order matches TriggerIndex.
        /// </summary>
        [Category("Button Settings")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource LEDConditionOff
        {
            get => _ledConditionOff;
            set
            {
                if (_ledConditionOff != value)
                {
                    _ledConditionOff = value;
                    OnPropertyChanged(nameof(LEDConditionOff));
                }
            }
        }

        [Category("Button Settings")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource LEDConditionState1
        {
            get => _ledConditionState1;
            set
            {
                if (_ledConditionState1 != value)
                {
                    _ledConditionState1 = value;
                    OnPropertyChanged(nameof(LEDConditionState1));
                }
            }
        }

        [Category("Button Settings")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource LEDConditionState2
        {
            get => _ledConditionState2;
            set
            {
                if (_ledConditionState2 != value)
                {
                    _ledConditionState2 = value;
                    OnPropertyChanged(nameof(LEDConditionState2));
                }
            }
        }

        [Category("Button Settings")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource LEDConditionState3
        {
            get => _ledConditionState3;
            set
            {
                if (_ledConditionState3 != value)
                {
                    _ledConditionState3 = value;
                    OnPropertyChanged(nameof(LEDConditionState3));
                }
            }
        }

        [Category("Button Settings")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource LEDConditionFault
        {
            get => _ledConditionFault;
            set
            {
                if (_ledConditionFault != value)
                {
                    _ledConditionFault = value;
                    OnPropertyChanged(nameof(LEDConditionFault));
                }
            }
        }

        /// <summary>
        /// The version passed here becomes ObjectVersion. The serialization methods give it to
        /// Capability.Supported to decide which ConfigIndex entries are written or expected.
        /// </summary>
        public objCANKeyPadButton(int objectVersion) : base(objectVersion)
        {

        }

        /// <summary>
        /// Instance wrapper over the static GetDrawingColor, for callers holding a button.
        /// </summary>
        public Color ToColor(KeypadLEDColor color)
        {
            return GetDrawingColor(color);
        }

        #region UI Display Override

        /// <summary>
        /// Gets the drawing color for the given LED color enum.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static Color GetDrawingColor(KeypadLEDColor c)
        {
            // Screen colours only. Off draws as dark grey (50,50,50), while an undefined value
            // draws as Black. Green uses Color.Lime, which is full-intensity green, not the darker
            // Color.Green.
            return c switch
            {
                KeypadLEDColor.Off => Color.FromArgb(50, 50, 50),
                KeypadLEDColor.Red => Color.Red,
                KeypadLEDColor.Green => Color.Lime,
                KeypadLEDColor.Blue => Color.Blue,
                KeypadLEDColor.Yellow => Color.Yellow,
                KeypadLEDColor.Cyan => Color.Cyan,
                KeypadLEDColor.Magenta => Color.Magenta,
                KeypadLEDColor.White => Color.White,
                _ => Color.Black
            };
        }

        /// <summary>
        /// Gets the RGB components for a given LED Color enum
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static (float R, float G, float B) GetRGBComponents(KeypadLEDColor c)
        {
            // Each channel is either 0 or 255, returned as floats because they are written
            // straight to firmware with BinaryWriter.Write(float). Off and any undefined value
            // give (0,0,0). ResolveColorFromRGB reverses this mapping exactly for all eight
            // members.
            return c switch
            {
                // Base Colors (100% Intensity)
                KeypadLEDColor.Red => (255, 0, 0),
                KeypadLEDColor.Green => (0, 255, 0),
                KeypadLEDColor.Blue => (0, 0, 255),

                // Pairwise Combinations
                KeypadLEDColor.Yellow => (255, 255, 0), // Red + Green
                KeypadLEDColor.Cyan => (0, 255, 255), // Green + Blue
                KeypadLEDColor.Magenta => (255, 0, 255), // Red + Blue

                // All-On
                KeypadLEDColor.White => (255, 255, 255), // Red + Green + Blue

                // Off
                _ => (0, 0, 0)
            };
        }

        // Override the base method to return a user-friendly string for the object type
        public override string GetObjectTypeAsString()
        {
            return "KeyPad Button";
        }

        #endregion

        #region Links & Triggers

        /// <summary>
        /// Byte IDs of the values this button exposes as outputs. ButState carries the state
        /// number, and InState0-InState3 carry an OutputStates value.
        /// </summary>
        public enum OutputIndex : byte
        {
            [Description("Button State"), FirmwareRange(1)] ButState = 0,
            [Description("In State 0 (off)"), FirmwareRange(1)] InState0 = 1,
            [Description("In State 1 (on)"), FirmwareRange(1)] InState1 = 2,
            [Description("In State 2"), FirmwareRange(1)] InState2 = 3,
            [Description("In State 3"), FirmwareRange(1)] InState3 = 4
        }

        /// <summary>
        /// Two-valued state set reported by GetOutputStatesEnumType and used to label the InState
        /// outputs.
        /// </summary>
        public enum OutputStates
        {
            [Description("Inactive")] Inactive = 0,
            [Description("Active")] Active = 1
        }

        /// <summary>
        /// Live values read through GetOutputValue by output index, so they are not serialized to
        /// JSON.
        /// </summary>
        [JsonIgnore] public float ButState => GetOutputValue((byte)OutputIndex.ButState);
        [JsonIgnore] public float InState0 => GetOutputValue((byte)OutputIndex.InState0);
        [JsonIgnore] public float InState1 => GetOutputValue((byte)OutputIndex.InState1);
        [JsonIgnore] public float InState2 => GetOutputValue((byte)OutputIndex.InState2);
        [JsonIgnore] public float InState3 => GetOutputValue((byte)OutputIndex.InState3);

        public override Type GetOutputStatesEnumType() => typeof(OutputStates);

        protected override string GetLinkValueAsString(OutPutLink link)
        {
            // A missing link is shown as "N/A" rather than throwing.
            if (link == null) return "N/A";

            // The link ID is cast directly to OutputIndex. IDs outside 0-4 fall through to the
            // default branch and the base formatting.
            var index = (OutputIndex)link.OutputLinkID;

            switch (index)
            {
                case OutputIndex.InState0:
                case OutputIndex.InState1:
                case OutputIndex.InState2:
                case OutputIndex.InState3:
                    // The value is cast to int and matched against OutputStates. For example, 1
                    // gives "Active [1]", 0 gives "Inactive [0]", and 2 is not defined, so it
                    // gives "Unknown State (2)".
                    int stateVal = (int)link.CurrentValue;
                    Type stateEnum = GetOutputStatesEnumType();
                    if (Enum.IsDefined(stateEnum, stateVal))
                    {
                        return $"{GetEnumDescription((Enum)Enum.ToObject(stateEnum, stateVal))} [{link.CurrentValue:F0}]";
                    }
                    return $"Unknown State ({stateVal})";
                // The button state is shown as a plain number with no decimals, for example 3
                // becomes "3".
                case OutputIndex.ButState:
                    return link.CurrentValue.ToString("F0");
                default:
                    return base.GetLinkValueAsString(link);
            }
        }

        #endregion

        #region UI Testing Methods

        /// <summary>
        /// Steps through the test cycle each call. With _states at 2 the sequence is 0, 1, 2, 4, 0.
        /// With 3 it is 0, 1, 2, 3, 4, 0. A value above the ON range, such as the fault step, wraps
        /// to 0.
        /// </summary>
        public void UITesting_IncreaseState()
        {
            int maxStates = _states; // max ON States
            // 4 matches the fault case in GetCurrentTestingStateColor and GetRTCurrentStateColor.
            int faultState = 4;

            if (_currentUITestingState < maxStates)
            {
                _currentUITestingState++;
            }
            else if (_currentUITestingState == maxStates)
            {
                _currentUITestingState = faultState;
            }
            else
            {
                _currentUITestingState = 0;
            }
        }

        /// <summary>
        /// Maps the test step to its configured LED colour. Any value outside 0-4 draws Black.
        /// </summary>
        public Color GetCurrentTestingStateColor()
        {
            return _currentUITestingState switch
            {
                0 => GetDrawingColor(LEDColorOff),
                1 => GetDrawingColor(LEDColorState1),
                2 => GetDrawingColor(LEDColorState2),
                3 => GetDrawingColor(LEDColorState3),
                4 => GetDrawingColor(LEDColorFault), // fault state
                _ => Color.Black
            };
        }

        #endregion


        #region Real-Time Data Display

        /// <summary>
        /// ButState is a float, so only exact values 0-4 match. A fractional value such as 1.5 or
        /// anything above 4 draws Black.
        /// </summary>
        public Color GetRTCurrentStateColor()
        {
            return ButState switch
            {
                0 => GetDrawingColor(LEDColorOff),
                1 => GetDrawingColor(LEDColorState1),
                2 => GetDrawingColor(LEDColorState2),
                3 => GetDrawingColor(LEDColorState3),
                4 => GetDrawingColor(LEDColorFault), // fault state
                _ => Color.Black
            };
        }

        #endregion


        #region Triggers & Links
        /// <summary>
        /// Trigger slots in firmware order. Each value maps to one LED condition in
        /// GetTriggerSourceByIndex.
        /// </summary>
        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)] LEDConditionOff = 0,
            [FirmwareRange(1)] LEDConditionState1 = 1,
            [FirmwareRange(1)] LEDConditionState2 = 2,
            [FirmwareRange(1)] LEDConditionState3 = 3,
            [FirmwareRange(1)] LEDConditionFault = 4,
        }

        // Implement Base Method to return TriggerSource by Index
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            // An index of any other enum type yields null, as does an undefined TriggerIndex
            // value.
            if (index is not TriggerIndex tIndex)
                return null;

            return tIndex switch
            {
                TriggerIndex.LEDConditionOff => LEDConditionOff,
                TriggerIndex.LEDConditionState1 => LEDConditionState1,
                TriggerIndex.LEDConditionState2 => LEDConditionState2,
                TriggerIndex.LEDConditionState3 => LEDConditionState3,
                TriggerIndex.LEDConditionFault => LEDConditionFault,
                _ => null
            };
        }

        #endregion

        #region Firmware Serialization

        // Configuration indices for the firmware protocol
        public enum ConfigIndex : byte
        {
            /// <summary>
            /// One float per entry in the firmware config block: five settings, then R, G, B for
            /// each of the five LED colours, then the external-feedback flag, for 21 entries (0-20)
            /// in all.
            /// </summary>
            [FirmwareRange(1)] Type = 0,
            [FirmwareRange(1)] Number = 1, 
            [FirmwareRange(1)] Icon = 2,
            [FirmwareRange(1)] NumStates = 3,
            [FirmwareRange(1)] HoldToReset = 4,

            // LED Colors (R, G, B for each state)
            [FirmwareRange(1)] LEDColorOffR = 5, [FirmwareRange(1)] LEDColorOffG = 6, [FirmwareRange(1)] LEDColorOffB = 7,
            [FirmwareRange(1)] LEDColorState1R = 8, [FirmwareRange(1)] LEDColorState1G = 9, [FirmwareRange(1)] LEDColorState1B = 10,
            [FirmwareRange(1)] LEDColorState2R = 11, [FirmwareRange(1)] LEDColorState2G = 12, [FirmwareRange(1)] LEDColorState2B = 13,
            [FirmwareRange(1)] LEDColorState3R = 14, [FirmwareRange(1)] LEDColorState3G = 15, [FirmwareRange(1)] LEDColorState3B = 16,
            [FirmwareRange(1)] LEDColorStateFaultR = 17, [FirmwareRange(1)] LEDColorStateFaultG = 18, [FirmwareRange(1)] LEDColorStateFaultB = 19,
            [FirmwareRange(1)] ExternalSourceForLEDFeedback = 20

        }

        // Custom serialization for firmware 
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // The base data comes first, and DeserializeFromFirmwareBinary reads it back first in
            // the same way.
            base.SerializeToFirmwareBinary(writer);

            // Identify which configs and links are supported by the target firmware version
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion).OrderBy(c => (byte)c).ToList();
            var validTriggers = GetSupportedTriggerIndices();

            // HEADER
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTriggers.Count);

            // PAYLOAD 1: Configs (Hardware Settings)
            SerializeConfigValues(writer, validCfgs);

            // PAYLOAD 2: Links (Output Connections)
            foreach (var link in OutputLinks)
            {
                // Each output link is encoded as the ushort produced by LinkidToFW from this
                // object's ID and the link ID.
                writer.Write((ushort)LinkidToFW(ObjectID, link.OutputLinkID));
            }

            // PAYLOAD 3: Triggers (Input Connections)
            foreach (var t in validTriggers)
            {
                // A null source is written as 0, so exactly one ushort is emitted per supported
                // trigger and the count in the header stays true.
                var source = GetTriggerSourceByIndex(t);
                if (source != null)
                    writer.Write((ushort)LinkidToFW(source.SourceObjectID, source.OutputLinkID));
                else
                    writer.Write((ushort)0); // Dummy/Null link
            }

            // Trailing zero byte. The reader consumes and discards one byte at the same point.
            writer.Write((byte)0);
        }

        /// <summary>
        /// The colour components are computed once before the loop. Then one 4-byte float is
        /// written per index, in list order. Every ConfigIndex member has a case, so each listed
        /// index produces exactly one float.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            var cOff = GetRGBComponents(LEDColorOff);
            var cS1 = GetRGBComponents(LEDColorState1);
            var cS2 = GetRGBComponents(LEDColorState2);
            var cS3 = GetRGBComponents(LEDColorState3);
            var cFault = GetRGBComponents(LEDColorFault);

            foreach (var cfgIdx in validCfgs)
            {
                switch (cfgIdx)
                {
                    // Enum and int settings become floats of their numeric value, for example
                    // Latching is written as 1f.
                    case ConfigIndex.Type: writer.Write((float)ButtonType); break;
                    case ConfigIndex.Number: writer.Write((float)ButtonNumber); break;
                    case ConfigIndex.Icon: writer.Write((float)ButtonIcon); break;
                    case ConfigIndex.NumStates: writer.Write((float)NumStates); break;
                    // Flags are encoded as 1f or 0f. The reader treats anything above 0.5 as true.
                    case ConfigIndex.HoldToReset: writer.Write(HoldToReset ? 1f : 0f); break;

                    case ConfigIndex.LEDColorOffR: writer.Write(cOff.R); break;
                    case ConfigIndex.LEDColorOffG: writer.Write(cOff.G); break;
                    case ConfigIndex.LEDColorOffB: writer.Write(cOff.B); break;

                    case ConfigIndex.LEDColorState1R: writer.Write(cS1.R); break;
                    case ConfigIndex.LEDColorState1G: writer.Write(cS1.G); break;
                    case ConfigIndex.LEDColorState1B: writer.Write(cS1.B); break;

                    case ConfigIndex.LEDColorState2R: writer.Write(cS2.R); break;
                    case ConfigIndex.LEDColorState2G: writer.Write(cS2.G); break;
                    case ConfigIndex.LEDColorState2B: writer.Write(cS2.B); break;

                    case ConfigIndex.LEDColorState3R: writer.Write(cS3.R); break;
                    case ConfigIndex.LEDColorState3G: writer.Write(cS3.G); break;
                    case ConfigIndex.LEDColorState3B: writer.Write(cS3.B); break;

                    case ConfigIndex.LEDColorStateFaultR: writer.Write(cFault.R); break;
                    case ConfigIndex.LEDColorStateFaultG: writer.Write(cFault.G); break;
                    case ConfigIndex.LEDColorStateFaultB: writer.Write(cFault.B); break;
                    case ConfigIndex.ExternalSourceForLEDFeedback: writer.Write(ExtSrcLEDFeedback ? 1f : 0f); break;
                }
            }
        }

        /// <summary>
        /// Config-only block: a count byte, then the values in the order Capability.Supported
        /// returns them, with no header for links or triggers and no trailing byte.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var allCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);
            writer.Write((byte)allCfgs.Count);
            SerializeConfigValues(writer, allCfgs.ToList());
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // Must mirror SerializeToFirmwareBinary step for step, starting with the base data.
            base.DeserializeFromFirmwareBinary(reader);

            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            // The three header bytes written by the serializer: configs, links, triggers.
            byte cfgCount = reader.ReadByte(); // Read Count from FW
            byte linkCount = reader.ReadByte(); // Read Link Count from FW
            byte trigCount = reader.ReadByte(); // Read Trigger Count from FW

            // The check happens before any float is read, so on a count mismatch nothing is
            // changed and the reader stays just past the header.
            if (cfgCount != validCfgs.Count)
                throw new InvalidOperationException($"Mismatch in number of configs.");

            // We store values in a temp dictionary to resolve the LED Colors
            var readCfgs = new Dictionary<ConfigIndex, float>();

            // The i-th float is paired with the i-th entry of the supported list. After the count
            // check the bound test always holds.
            for (int i = 0; i < cfgCount; i++)
            {
                float val = reader.ReadSingle();
                if (i < validCfgs.Count)
                    readCfgs[validCfgs[i]] = val;
            }

            // Apply Standard Settings (Integers/Booleans)
            if (readCfgs.TryGetValue(ConfigIndex.Type, out var tVal)) ButtonType = (eCANButtonType)Convert.ToInt32(tVal);
            // Convert.ToInt32 rounds to the nearest integer, for example 2.6 gives 3 and 2.4 gives
            // 2.
            if (readCfgs.TryGetValue(ConfigIndex.Number, out var numVal)) ButtonNumber = Convert.ToInt32(numVal);
            if (readCfgs.TryGetValue(ConfigIndex.Icon, out var iconVal)) ButtonIcon = Convert.ToInt32(iconVal);
            // Clamped first and then truncated by the cast, so 2.7 becomes 2 and 7 becomes 3.
            if (readCfgs.TryGetValue(ConfigIndex.NumStates, out var statesVal)) NumStates = (int)Math.Clamp(statesVal, 1, 3);
            if (readCfgs.TryGetValue(ConfigIndex.HoldToReset, out var hVal)) HoldToReset = hVal > 0.5f;
            if (readCfgs.TryGetValue(ConfigIndex.ExternalSourceForLEDFeedback, out var extVal)) ExtSrcLEDFeedback = extVal > 0.5f;

            // Resolve LED Colors from RGB floats
            LEDColorOff = ResolveColorFromRGB(readCfgs, ConfigIndex.LEDColorOffR, ConfigIndex.LEDColorOffG, ConfigIndex.LEDColorOffB);
            LEDColorState1 = ResolveColorFromRGB(readCfgs, ConfigIndex.LEDColorState1R, ConfigIndex.LEDColorState1G, ConfigIndex.LEDColorState1B);
            LEDColorState2 = ResolveColorFromRGB(readCfgs, ConfigIndex.LEDColorState2R, ConfigIndex.LEDColorState2G, ConfigIndex.LEDColorState2B);
            LEDColorState3 = ResolveColorFromRGB(readCfgs, ConfigIndex.LEDColorState3R, ConfigIndex.LEDColorState3G, ConfigIndex.LEDColorState3B);
            LEDColorFault = ResolveColorFromRGB(readCfgs, ConfigIndex.LEDColorStateFaultR, ConfigIndex.LEDColorStateFaultG, ConfigIndex.LEDColorStateFaultB);

            // The counts come from the header just read. The links must be consumed before the
            // triggers because they were written in that order.
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            DeserializeTriggersFromFirmwareBinary(reader, trigCount);

            // Discards the trailing byte written by the serializer.
            reader.ReadByte();
        }

        /// <summary>
        /// A channel counts as lit only when present and strictly above 128. For example, (255, 0,
        /// 255) gives Magenta, and a value of exactly 128 counts as off.
        /// </summary>
        private KeypadLEDColor ResolveColorFromRGB(Dictionary<ConfigIndex, float> cfgs, ConfigIndex rIdx, ConfigIndex gIdx, ConfigIndex bIdx)
        {
            bool r = cfgs.TryGetValue(rIdx, out var rVal) && rVal > 128;
            bool g = cfgs.TryGetValue(gIdx, out var gVal) && gVal > 128;
            bool b = cfgs.TryGetValue(bIdx, out var bVal) && bVal > 128;

            // Combinations are tested before single channels. Otherwise White or Yellow would stop
            // early at Red.
            if (r && g && b) return KeypadLEDColor.White;
            if (r && g) return KeypadLEDColor.Yellow;
            if (g && b) return KeypadLEDColor.Cyan;
            if (r && b) return KeypadLEDColor.Magenta;
            if (r) return KeypadLEDColor.Red;
            if (g) return KeypadLEDColor.Green;
            if (b) return KeypadLEDColor.Blue;

            return KeypadLEDColor.Off;
        }

        #endregion
    }
}
