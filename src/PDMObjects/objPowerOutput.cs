using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Represents a single power output channel on a PDM object.
    /// Supports PWM settings, fusing and triggering.
    /// </summary>
    public class objPowerOutput : PDMobjBaseClass
    {
        /// <summary>
        /// Initializes a new instance of the objPowerOutput class with the specified version.
        /// </summary>
        /// <param name="ObjectVersion"></param>
        [JsonConstructor]
        public objPowerOutput(int ObjectVersion) : base(ObjectVersion) { }

        /// <summary>
        /// Gets the PDMObject type for the power output.
        /// </summary>
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.PowerOutput;

        /// <summary>
        /// Gets the default base name for the power output.
        /// </summary>
        [JsonIgnore]
        protected override string DefaultBaseName => "PowerOutput";

        /// <summary>
        /// Indicates that the power output has a visual representation.
        /// </summary>
        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        /// <summary>
        /// Outtput D2D driver formats that can be selected in the drop down. 
        /// </summary>
        private PowerOutputType _pWMType;
        [Category("Power Output General")]
        [Display(Order = 5)]
        public PowerOutputType PWMType
        {
            // Setters across this class raise change notification only when the value actually
            // differs, so assigning the same value again does not mark the object changed.
            get => _pWMType;
            set
            {
                if (!Equals(_pWMType, value))
                {
                    _pWMType = value;
                    OnPropertyChanged(nameof(PWMType));
                }
            }
        }
        private float _PWMDutyFixed;
        [Category("PWM Settings")]
        [Description("When in fixed PWM Mode, the duty the output is driven at when on.")]
        [Display(Order = 5)]
        public float PWMDutyFixed
        {
            get => _PWMDutyFixed;
            set
            {
                if (!Equals(_PWMDutyFixed, value))
                {
                    _PWMDutyFixed = value;
                    OnPropertyChanged(nameof(PWMDutyFixed));
                }
            }
        }

        private float _PWMFreq = 100;
        [Category("PWM Settings")]
        [Description("When in fixed PWM Mode, this is the base frequerncy the output is driven at.")]
        [Display(Order = 5)]
        public float PWMFreq
        {
            get => _PWMFreq;
            set
            {
                if (!Equals(_PWMFreq, value))
                {
                    _PWMFreq = value;
                    OnPropertyChanged(nameof(PWMFreq));
                }
            }
        }

        private float _PWMMaxScale = 100f;
        [Category("PWM Settings")]
        [Description("The maximum the PWM range should scale to based on input value.")]
        [Display(Order = 5)]
        public float PWMMaxScale
        {
            get => _PWMMaxScale;
            set
            {
                if (!Equals(_PWMMaxScale, value))
                {
                    _PWMMaxScale = value;
                    OnPropertyChanged(nameof(PWMMaxScale));
                }
            }
        }

        private int _outputPin; // For A1-A35 or B1-B35, this is the index (101 for A1, 111 for A11, 201 for B1)

        /// <summary>
        /// Property that translates the internal int value to a user-friendly string for display in PropertyGrid.
        /// </summary>
        [Category("Power Output General")]
        [Display(Order = 1)]
        [Description("The actual pin on the APEX system that the power output is routed out to. '0' indicates it has not been set.")]
        public string OutputPin
        {
            get
            {
                // Zero means no pin is assigned and is shown as "0" rather than as a terminal.
                if (_outputPin == 0) return "0"; // Default value '0'.
                // The hundreds digit selects the connector and the remainder is the terminal. For
                // example, 111 gives A11 and 235 gives B35.
                var termNum = _outputPin % 100;  // Extract actual terminal number
                // Any index of 200 or more is shown as B. Anything from 1 to 199 is shown as A.
                var prefix = _outputPin >= 200 ? "B" : "A"; // Determine if it's A or B terminal
                return $"{prefix}{termNum}";
            }
            set
            {
                int newIndex = 0; // Default to 0
                if (string.IsNullOrWhiteSpace(value) || value == "0")
                {
                    newIndex = 0; // '0' means not set
                }
                else if (value.Trim().ToUpper().StartsWith("A") && int.TryParse(value.Trim().Substring(1), out int termA) && termA >= 1 && termA <= 35)
                {
                    newIndex = 100 + termA; // A1 = 101
                }
                else if (value.Trim().ToUpper().StartsWith("B") && int.TryParse(value.Trim().Substring(1), out int termB) && termB >= 1 && termB <= 35)
                {
                    newIndex = 200 + termB; // B1 = 201
                }
                else
                {
                    // Invalid format, setting to 0.
                    newIndex = 0;
                }

                // Notification is skipped when the parsed index is unchanged. For example, typing
                // "a5" over "A5" does not raise a change.
                if (_outputPin != newIndex)
                {
                    _outputPin = newIndex;
                    OnPropertyChanged(nameof(OutputPin));
                }
            }
        }

        /// <summary>
        /// Gets the formatted string representation of the output pin.
        /// </summary>
        /// <returns></returns>
        public string GetFormattedOutputPin()
        {
            // This repeats the OutputPin getter logic, so any change to the pin encoding must be
            // made in both places.
            if (_outputPin == 0) return "0"; // Default value '0'.
            var termNum = _outputPin % 100;  // Extract actual terminal number
            var prefix = _outputPin >= 200 ? "B" : "A"; // Determine if it's A or B terminal
            return $"{prefix}{termNum}";
        }


        private float _inrushLimit = 100.0f;
        [Category("Fusing")]
        [Display(Order = 6)]
        public float InrushLimit
        {
            get => _inrushLimit;
            set
            {
                if (!Equals(_inrushLimit, value))
                {
                    _inrushLimit = value;
                    OnPropertyChanged(nameof(InrushLimit));
                }
            }
        }

        private bool _allowWithIgnOff;
        [Category("Fusing")]
        [Display(Order = 7)]
        public bool AllowWithIgnOff
        {
            get => _allowWithIgnOff;
            set
            {
                if (_allowWithIgnOff != value)
                {
                    _allowWithIgnOff = value;
                    OnPropertyChanged(nameof(AllowWithIgnOff));
                }
            }
        }

        private bool _allowInAccMode = true;
        [Category("Fusing")]
        [Display(Order = 7)]
        public bool AllowInAccMode
        {
            get => _allowInAccMode;
            set
            {
                if (_allowInAccMode != value)
                {
                    _allowInAccMode = value;
                    OnPropertyChanged(nameof(AllowInAccMode));
                }
            }
        }

        private int _inrushTimerMs = 100;
        [Category("Fusing")]
        [Display(Order = 6)]
        public int InrushTimerMs
        {
            get => _inrushTimerMs;
            set
            {
                if (!Equals(_inrushTimerMs, value))
                {
                    _inrushTimerMs = value;
                    OnPropertyChanged(nameof(InrushTimerMs));
                }
            }
        }

        private float _fuseCurrent = 15.0f;
        [Category("Fusing")]
        [Display(Order = 6)]
        public float FuseCurrent
        {
            get => _fuseCurrent;
            set
            {
                if (!Equals(_fuseCurrent, value))
                {
                    _fuseCurrent = value;
                    OnPropertyChanged(nameof(FuseCurrent));
                }
            }
        }

        private float _minCurrent = 0.1f;
        [Category("Fusing")]
        [Display(Order = 6)]
        public float MinCurrent
        {
            get => _minCurrent;
            set
            {
                if (!Equals(_minCurrent, value))
                {
                    _minCurrent = value;
                    OnPropertyChanged(nameof(MinCurrent));
                }
            }
        }

        private int _retryAttempts = 3;
        [Category("Fusing")]
        [Display(Order = 6)]
        public int RetryAttempts
        {
            get => _retryAttempts;
            set
            {
                if (!Equals(_retryAttempts, value))
                {
                    _retryAttempts = value;
                    OnPropertyChanged(nameof(RetryAttempts));
                }
            }
        }

        private int _retryIntervalMs = 500;
        [Category("Fusing")]
        [Display(Order = 6)]
        public int RetryIntervalMs
        {
            get => _retryIntervalMs;
            set
            {
                if (!Equals(_retryIntervalMs, value))
                {
                    _retryIntervalMs = value;
                    OnPropertyChanged(nameof(RetryIntervalMs));
                }
            }
        }

        private bool _softStart;
        [Category("Fusing")]
        [Display(Order = 6)]
        public bool SoftStart
        {
            get => _softStart;
            set
            {
                if (!Equals(_softStart, value))
                {
                    _softStart = value;
                    OnPropertyChanged(nameof(SoftStart));
                }
            }
        }

        private int _softStartDurationMs;
        [Category("Fusing")]
        [Display(Order = 6)]
        public int SoftStartDurationMs
        {
            get => _softStartDurationMs;
            set
            {
                if (!Equals(_softStartDurationMs, value))
                {
                    _softStartDurationMs = value;
                    OnPropertyChanged(nameof(SoftStartDurationMs));
                }
            }
        }



        private TriggerMode _triggerMode;
        [Category("Triggering")]
        [Display(Order = 7)]
        public TriggerMode TriggerMode
        {
            get => _triggerMode;
            set
            {
                if (!Equals(_triggerMode, value))
                {
                    _triggerMode = value;
                    OnPropertyChanged(nameof(TriggerMode));
                }
            }
        }

        [Description("If TriggerMode is TriggerDriven, specify the trigger source or module name.")]
        private TriggerSource _trigger = new TriggerSource();

        /// <summary>
        /// Tags the property for the firmware object version that supports it.
        /// </summary>
        [Category("Triggering")]
        [Display(Order = 7)]
        [Editor(
            typeof(PDMObjectsSelectorEditor),
            typeof(System.Drawing.Design.UITypeEditor)
        )]
        [FirmwareRange(1)] // Connects model to firmware
        public TriggerSource Trigger
        {
            get => _trigger;
            set
            {
                if (!Equals(_trigger, value))
                {
                    _trigger = value;
                    OnPropertyChanged(nameof(Trigger));
                }
            }
        }

        /// <summary>
        /// Returns a string representation of the power output configuration.
        /// </summary>
        /// <returns>
        /// A string that contains details about the power output, including type, pins, inrush limit, fuse current, etc.
        /// </returns>
        public override string ToString()
        {
            // Note that {0} is a literal zero inside the interpolated string, not the object's
            // name.
            return $"PowerOutput '{0}': Type={PWMType}, " +
                   $"Pins=({OutputPin}, " +
                   $"InrushLimit={InrushLimit}A @ {InrushTimerMs}ms, " + 
                    $"FuseCurrent={FuseCurrent}A, MinCurrent={MinCurrent}A, " +
                    $"Retries={RetryAttempts} every {RetryIntervalMs}ms, SoftStart={SoftStart} ({SoftStartDurationMs}ms), " +
                    $" PWM={PWMType} (FixedDuty={PWMDutyFixed:F0}%, MaxScale={PWMMaxScale:F0}%), " +
                    $", TriggerMode={TriggerMode}, TriggerSource={Trigger}";
        }

        /// <summary>
        /// Indicates the specific type of item.
        /// </summary>
        /// <returns>
        /// The string "Power Output" is always returned.
        /// </returns>
        public override string GetObjectTypeAsString()
        {
            return "Power Output";
        }

        /// <summary>
        /// Gets the trigger source by index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            // Only the TriggerIndex enum is recognised here. Any other enum type, or an unknown
            // member, yields null, which the serializer writes as link ID 0.
            if (index is TriggerIndex triggerIndex)
            {
                return triggerIndex switch
                {
                    TriggerIndex.Trigger => Trigger, // Use the public Trigger property
                    _ => null,
                };
            }
            return null;
        }

        [JsonIgnore]
        [Category("Real-Time Data")]
        /// <summary>
        /// Gets the current in Amps.
        /// </summary>
        public float curCurrentA => GetOutputValue(0);
        [JsonIgnore]
        [Category("Real-Time Data")]
        /// <summary>
        /// Gets the current state of the output.
        /// </summary>
        public float State => GetOutputValue(1);
        [JsonIgnore]
        [Category("Real-Time Data")]
        /// <summary>
        /// Gets the current error state of the output.
        /// </summary>       
        public float ErrState => GetOutputValue(2);
        [JsonIgnore]
        [Category("Real-Time Data")]
        /// <summary>
        /// Gets the on time of the output in seconds.
        /// </summary>
        public float OnTime => GetOutputValue(3);
        [JsonIgnore]
        [Category("Real-Time Data")]
        /// <summary>
        /// Gets the retry count of the output.
        /// This is 0 if the power output is not in OverCurrent retry timeout state.
        /// </summary>
        public float RetryCnt => GetOutputValue(4);

        /// <summary>
        /// Gets the type of enumeration used to represent the states of the power output.
        /// </summary>
        /// <remarks>This method is typically used in scenarios where the state of a power output needs to
        /// be interpreted or validated based on the enumeration values defined in <see
        /// cref="OutputStates"/>.</remarks>
        /// <returns>A <see cref="Type"/> object representing the <see cref="Enum"/> type for power output states. This type can
        /// be used for reflection or validation purposes.</returns>
        public override Type GetOutputStatesEnumType() => typeof(OutputStates);
        /// <summary>
        /// Gets the enums defining the output states for the Power Output object.
        /// </summary>
        public enum OutputStates
        {
            /// <summary>
            /// The state represents an invalid or unrecognized condition.
            /// </summary>
            [Description("Invalid")]
            Invalid = 0, // Invalid or uninitialized state

            /// <summary>
            /// The output is inactive and not delivering power.
            /// </summary>
            [Description("Off")]
            Off = 1, // Output is off, not driving load
            /// <summary>
            /// The state where the inrush timer is active.
            /// This indicates that the system has detected an inrush current condition and is in the timing phase to determine if the high current is temporary (e.g., charging a capacitor) or a sustained overcurrent.
            /// </summary>
            [Description("In-Rush Timer")]
            InRushTmr = 2, // State indicating the inrush timer is active.


            /// <summary>
            /// The feature or component is active and operational.
            /// </summary>
            [Description("On")]
            On = 3, // channel is on and driving load
            /// <summary>
            /// The state where the retry timeout is active for overcurrent events.
            /// This indicates that the system has detected an overcurrent condition and is waiting for a predefined timeout period before attempting to retry the operation.            
            /// </summary>
            [Description("Overcurrent Retry Timeout")]
            OvercurrentRetryTimeout = 4,
            /// <summary>
            /// The enum value indicating a fault or error state.
            /// </summary>
            [Description("Fault")]
            Fault = 5
        }

        /// <summary>
        /// Gets the output channel indices and their descriptions for the Power Output object.
        /// </summary>
        public enum OutputIndex : byte
        {
            /// <summary>
            /// current in amps
            /// </summary>
            [Description("Current (Amps)"),
            FirmwareRange(1)]
            CurrentA = 0, // curCurrentA
            /// <summary>
            /// Output state, see <see cref="OutputStates"/>
            /// </summary>
            [Description("State"),
            FirmwareRange(1)]
            State, // State
            /// <summary>
            /// Error state, see <see cref="ErrorStates"/>
            /// </summary>
            [Description("Err. State"),
            FirmwareRange(1)]
            ErrState, // ErrState
            /// <summary>
            /// on time in seconds
            /// </summary>
            [Description("On Time (s)"),
            FirmwareRange(1)]
            OnTime, // OnTime
            /// <summary>
            /// retry count
            /// </summary>
            [Description("Retry Count"),
            FirmwareRange(1)]
            RetryCnt, // RetryCount
        }

        /// <summary>
        /// Converts an error state to its string representation for a power output link.
        /// </summary>
        /// <remarks>This method is used by the PropertyGrid display in the UI.</remarks>
        /// <param name="link">The <see cref="OutPutLink"/> object representing the power output link. The <see
        /// cref="OutPutLink.CurrentValue"/> property is interpreted as an error state.</param>
        /// <returns>A string representation of the error state stored in the link. If the error state is defined in the <see
        /// cref="ErrorStates"/> enumeration, the string corresponds to the enumeration's description; otherwise, it is
        /// formatted as "Unknown State (value)."</returns>
        private static string ErrStateToString(OutPutLink link)
        {
            // The float reading is truncated toward zero before the lookup, so 4.7 is treated as 4
            // (Overcurrent).
            int errState = (int)(link.CurrentValue);
            if (Enum.IsDefined(typeof(ErrorStates), errState))
            {
                // Known states show the description followed by the raw value, for example
                // "Overcurrent [4]".
                return GetEnumDescription((Enum)Enum.ToObject(typeof(ErrorStates), errState)) + " [" + link.CurrentValue.ToString("F0") + "]";
            }
            return $"Unknown State ({errState})";
        }

        /// <summary>
        /// Converts the state of the specified output link to a string representation.
        /// </summary>
        /// <remarks>This method is used by the PropertyGrid display in the UI.</remarks>
        /// <param name="link">The output link whose state is to be converted. The <see cref="OutPutLink.CurrentValue"/> property is
        /// interpreted as an integer representing the state value.</param>
        /// <returns>A string representation of the state. If the state is defined in the <see cref="OutputStates"/> enum, the
        /// description of the state is returned along with its current value. If the state is not defined, the method
        /// returns "Unknown State" followed by the state value.</returns>
        private static string StateToString(OutPutLink link)
        {
            // As with errors, the float is truncated. A reading of 3.0 shows as "On [3]" and 9
            // shows as "Unknown State (9)".
            int state = (int)link.CurrentValue;
            if (Enum.IsDefined(typeof(OutputStates), state))
            {
                return GetEnumDescription((Enum)Enum.ToObject(typeof(OutputStates), state)) + " [" + link.CurrentValue.ToString("F0") + "]";
            }
            return $"Unknown State ({state})";
        }

        /// <summary>
        /// Gets the string representation of the link's current value, converting it based on the link type.
        /// </summary>
        /// <remarks>Use this method to interpret numeric values from a link as descriptive states or
        /// formatted values, depending on the link type. This method is used by the PropertyGrid display in the UI</remarks>
        /// <param name="link">The link whose current value is to be converted to a string. Can be null.</param>
        /// <returns>A string representation of the link's current value. If the value corresponds to a defined state or can be
        /// interpreted based on the link type, a descriptive string is returned; otherwise, the numeric value is returned in
        /// string format. Returns "N/A" if the link is null.</returns>
        protected override string GetLinkValueAsString(OutPutLink link)
        {
            if (link == null)
                return "N/A";
            // The link's ID is cast straight to OutputIndex. IDs with no matching case fall back
            // to the base formatting.
            var output = (OutputIndex)link.OutputLinkID;
            switch (output)
            {
                case OutputIndex.State:
                    return StateToString(link);
                case OutputIndex.ErrState:
                    return ErrStateToString(link);
                case OutputIndex.CurrentA:
                    // Current is shown to two decimals. On time and retry count are shown as whole
                    // numbers.
                    return link.CurrentValue.ToString("F2");
                case OutputIndex.OnTime:
                case OutputIndex.RetryCnt:
                    return link.CurrentValue.ToString("F0");

                default:
                    break;

            }
            return base.GetLinkValueAsString(link);
        }

        /// <summary>
        /// Gets the power output error state definitions
        /// </summary>
        public enum ErrorStates
        {
            /// <summary>
            /// No error condition exists; normal operation.
            /// </summary>
            [Description("Normal")]
            Normal = 0,

            /// <summary>
            /// Indicates that the measured current is below the expected or required threshold.
            /// </summary>
            [Description("Undercurrent")]
            Undercurrent = 1,

            /// <summary>
            /// Indicates that the device or system has been forcibly turned off due to an error or operational constraint.
            /// </summary>
            [Description("Forced Off")]
            ForcedOff = 2,

            /// <summary>
            /// Represents a general fault condition that does not fall into more specific fault categories.
            /// </summary>
            [Description("Generic Fault")]
            GenericFault = 3,

            /// <summary>
            /// Indicates that the measured current has exceeded the maximum allowable threshold.
            /// </summary>
            [Description("Overcurrent")]
            Overcurrent = 4,

            /// <summary>
            /// Indicates that the device has experienced an overheating condition or a short to ground (GND).
            /// </summary>
            [Description("Overtemp/Short To GND")]
            OverTempOrShort = 5,

            /// <summary>
            /// Indicates that the output is shorted to the vehicle battery voltage (VBAT), which can prevent the output from turning off.
            /// </summary>
            [Description("Short To VBAT")]
            ShortToVBAT = 6,

            /// <summary>
            /// Indicates that the output pin assigned to the object is disabled.
            /// </summary>
            [Description("Pin Disabled")]
            PinDisabled = 7,
        }

        /// <summary>
        /// Serializes the power output configuration to a binary format suitable for firmware transmission. 
        /// This method writes the configuration values, link IDs, and trigger source information to the provided BinaryWriter.
        /// </summary>
        /// <param name="writer"></param>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Call base to handle the common header fields (PDMObjectType, Name, Index)
            base.SerializeToFirmwareBinary(writer);

            // Config values go out in ascending index order because the reader maps the i-th float
            // to the i-th supported index. If this order and the order from Capability.Supported
            // differed, every value would land in the wrong field.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            var validTriggers = GetSupportedTriggerIndices();



            // Write Config Count, Link Count, and Trigger Count
            writer.Write((byte)validCfgs.Count());
            // A null OutputLinks writes a link count of zero. The count is a single byte, so more
            // than 255 links would wrap, and the count would no longer match the IDs written
            // below.
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            // The trigger count must equal the number of UInt16 entries written in the trigger
            // loop, including the zero placeholders for missing sources.
            writer.Write((byte)validTriggers.Count);


            // Write Configs
            SerializeConfigValues(writer, validCfgs);


            // Write Link IDs
            if (OutputLinks != null)
            foreach (var link in OutputLinks)
            {
                // Each link is written as a 16-bit firmware link ID built from this object's ID
                // and the link's own output index.
                writer.Write((UInt16)LinkidToFW(ObjectID, link.OutputLinkID));
            }

            // Write Trigger Source Link IDs
            foreach (var t in validTriggers)
            {
                var ts = GetTriggerSourceByIndex(t);
                if (ts != null)
                    writer.Write((UInt16)LinkidToFW(ts.SourceObjectID, ts.OutputLinkID));
                else
                    writer.Write((UInt16)0);
            }
        }

        /// <summary>
        /// Serializes the configuration values to a binary format suitable for firmware transmission.
        /// </summary>
        /// <remarks>Only the change configuration values will be serialized, not the link values or trigger links.</remarks>
        /// <param name="writer"></param>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Write Config Count
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);

            // Unlike the full serialization, this list is not re-sorted, so it relies on
            // Capability.Supported already returning indices in ascending order.
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }
        /// <summary>
        /// Serializes configuration values to a binary stream in a predefined order, according to the specified list.
        /// </summary>
        /// <remarks>The serialization order and format for each configuration value are determined by the firmware
        /// index mapping. This method is typically used when preparing configuration data for communication with embedded
        /// systems or devices that expect a specific binary layout. Only configuration indices present in the provided
        /// list are serialized.</remarks>
        /// <param name="writer">The <see cref="BinaryWriter"/> used to write the serialized configuration values to the underlying stream.</param>
        /// <param name="validCfgs">A list of configuration indices specifying which configuration values should be written and in what order.</param>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            // Every value is written as a 4-byte float, whatever its type in the model. Booleans
            // become 1.0 or 0.0, and enums and integers are widened to float.
            foreach (var cfg in validCfgs)
            {
                switch (cfg)
                {
                    case ConfigIndex.OutputPin:
                        // The raw pin index goes out as a float, not the display string. For
                        // example, B12 is written as 212.0.
                        writer.Write((float)_outputPin);
                        break;
                    case ConfigIndex.PWMType:
                        writer.Write((float)PWMType);
                        break;

                    case ConfigIndex.InrushLimit:
                        writer.Write(InrushLimit);
                        break;
                    case ConfigIndex.InrushTimerMs:
                        writer.Write((float)InrushTimerMs);
                        break;
                    case ConfigIndex.FuseCurrent:
                        writer.Write(FuseCurrent);
                        break;
                    case ConfigIndex.MinCurrent:
                        writer.Write(MinCurrent);
                        break;
                    case ConfigIndex.RetryAttempts:
                        writer.Write((float)RetryAttempts);
                        break;
                    case ConfigIndex.RetryIntervalMs:
                        writer.Write((float)RetryIntervalMs);
                        break;
                    case ConfigIndex.SoftStart:
                        // The SoftStart flag is taken from the SoftStart property, independent of
                        // the duration.
                        writer.Write(SoftStart ? 1.0f : 0.0f);
                        break;
                    case ConfigIndex.SoftStartDurationMs:
                        writer.Write((float)SoftStartDurationMs);
                        break;
                    case ConfigIndex.TriggerMode:
                        writer.Write((float)TriggerMode);
                        break;

                    case ConfigIndex.PWMDutyFixed:
                        writer.Write(PWMDutyFixed);
                        break;
                    case ConfigIndex.PWMMaxScale:
                        writer.Write(PWMMaxScale);
                        break;
                    case ConfigIndex.PWMFrequency:
                        writer.Write(PWMFreq);
                        break;
                    case ConfigIndex.AllowWithIgnOff:
                        writer.Write(AllowWithIgnOff ? 1.0f : 0.0f);
                        break;
                    case ConfigIndex.AllowInAccMode:
                        writer.Write(AllowInAccMode ? 1.0f : 0.0f);
                        break;
                }
            }
        }

        /// <summary>
        /// Deserializes the power output configuration from a binary format received from the firmware.
        /// This method reads the number of configs, links, and triggers, then parses the config values,
        /// link IDs, and trigger source link IDs from the provided BinaryReader. It updates the corresponding
        /// properties of the power output instance accordingly.
        /// </summary>
        /// <param name="reader"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);
            // This must produce the same ordered index list the writer uses, because position i in
            // the stream is read as validCfgs[i].
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);
            var CfgCount = reader.ReadByte();
            var LinkCount = reader.ReadByte();
            var TriggerCount = reader.ReadByte();
            // Log an error and abort if the number of configs doesn't match expectations
            if (CfgCount != validCfgs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {CfgCount}. Extra values will be ignored.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {CfgCount}. Extra values will be ignored.");
            }
            // Parse config values into a dictionary
            var configValues = new Dictionary<ConfigIndex, float>();
            for (int i = 0; i < CfgCount; i++)
            {
                float value = reader.ReadSingle();
                // Only store the value if we still have a valid config
                if (i < validCfgs.Count())
                {
                    var cfgIndex = validCfgs[i];
                    configValues[cfgIndex] = value;
                }
            }

            // Assign values using named indices for clarity and safety
            if (configValues.TryGetValue(ConfigIndex.OutputPin, out var outputPinVal))
                _outputPin = (int)outputPinVal;
            if (configValues.TryGetValue(ConfigIndex.PWMType, out var pwmTypeVal))
                PWMType = (PowerOutputType)(int)pwmTypeVal;
            if (configValues.TryGetValue(ConfigIndex.InrushLimit, out var inrushVal))
                InrushLimit = inrushVal;
            if (configValues.TryGetValue(ConfigIndex.InrushTimerMs, out var inrushTimVal))
                InrushTimerMs = (int)inrushTimVal;
            if (configValues.TryGetValue(ConfigIndex.FuseCurrent, out var fuseCurVal))
                FuseCurrent = fuseCurVal;
            if (configValues.TryGetValue(ConfigIndex.MinCurrent, out var minCurVal))
                MinCurrent = minCurVal;
            if (configValues.TryGetValue(ConfigIndex.RetryAttempts, out var retryVal))
                RetryAttempts = (int)retryVal;
            if (configValues.TryGetValue(ConfigIndex.RetryIntervalMs, out var retryIntVal))
                RetryIntervalMs = (int)retryIntVal;
            if (configValues.TryGetValue(ConfigIndex.SoftStart, out var softStartVal))
                SoftStart = softStartVal > 0.5f;
            if (configValues.TryGetValue(ConfigIndex.SoftStartDurationMs, out var softStartDurVal))
                SoftStartDurationMs = (int)softStartDurVal;
            if (configValues.TryGetValue(ConfigIndex.TriggerMode, out var trigModeVal))
                TriggerMode = (TriggerMode)(int)trigModeVal;

            if (configValues.TryGetValue(ConfigIndex.PWMDutyFixed, out var pwmFixVal))
                PWMDutyFixed = pwmFixVal;
            if (configValues.TryGetValue(ConfigIndex.PWMMaxScale, out var pwmMaxVal))
                PWMMaxScale = pwmMaxVal;
            if (configValues.TryGetValue(ConfigIndex.PWMFrequency, out var pwmFreqVal))
                PWMFreq = pwmFreqVal;

            if (configValues.TryGetValue(ConfigIndex.AllowWithIgnOff, out var allowIgnVal))
                AllowWithIgnOff = allowIgnVal > 0.5f;
            if (configValues.TryGetValue(ConfigIndex.AllowInAccMode, out var allowAccVal))
                AllowInAccMode = allowAccVal > 0.5f;
            // Links and then triggers are read after all config floats, in the same order the
            // writer emits them. Swapping these calls would misread the stream.
            DeserializeOutputLinksFromFirmwareBinary(reader, LinkCount);
            DeserializeTriggersFromFirmwareBinary(reader, TriggerCount);
        }

        /// <summary>
        /// Enum representing the indices of the configuration values for the Power Output.
        /// </summary>
        /// <remarks>These indices are used to access the configuration values in the firmware.  The enum
        /// values are firmware range is technically 0-255.</remarks>
        public enum ConfigIndex : byte
        {
            /// <summary>
            /// The member values are the firmware's config positions. Reordering members or
            /// inserting one in the middle shifts every later value in the binary stream.
            /// </summary>
            [FirmwareRange(1)]
            OutputPin = 0,
            [FirmwareRange(1)]
            PWMType,
            [FirmwareRange(1)]
            InrushLimit,
            [FirmwareRange(1)]
            InrushTimerMs,
            [FirmwareRange(1)]
            FuseCurrent,
            [FirmwareRange(1)]
            MinCurrent,
            [FirmwareRange(1)]
            RetryAttempts,
            [FirmwareRange(1)]
            RetryIntervalMs,
            [FirmwareRange(1)]
            SoftStart,
            [FirmwareRange(1)]
            SoftStartDurationMs,
            [FirmwareRange(1)]
            TriggerMode,
            [FirmwareRange(1)]

            PWMDutyFixed,
            [FirmwareRange(1)]
            PWMMaxScale,
            [FirmwareRange(1)]
            PWMFrequency,
            [FirmwareRange(1)]
            AllowWithIgnOff,
            [FirmwareRange(1)]
            AllowInAccMode,
        }

        /// <summary>
        /// Indicates the indices of the trigger sources for the power output.
        /// </summary>
        /// <remarks>
        /// The indices in this enum are referenced by GetTriggerSourceByIndex.
        /// </remarks>
        public enum TriggerIndex : byte
        {


            // Module Trigger Cnt
            /// <summary>
            /// The trigger source for this power output.
            /// This can be a module name or trigger source enum, depending on the context.
            /// </summary>
            [FirmwareRange(1)]
            Trigger = 0,

        }
    }
}
