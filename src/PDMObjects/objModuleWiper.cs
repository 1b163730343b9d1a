/*
 * Models a wiper module as an editable object. Each setting and each input link is a property
 * backed by a private field, and its setter raises OnPropertyChanged only when the new value
 * differs. The attributes on each property group and order it in a property editor. Live output
 * values are read back by output index and turned into readable text through the state enums. For
 * the firmware, SerializeToFirmwareBinary writes the base data, then three count bytes, then the
 * config values as floats, the output link ids and the input trigger link ids;
 * DeserializeFromFirmwareBinary reads that layout back in the same order, and which config entries
 * take part depends on ObjectVersion through Capability.Supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using EVLAZA.CustomEditors;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// The backing fields are the only state. SerializeConfigValues reads the same public
    /// properties the editor sets, and DeserializeFromFirmwareBinary assigns through their setters,
    /// so a value read from firmware raises the same change notifications as an edit does.
    /// </summary>
    public class objModuleWiper : PDMobjBaseClass
    {
        /// <summary>
        /// Output indices.
        /// </summary>
        public enum OutputIndex : byte
        {
            /// <summary>
            /// The numeric values are the output indices: the real-time properties further down
            /// pass 0 to 4 to GetOutputValue, and GetLinkValueAsString maps a link's OutputLinkID
            /// onto these members to choose how its value is formatted.
            /// </summary>
            [Description("Status")] [FirmwareRange(1)] Status = 0,
            [Description("Slow Wiper Output")] [FirmwareRange(1)] SlowWiperOut = 1,
            [Description("Fast Wiper Output")] [FirmwareRange(1)] FastWiperOut = 2,
            [Description("Park Wiper Output")] [FirmwareRange(1)] ParkWiperOut = 3,
            [Description("Washer Pump Output")] [FirmwareRange(1)] WasherPumpOut = 4,
        }

        /// <summary>
        /// Status values for <see cref="OutputIndex.Status"/>.
        /// </summary>
        public enum OutputStates
        {
            /// <summary>
            /// Values for the Status output. GetLinkValueAsString casts the live value to int and
            /// looks it up here, so 1 shows as "RunningSlow [1]", while 11, or any negative number,
            /// shows as "Unknown State (11)" and so on.
            /// </summary>
            [Description("Off")] Off = 0,
            [Description("RunningSlow")] RunningSlow = 1,
            [Description("RunningFast")] RunningFast = 2,
            [Description("ParkSeek")] ParkSeek = 3,
            [Description("Brake")] Brake = 4,
            [Description("Washer")] Washer = 5,
            [Description("IntermittentWipe")] IntermittentWipe = 6,
            [Description("IntermittentWait")] IntermittentWait = 7,
            [Description("PostWashWait")] PostWashWait = 8,
            [Description("PostWashWipe")] PostWashWipe = 9,
            [Description("SingleSwipe")] SingleSwipe = 10,
        }

        /// <summary>
        /// Status values for the simple outputs (Off / On mapping).
        /// </summary>
        public enum SimpleOutputStates
        {
            /// <summary>
            /// Used for the four non-status outputs; only 0 and 1 are defined. The live value is
            /// truncated to int first, so 0.4 becomes 0 and shows "Off [0]", while 2 shows "Unknown
            /// State (2)".
            /// </summary>
            [Description("Off")] Off = 0,
            [Description("On")] On = 1,
        }

        /// <summary>
        /// Input trigger indices.
        /// </summary>
        public enum TriggerIndex : byte
        {
            /// <summary>
            /// Each member resolves to exactly one TriggerSource property in
            /// GetTriggerSourceByIndex. During serialization, a member whose source is null is
            /// written as a zero link id.
            /// </summary>
            [FirmwareRange(1)] FastModeTriggerSource = 0,
            [FirmwareRange(1)] SlowModeTriggerSource = 1,
            [FirmwareRange(1)] IntermittentModeTriggerSource = 2,
            [FirmwareRange(1)] IntermittentScalarTriggerSource = 3,
            [FirmwareRange(1)] ParkPositionSensorTriggerSource = 4,
            [FirmwareRange(1)] SingleSwipeTriggerSource = 5,
            [FirmwareRange(1)] WashWipeTriggerSource = 6,
            [FirmwareRange(1)] VehicleSpeedSensorSource = 7,
            [FirmwareRange(1)] RainSensorSource = 8,
            [FirmwareRange(1)] SelectableModeTriggerSource = 9,
        }

        /// <summary>
        /// Configuration indices for the serialized binary blob.
        /// </summary>
        public enum ConfigIndex : byte
        {
            /// <summary>
            /// Each member maps to one property in SerializeConfigValues and in
            /// DeserializeFromFirmwareBinary. SerializeToFirmwareBinary writes the supported
            /// members sorted by these numeric values. The reader assigns values back by position
            /// in the list Capability.Supported returns, so renumbering or reordering members
            /// changes the wire layout.
            /// </summary>
            [FirmwareRange(1)] RunUntilPark = 0,
            [FirmwareRange(1)] Braking = 1,
            [FirmwareRange(1)] BrakingStartDelay = 2,
            [FirmwareRange(1)] WashWipeTimeWipers = 3,
            [FirmwareRange(1)] WashWipeTimeWashers = 4,
            [FirmwareRange(1)] VSSForHigh = 5,
            [FirmwareRange(1)] RainVolumeForFast = 6,
            [FirmwareRange(1)] FastModeControlType = 7,
            [FirmwareRange(1)] FastModeDriveDuty = 8,
            [FirmwareRange(1)] SlowModeDriveDuty = 9,
            [FirmwareRange(1)] IntermittentDelayTime = 10,
            [FirmwareRange(1)] PostWashWipedelayS = 11,
            [FirmwareRange(1)] PostWashWipeCount = 12,
        }

        /// <summary>
        /// Backing field for VSSForHigh, declared apart from its property; it has no initializer,
        /// so it starts at 0.
        /// </summary>
        private float _vSSForHigh;

        /// <summary>
        /// System.Text.Json calls this constructor and fills the parameter from the JSON property
        /// matching ObjectVersion. Remaining properties are set afterwards through their public
        /// setters, so the field initializers below supply the defaults for anything the JSON
        /// leaves out.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public objModuleWiper(int ObjectVersion) : base(ObjectVersion)
        {
        }

        /// <summary>
        /// Fixed for this class, so it is kept out of JSON rather than stored with each object.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.ModuleWiper;

        /// <summary>
        /// A constant kept out of JSON; it is the same text that GetObjectTypeAsString returns.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        protected override string DefaultBaseName => "Wiper";

        [System.Text.Json.Serialization.JsonIgnore]
        public override bool hasVisualRepresentation => true;

        /// <summary>
        /// Backing field for RainVolumeForFast. It has no initializer, so it starts at 0, and it is
        /// written as the RainVolumeForFast config entry.
        /// </summary>
        private float _rainVolumeForFast;

        /// <summary>
        /// Setter pattern shared by every property below. object.Equals compares the old and new
        /// value, so assigning the current value raises no PropertyChanged. For floats, NaN counts
        /// as equal to NaN, so setting NaN twice notifies only once.
        /// </summary>
        [Category("Rain Sensing"), Display(Order = 2)]
        [FirmwareRange(1)]
        [Description("When the Rain Sensor input to this module goes above this value, Fast Speed Output will be set. Below, only Low Speed Output will be active. Set to 0 to disable its use.")]
        public float RainVolumeForFast
        {
            get => _rainVolumeForFast;
            set
            {
                if (!Equals(_rainVolumeForFast, value))
                {
                    _rainVolumeForFast = value;
                    OnPropertyChanged(nameof(RainVolumeForFast));
                }
            }
        }

        /// <summary>
        /// Starts as a new TriggerSource rather than null, so the getter returns an object until a
        /// setter assigns something else. GetTriggerSourceByIndex hands it out for
        /// TriggerIndex.SelectableModeTriggerSource.
        /// </summary>
        [Description("Feed the following values into this: 0 or 1=Off, 2=Intermitteant, 3=Slow, 4=Fast")]
        private TriggerSource _selectableModeTriggerSource = new TriggerSource();

        /// <summary>
        /// The Editor attribute makes the property editor open PDMObjectsSelectorEditor to pick a
        /// source. Because the setter uses object.Equals, whether a different TriggerSource
        /// instance with the same contents counts as a change depends on TriggerSource's own
        /// Equals.
        /// </summary>
        [Category("Simple Triggering"), Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource SelectableModeTriggerSource
        {
            get => _selectableModeTriggerSource;
            set
            {
                if (!Equals(_selectableModeTriggerSource, value))
                {
                    _selectableModeTriggerSource = value;
                    OnPropertyChanged(nameof(SelectableModeTriggerSource));
                }
            }
        }

        /// <summary>
        /// Backing field returned for TriggerIndex.FastModeTriggerSource; like the other trigger
        /// fields, it begins as a fresh TriggerSource.
        /// </summary>
        [Description("If this is !0 then the fast mode will be active.")]
        private TriggerSource _fastModeTriggerSource = new TriggerSource();

        [Category("Simple Triggering"), Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource FastModeTriggerSource
        {
            get => _fastModeTriggerSource;
            set
            {
                if (!Equals(_fastModeTriggerSource, value))
                {
                    _fastModeTriggerSource = value;
                    OnPropertyChanged(nameof(FastModeTriggerSource));
                }
            }
        }

        [Description("If this is !0 then the slow mode will be active.")]
        private TriggerSource _slowModeTriggerSource = new TriggerSource();

        [Category("Simple Triggering"), Display(Order = 2)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource SlowModeTriggerSource
        {
            get => _slowModeTriggerSource;
            set
            {
                if (!Equals(_slowModeTriggerSource, value))
                {
                    _slowModeTriggerSource = value;
                    OnPropertyChanged(nameof(SlowModeTriggerSource));
                }
            }
        }

        [Description("Intermittent Mode Triggered. ")]
        private TriggerSource _intermittentTriggerSource = new TriggerSource();

        [Category("Intermittent"), Display(Order = 2)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource IntermittentModeTriggerSource
        {
            get => _intermittentTriggerSource;
            set
            {
                if (!Equals(_intermittentTriggerSource, value))
                {
                    _intermittentTriggerSource = value;
                    OnPropertyChanged(nameof(IntermittentModeTriggerSource));
                }
            }
        }

        /// <summary>
        /// Backing field for the scalar input. Like every TriggerSource here, only its source
        /// object id and output link id reach the firmware, as one two-byte link id, not a value.
        /// </summary>
        [Description("Intermittent Delay Time Scalar (0 being all of the delay time used, to 1, being None of the delay time used. ")]
        private TriggerSource _intermittentScalarTriggerSource = new TriggerSource();

        [Category("Intermittent"), Display(Order = 2)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource IntermittentScalarTriggerSource
        {
            get => _intermittentScalarTriggerSource;
            set
            {
                if (!Equals(_intermittentScalarTriggerSource, value))
                {
                    _intermittentScalarTriggerSource = value;
                    OnPropertyChanged(nameof(IntermittentScalarTriggerSource));
                }
            }
        }

        /// <summary>
        /// Backing field returned for TriggerIndex.ParkPositionSensorTriggerSource; it starts as a
        /// fresh TriggerSource with nothing selected by this class.
        /// </summary>
        [Description("This should be !0 when the wiper motor is in the parked position. Not suitable to all motor types.")]
        private TriggerSource _parkPositionSensorTriggerSource = new TriggerSource();

        [Category("Parking"), Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource ParkPositionSensorTriggerSource
        {
            get => _parkPositionSensorTriggerSource;
            set
            {
                if (!Equals(_parkPositionSensorTriggerSource, value))
                {
                    _parkPositionSensorTriggerSource = value;
                    OnPropertyChanged(nameof(ParkPositionSensorTriggerSource));
                }
            }
        }

        /// <summary>
        /// Defaults to true. It is written as 1f or 0f under ConfigIndex.RunUntilPark and read back
        /// as true for any stored value above 0.
        /// </summary>
        private bool _runTillPark = true;

        [Category("Parking"), Display(Order = 2)]
        [FirmwareRange(1)]
        [Description("The system will run continue to run slow/fast mode until park input is triggered (normally wire a Digital Input to this trigger from your wiper motors outputs.")]
        public bool RunTillPark
        {
            get => _runTillPark;
            set
            {
                if (!Equals(_runTillPark, value))
                {
                    _runTillPark = value;
                    OnPropertyChanged(nameof(RunTillPark));
                }
            }
        }

        /// <summary>
        /// Defaults to true and uses the same 1f/0f encoding as RunTillPark, under
        /// ConfigIndex.Braking.
        /// </summary>
        private bool _braking = true;

        [Category("Parking"), Display(Order = 4)]
        [FirmwareRange(1)]
        [Description("If connected to a channel that supports Low-Side Braking (i,e Channel 24), then choose to use it or not.")]
        public bool Braking
        {
            get => _braking;
            set
            {
                if (!Equals(_braking, value))
                {
                    _braking = value;
                    OnPropertyChanged(nameof(Braking));
                }
            }
        }

        /// <summary>
        /// Defaults to 0.5. The setter does no range check, so whatever float is assigned, negative
        /// or large, is written to the firmware unchanged.
        /// </summary>
        private float _brakingStartDelay = 0.5f;

        [Category("Parking"), Display(Order = 5)]
        [FirmwareRange(1)]
        [Description("If connected to a channel that supports Low-Side Braking, then how long from going in a driven state, do we wait before engaging the low-side..")]
        public float BrakingStartDelay
        {
            get => _brakingStartDelay;
            set
            {
                if (!Equals(_brakingStartDelay, value))
                {
                    _brakingStartDelay = value;
                    OnPropertyChanged(nameof(BrakingStartDelay));
                }
            }
        }

        /// <summary>
        /// Backing field returned for TriggerIndex.SingleSwipeTriggerSource.
        /// </summary>
        [Description("On a 0->1 transition, the Wipers will cycle once, outputting on fast rate.")]
        private TriggerSource _singleSwipeTriggerSource = new TriggerSource();

        [Category("Wash-Wipe"), Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource SingleSwipeTriggerSource
        {
            get => _singleSwipeTriggerSource;
            set
            {
                if (!Equals(_singleSwipeTriggerSource, value))
                {
                    _singleSwipeTriggerSource = value;
                    OnPropertyChanged(nameof(SingleSwipeTriggerSource));
                }
            }
        }

        /// <summary>
        /// Backing field returned for TriggerIndex.WashWipeTriggerSource.
        /// </summary>
        [Description("On a 0->1 transition, the washwipe cycle mode will be triggered once.")]
        private TriggerSource _washWipeTriggerSource = new TriggerSource();

        [Category("Wash-Wipe"), Display(Order = 2)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource WashWipeTriggerSource
        {
            get => _washWipeTriggerSource;
            set
            {
                if (!Equals(_washWipeTriggerSource, value))
                {
                    _washWipeTriggerSource = value;
                    OnPropertyChanged(nameof(WashWipeTriggerSource));
                }
            }
        }

        /// <summary>
        /// Defaults to 5. Like the other float settings, it accepts any value in the setter and is
        /// copied to the wire as-is.
        /// </summary>
        private float _washWipeTimeWipers = 5f;

        [Category("Wash-Wipe"), Display(Order = 3)]
        [Description("The time the system will run the wipers during a wash-wipe cycle. They will run for this time or until Park is triggered.")]
        [FirmwareRange(1)]
        public float WashWipeTimeWipers
        {
            get => _washWipeTimeWipers;
            set
            {
                if (!Equals(_washWipeTimeWipers, value))
                {
                    _washWipeTimeWipers = value;
                    OnPropertyChanged(nameof(WashWipeTimeWipers));
                }
            }
        }

        /// <summary>
        /// Defaults to 2 and is written under ConfigIndex.WashWipeTimeWashers.
        /// </summary>
        private float _washWipeTimeWashers = 2f;

        [Category("Wash-Wipe"), Display(Order = 4)]
        [FirmwareRange(1)]
        [Description("The time the system will run the washer motor during a wash-wipe cycle.")]
        public float WashWipeTimeWashers
        {
            get => _washWipeTimeWashers;
            set
            {
                if (!Equals(_washWipeTimeWashers, value))
                {
                    _washWipeTimeWashers = value;
                    OnPropertyChanged(nameof(WashWipeTimeWashers));
                }
            }
        }

        /// <summary>
        /// Backing field returned for TriggerIndex.VehicleSpeedSensorSource.
        /// </summary>
        [Description("Vehicle Speed Source (should be in your standard unit of mph/kph as suitable. 0 means stationary, typcally.")]
        private TriggerSource _vehicleSpeedSensorSource = new TriggerSource();

        [Category("Vehicle Speed Sensing"), Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource VehicleSpeedSensorSource
        {
            get => _vehicleSpeedSensorSource;
            set
            {
                if (!Equals(_vehicleSpeedSensorSource, value))
                {
                    _vehicleSpeedSensorSource = value;
                    OnPropertyChanged(nameof(VehicleSpeedSensorSource));
                }
            }
        }

        /// <summary>
        /// Stores into the _vSSForHigh field declared near the top of the class. Its default of 0
        /// comes from that field having no initializer.
        /// </summary>
        [Category("Vehicle Speed Sensing"), Display(Order = 2), Description("When the Vehicle Speed input to this module goes above this value, 'Fast Speed' Output will be set. Below, only Low Speed Output will be active. Set to 0 to disable its use.")]
        [FirmwareRange(1)]
        public float VSSForHigh
        {
            get => _vSSForHigh;
            set
            {
                if (!Equals(_vSSForHigh, value))
                {
                    _vSSForHigh = value;
                    OnPropertyChanged(nameof(VSSForHigh));
                }
            }
        }

        /// <summary>
        /// Backing field returned for TriggerIndex.RainSensorSource.
        /// </summary>
        [Description("Vehicle Rain Sensor Source (0 means 'no rain', typcally.")]
        private TriggerSource _rainSensorSource = new TriggerSource();

        [Category("Rain Sensing"), Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        [FirmwareRange(1)]
        public TriggerSource RainSensorSource
        {
            get => _rainSensorSource;
            set
            {
                if (!Equals(_rainSensorSource, value))
                {
                    _rainSensorSource = value;
                    OnPropertyChanged(nameof(RainSensorSource));
                }
            }
        }

        /// <summary>
        /// Defaults to WiperHighSpeedType.HighByOutput. On the wire, it travels as its numeric
        /// value converted to float.
        /// </summary>
        private WiperHighSpeedType _fastModeControlType = WiperHighSpeedType.HighByOutput;

        [Category("Fast/Low Speed Modes"), Display(Order = 1)]
        [FirmwareRange(1)]
        [Description("Select whether to only use the FAST Output and drive it based on PWM settings, or, to use a dedicated FAST and SLOW Output Power Output instead. Note all modes should always AT LEAST connect the FAST Output.")]
        public WiperHighSpeedType FastModeControlType
        {
            get => _fastModeControlType;
            set
            {
                if (!Equals(_fastModeControlType, value))
                {
                    _fastModeControlType = value;
                    OnPropertyChanged(nameof(FastModeControlType));
                }
            }
        }

        /// <summary>
        /// Defaults to 100. The setter does not clamp, so a value outside 0 to 100 is stored and
        /// sent as given.
        /// </summary>
        private float _fastModeDriveDuty = 100f;

        [Category("Fast/Low Speed Modes"), Display(Order = 2)]
        [FirmwareRange(1)]
        [Description("If using PWM mode, then the duty the output will be driven for Fast Mode.")]
        public float FastModeDriveDuty
        {
            get => _fastModeDriveDuty;
            set
            {
                if (!Equals(_fastModeDriveDuty, value))
                {
                    _fastModeDriveDuty = value;
                    OnPropertyChanged(nameof(FastModeDriveDuty));
                }
            }
        }

        /// <summary>
        /// Defaults to 50, with the same unclamped handling as FastModeDriveDuty.
        /// </summary>
        private float _slowModeDriveDuty = 50f;

        [Category("Fast/Low Speed Modes"), Display(Order = 3)]
        [FirmwareRange(1)]
        [Description("If using PWM mode, then this is the duty the output will be driven for Slow Mode.")]
        public float SlowModeDriveDuty
        {
            get => _slowModeDriveDuty;
            set
            {
                if (!Equals(_slowModeDriveDuty, value))
                {
                    _slowModeDriveDuty = value;
                    OnPropertyChanged(nameof(SlowModeDriveDuty));
                }
            }
        }

        /// <summary>
        /// Defaults to 3 and is written under ConfigIndex.IntermittentDelayTime.
        /// </summary>
        private float _intermittentDelayTime = 3f;

        [Category("Intermittent"), Display(Order = 3)]
        [FirmwareRange(1)]
        [Description("The maxmium time in seconds between swipes when in intermittent mode.")]
        public float IntermittentDelayTime
        {
            get => _intermittentDelayTime;
            set
            {
                if (!Equals(_intermittentDelayTime, value))
                {
                    _intermittentDelayTime = value;
                    OnPropertyChanged(nameof(IntermittentDelayTime));
                }
            }
        }

        /// <summary>
        /// Defaults to 5 and is written under ConfigIndex.PostWashWipedelayS.
        /// </summary>
        private float _postWashWipeDelayS = 5f;

        [Category("Post-Wash Wipe"), Display(Order = 4)]
        [FirmwareRange(1)]
        [Description("Delay, in seconds, between end of the wash and the post-wash drip wipe.")]
        public float PostWashWipedelayS
        {
            get => _postWashWipeDelayS;
            set
            {
                if (!Equals(_postWashWipeDelayS, value))
                {
                    _postWashWipeDelayS = value;
                    OnPropertyChanged(nameof(PostWashWipedelayS));
                }
            }
        }

        /// <summary>
        /// Stored as a float, like every config entry on the wire. Fractional values such as 1.5
        /// are kept and sent unchanged.
        /// </summary>
        private float _postWashWipeCount = 1f;

        [Category("Post-Wash Wipe"), Display(Order = 4)]
        [FirmwareRange(1)]
        [Description("Number of wipes after the wash.")]
        public float PostWashWipeCount
        {
            get => _postWashWipeCount;
            set
            {
                if (!Equals(_postWashWipeCount, value))
                {
                    _postWashWipeCount = value;
                    OnPropertyChanged(nameof(PostWashWipeCount));
                }
            }
        }

        /// <summary>
        /// GetLinkValueAsString asks this for the Status output's enum, so overriding it changes
        /// how status values are named.
        /// </summary>
        public override Type GetOutputStatesEnumType() => typeof(OutputStates);

        /// <summary>
        /// Returns the same text as DefaultBaseName.
        /// </summary>
        public override string GetObjectTypeAsString()
        {
            return "Wiper";
        }

        /// <summary>
        /// Live values, left out of JSON. Each passes the index of the matching OutputIndex member,
        /// for example FastWiperOut reads index 2.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Category("Real-Time Data")]
        public float Status => GetOutputValue(0);
        [System.Text.Json.Serialization.JsonIgnore]
        [Category("Real-Time Data")]
        public float SlowWiperOut => GetOutputValue(1);
        [System.Text.Json.Serialization.JsonIgnore]
        [Category("Real-Time Data")]
        public float FastWiperOut => GetOutputValue(2);
        [System.Text.Json.Serialization.JsonIgnore]
        [Category("Real-Time Data")]
        public float ParkWiperOut => GetOutputValue(3);
        [System.Text.Json.Serialization.JsonIgnore]
        [Category("Real-Time Data")]
        public float WasherPumpOut => GetOutputValue(4);

        #region Custom Output Link Values

        /// <summary>
        /// Builds the display text for one of this object's output links. Status and the four
        /// simple outputs are formatted here through their enums, and any other id goes to the base
        /// class.
        /// </summary>
        protected override string GetLinkValueAsString(OutPutLink? link)
        {
            // A null link returns "N/A" before any cast is attempted.
            if (link == null)
                return "N/A";

            // The link id is cast through byte to OutputIndex. An id that matches no named member
            // falls through to the default branch.
            var outputIndex = (OutputIndex)(byte)link.OutputLinkID;
            switch (outputIndex)
            {
                case OutputIndex.Status: // Status
                    {
                        // The cast to int drops any fraction before the lookup, while the
                        // bracketed number is the raw value formatted with F0.
                        var rawValue = (int)link.CurrentValue;
                        var enumType = GetOutputStatesEnumType();

                        if (Enum.IsDefined(enumType, rawValue))
                        {
                            var classification = (Enum)Enum.ToObject(enumType, rawValue);
                            return $"{GetEnumDescription(classification)} [{link.CurrentValue:F0}]";
                        }

                        return $"Unknown State ({rawValue})";
                    }

                // All four single-channel outputs share one Off/On lookup, so they are formatted
                // identically.
                case OutputIndex.SlowWiperOut:
                case OutputIndex.FastWiperOut:
                case OutputIndex.ParkWiperOut:
                case OutputIndex.WasherPumpOut:
                    {
                        var rawValue = (int)link.CurrentValue;
                        var enumType = typeof(SimpleOutputStates);

                        if (Enum.IsDefined(enumType, rawValue))
                        {
                            var classification = (Enum)Enum.ToObject(enumType, rawValue);
                            return $"{GetEnumDescription(classification)} [{link.CurrentValue:F0}]";
                        }
                        else
                        {
                            return $"Unknown State ({rawValue})";
                        }
                    }

                // Ids beyond the five named outputs keep the base class formatting.
                default:
                    return base.GetLinkValueAsString(link);
            }
        }

        #endregion

        /// <summary>
        /// Returns the TriggerSource bound to a given input index on this object, if any.
        /// </summary>
        /// <param name="index">A <see cref="TriggerIndex"/> that identifies the input.</param>
        /// <returns>The <see cref="TriggerSource"/> property bound to the index, or <see langword="null"/> when none is set.</returns>
        protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
        {
            // An enum of any other type, such as a ConfigIndex, gets null instead of an exception.
            if (index is not TriggerIndex triggerIndex)
                return null;

            // A TriggerIndex holding a number with no named member reaches the discard arm and
            // also yields null.
            return triggerIndex switch
            {
                TriggerIndex.FastModeTriggerSource => FastModeTriggerSource,
                TriggerIndex.SlowModeTriggerSource => SlowModeTriggerSource,
                TriggerIndex.IntermittentModeTriggerSource => IntermittentModeTriggerSource,
                TriggerIndex.IntermittentScalarTriggerSource => IntermittentScalarTriggerSource,
                TriggerIndex.ParkPositionSensorTriggerSource => ParkPositionSensorTriggerSource,
                TriggerIndex.SingleSwipeTriggerSource => SingleSwipeTriggerSource,
                TriggerIndex.WashWipeTriggerSource => WashWipeTriggerSource,
                TriggerIndex.VehicleSpeedSensorSource => VehicleSpeedSensorSource,
                TriggerIndex.RainSensorSource => RainSensorSource,
                TriggerIndex.SelectableModeTriggerSource => SelectableModeTriggerSource,
                _ => null,
            };
        }

        #region Firmware Serialization

        /// <summary>
        /// Writes the firmware binary representation of this object.
        /// v1 wire format: ConfigCount, OutputCount, InputTriggerCount headers,
        /// packed config floats, packed output link ushorts, packed input trigger ushorts.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Base data goes first. DeserializeFromFirmwareBinary calls the base reader at the
            // same point, which keeps the two byte streams aligned.
            base.SerializeToFirmwareBinary(writer);

            // 1. Serialize config values in ConfigIndex order.
            var supportedCfgIndices = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>()
                .OrderBy(c => (byte)c).ToList();
            // The config list above is sorted by numeric value, so entries go out in ConfigIndex
            // order. The count and order of the trigger indices decide how many two-byte trigger
            // ids follow, and in what sequence.
            var supportedTriggers = GetSupportedTriggerIndices();

            // 2. Write counts: Config, Outputs, Input Triggers on link.
            writer.Write((byte)supportedCfgIndices.Count);
            // Each count is a single byte. For example, with all 13 config entries, 5 output links
            // and 10 triggers, the data after the base section is 3 + 13×4 + 5×2 + 10×2 = 85
            // bytes.
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)supportedTriggers.Count);

            // Config floats follow the three count bytes directly, four bytes each, in the
            // little-endian form that BinaryWriter uses.
            SerializeConfigValues(writer, supportedCfgIndices);

            // One two-byte id per output link, in list order, so the number written matches the
            // link count byte.
            foreach (var link in OutputLinks!)
            {
                writer.Write((ushort)PDMobjBaseClass.LinkidToFW(ObjectID, link.OutputLinkID));
            }

            foreach (var index in supportedTriggers)
            {
                // A null source still writes a 0 placeholder, so every trigger keeps its position.
                // If only the third trigger is bound, the first two slots are zeros.
                var sourceLink = GetTriggerSourceByIndex(index);
                if (sourceLink != null)
                {
                    writer.Write((ushort)PDMobjBaseClass.LinkidToFW(sourceLink.SourceObjectID, sourceLink.OutputLinkID));
                }
                else
                {
                    writer.Write((ushort)0);
                }
            }
        }

        /// <summary>
        /// Writes a config-only block: one count byte, then the floats, with no base data, output
        /// links or triggers.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Unlike the full serializer, this list is not sorted, so entries are written in the
            // order Capability.Supported returns them.
            var supportedCfgIndices = Capability.Supported(typeof(ConfigIndex), ObjectVersion).ToList();
            writer.Write((byte)supportedCfgIndices.Count);
            SerializeConfigValues(writer, supportedCfgIndices.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Every ConfigIndex member has a case, so each index in the list adds exactly four bytes,
        /// and the count byte written beforehand matches the data.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var idx in validCfgs)
            {
                switch (idx)
                {
                    // Booleans are encoded as 1f or 0f, because every config slot is a float.
                    case ConfigIndex.RunUntilPark: writer.Write(RunTillPark ? 1f : 0f); break;
                    case ConfigIndex.Braking: writer.Write(Braking ? 1f : 0f); break;
                    case ConfigIndex.BrakingStartDelay: writer.Write(BrakingStartDelay); break;
                    case ConfigIndex.WashWipeTimeWipers: writer.Write(WashWipeTimeWipers); break;
                    case ConfigIndex.WashWipeTimeWashers: writer.Write(WashWipeTimeWashers); break;
                    case ConfigIndex.VSSForHigh: writer.Write(VSSForHigh); break;
                    case ConfigIndex.RainVolumeForFast: writer.Write(RainVolumeForFast); break;
                    // The enum is written as its numeric value converted to float.
                    case ConfigIndex.FastModeControlType: writer.Write((float)FastModeControlType); break;
                    case ConfigIndex.FastModeDriveDuty: writer.Write(FastModeDriveDuty); break;
                    case ConfigIndex.SlowModeDriveDuty: writer.Write(SlowModeDriveDuty); break;
                    case ConfigIndex.IntermittentDelayTime: writer.Write(IntermittentDelayTime); break;
                    case ConfigIndex.PostWashWipedelayS: writer.Write(PostWashWipedelayS); break;
                    case ConfigIndex.PostWashWipeCount: writer.Write(PostWashWipeCount); break;
                }
            }
        }

        /// <summary>
        /// Reads the firmware binary representation into this object. Mirror of SerializeToFirmwareBinary.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // Must run before the header is read, mirroring the order in
            // SerializeToFirmwareBinary.
            base.DeserializeFromFirmwareBinary(reader);

            // 0. Grab supported indices
            var supportedCfgIndices = Capability.Supported<ConfigIndex>(ObjectVersion);

            // 1. Read counts
            byte configCount = reader.ReadByte();
            // The three header bytes are read in the order they were written: configs, links, then
            // triggers.
            byte linksCount = reader.ReadByte();
            byte triggersCount = reader.ReadByte();

            // Basic safety checks
            if (configCount != supportedCfgIndices.Count)
            {
                // On a count mismatch it logs and then throws. At that point only the three count
                // bytes have been consumed, and no property has changed.
                AppLogger.LogError($"Mismatch in number of configs: Expected {supportedCfgIndices.Count}, but got {configCount}. Extra values will be ignored.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedCfgIndices.Count}, but got {configCount}. Extra values will be ignored.");
            }

            // 2. Read configurations
            var configValues = new Dictionary<ConfigIndex, float>();

            // Reads four bytes per entry and assigns the value at position i to the i-th supported
            // index. For example, the first float goes to the first member in the supported list.
            for (int i = 0; i < configCount; i++)
            {
                float val = reader.ReadSingle();
                if (i < supportedCfgIndices.Count)
                {
                    var cfgIndex = supportedCfgIndices[i];
                    configValues[cfgIndex] = val;
                }
            }

            // 3. Map fields back to properties
            if (configValues.TryGetValue(ConfigIndex.RunUntilPark, out float runTillPark))
                RunTillPark = runTillPark > 0;

            // Each property is set only if its index was read. Booleans become true for any value
            // above 0, so 0.5 gives true and -1 gives false. Values go through the setters, so a
            // changed value raises PropertyChanged.
            if (configValues.TryGetValue(ConfigIndex.Braking, out float braking))
                Braking = braking > 0;

            if (configValues.TryGetValue(ConfigIndex.BrakingStartDelay, out float brakeStartDelay))
                BrakingStartDelay = brakeStartDelay;

            if (configValues.TryGetValue(ConfigIndex.WashWipeTimeWipers, out float wipeDeg))
                WashWipeTimeWipers = wipeDeg;

            if (configValues.TryGetValue(ConfigIndex.WashWipeTimeWashers, out float washerTime))
                WashWipeTimeWashers = washerTime;

            if (configValues.TryGetValue(ConfigIndex.VSSForHigh, out float vssHigh))
                VSSForHigh = vssHigh;

            if (configValues.TryGetValue(ConfigIndex.RainVolumeForFast, out float rainVol))
                RainVolumeForFast = rainVol;

            // Casting the float to int truncates toward zero, so 1.9 becomes 1. The number is then
            // cast straight to WiperHighSpeedType, so a number without a named member is stored as
            // that number.
            if (configValues.TryGetValue(ConfigIndex.FastModeControlType, out float fastType))
                FastModeControlType = (WiperHighSpeedType)(int)fastType;

            if (configValues.TryGetValue(ConfigIndex.FastModeDriveDuty, out float fastDuty))
                FastModeDriveDuty = fastDuty;

            if (configValues.TryGetValue(ConfigIndex.SlowModeDriveDuty, out float slowDuty))
                SlowModeDriveDuty = slowDuty;

            if (configValues.TryGetValue(ConfigIndex.IntermittentDelayTime, out float delayT))
                IntermittentDelayTime = delayT;

            if (configValues.TryGetValue(ConfigIndex.PostWashWipedelayS, out float postWipeDelay))
                PostWashWipedelayS = postWipeDelay;

            // This is the last config mapping. After it, the reader sits on the output link ids,
            // which the base helpers consume using the link and trigger counts from the header.
            if (configValues.TryGetValue(ConfigIndex.PostWashWipeCount, out float postWipeCount))
                PostWashWipeCount = postWipeCount;

            // 4. Read Output Links
            DeserializeOutputLinksFromFirmwareBinary(reader, linksCount);

            // 5. Read Input Triggers
            DeserializeTriggersFromFirmwareBinary(reader, triggersCount);
        }

        #endregion
    }
}
