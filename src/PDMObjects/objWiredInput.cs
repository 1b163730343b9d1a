using EVLAZA.PDMObjects.Pins;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Drawing2D;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Base class for inputs tied to a physical pin. The pin is held as an integer: 0 means unset,
    /// 101 to 135 are bank A pins, and 201 to 235 are bank B pins.
    /// </summary>
    public abstract class objWiredInput : PDMobjBaseClass
    {

        private int _sourcePin;

        /// <summary>
        /// The actual pin on the PDM device that the signal is obtained from.
        /// </summary>
        [Category("Physical Connection")]
        [Display(Order = 1)]
        [Description("The actual pin on the APEX system that the signal is obtained from. '0' indicates it has not been set.")]
        public string SourcePin
        {
            get
            {
                if (_sourcePin == 0) return "0";

                // For example, 207 gives bank B and pin 7, shown as "B7".
                int pinNum = _sourcePin % 100;
                string bank = _sourcePin >= 200 ? "B" : "A";
                return $"{bank}{pinNum}";
            }
            set
            {
                int parsedPin = 0;

                // Any text outside A1 to A35 or B1 to B35, including blank text, resets the pin to
                // 0 (unset).
                if (string.IsNullOrWhiteSpace(value) || value == "0")
                {
                    parsedPin = 0;
                }
                else
                {
                    // Input is trimmed and upper-cased first, so " b12 " becomes 212.
                    string trimmed = value.Trim().ToUpper();
                    if (trimmed.StartsWith("A") && int.TryParse(trimmed.Substring(1), out int aPin) && aPin >= 1 && aPin <= 35)
                    {
                        parsedPin = 100 + aPin;
                    }
                    else if (trimmed.StartsWith("B") && int.TryParse(trimmed.Substring(1), out int bPin) && bPin >= 1 && bPin <= 35)
                    {
                        parsedPin = 200 + bPin;
                    }
                   
                }

                if (_sourcePin != parsedPin)
                {
                    _sourcePin = parsedPin;
                    OnPropertyChanged("SourcePin");
                }
                DebugLogger.Log("Value incoming was  " + value);
                DebugLogger.Log("Pin set to " + parsedPin.ToString());
            }
        }




            /// <summary>
            /// Sets what the pins default value should be when the physical connection is broken. This can either be High (5V), Low (0V floating / GND)
            /// or None where it will default to whatever the analogue to digital converter inside the PDM outputs.
            /// </summary>
        private PullupMode _pullup = PullupMode.PullUp;

        /// <summary>
        /// The filtering level applied to the input reading.
        /// </summary>
        private float _filterLevel = 1.0f;

        [JsonConstructor]
        public objWiredInput(int ObjectVersion) : base(ObjectVersion)
        {
        }

        /// <summary>
        /// Current voltage read by the system when connected.
        /// </summary>
        [Category("Real-Time Data")]
        [Display(Order = 1)]
        [Description("Current voltage read by the system when connected.")]
        [ReadOnly(true)]
        public float rtCurrentVoltage = 0.0f;

        [Category("Physical Connection")]
        [Display(Order = 1)]
        [Description("Whether the onboard pull-ups are pulled high (to 5V via 2K7), low (to ground via 2K7), or disabled.")]
        public PullupMode Pullup
        {
            get => _pullup;
            set
            {
                if (!Equals(_pullup, value))
                {
                    _pullup = value;
                    OnPropertyChanged("Pullup");
                }
            }
        }

        /// <summary>
        /// Filtering function ( 1 is normal operation, increasing number lowers the response but returns a smoother value read, decimal value between 1-50)
        /// </summary>
        [Category("Physical Connection")]
        [Display(Order = 1)]
        [Description("Filtering level 1 is typical normal mode. Higher numbers means slower response but smoother data.")]
        public float FilterLevel
        {
            get { return _filterLevel; }
            set { 
                if (!Equals(_filterLevel, value))
                    {
                    _filterLevel = value;
                    OnPropertyChanged("FilterLevel");
                }    
            }
        }

        public string GetFormattedSourcePin()
        {
            if (_sourcePin == 0) return "0";

            int pinNum = _sourcePin % 100;
            string bank = _sourcePin >= 200 ? "B" : "A";
            return $"{bank}{pinNum}";
        }

        /// <summary>
        /// Looks up the formatted pin name, such as "A5", in the pin table, and returns "Unknown
        /// (A5)" when the table has no entry for it.
        /// </summary>
        public string GetPelmeRioOfPin()
        {
            if (_sourcePin == 0) return "0";

            int pinNum = _sourcePin % 100;
            string bank = _sourcePin >= 200 ? "B" : "A";
            string raw = $"{bank}{pinNum}";

            var connectionPin = PinsController.Instance.GetPinbyConnectionPinName(raw);
            return connectionPin?.MENaming ?? $"Unknown ({raw})";
        }



        public override string ToString()
        {
            return $"{Name}: Pin {SourcePin}, Pull-up: {Pullup.ToString()}";
        }

        public int GetIntSourcePin()
        {
            return _sourcePin;
        }

        /// <summary>
        /// Stores the value without range checks and without a change notification, unlike the
        /// SourcePin setter.
        /// </summary>
        public void SetIntSourcePin(int pin)
        {
            _sourcePin = pin;
        }
    }
}
