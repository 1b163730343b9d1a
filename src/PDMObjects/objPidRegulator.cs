/*
 * Models a PID regulator as a configurable device object. It holds the gains, the integrator and
 * output limits, the control direction and three trigger links: set point, process value and
 * activation. It exposes them to a property grid with change notifications and converts them to
 * and from a firmware binary record. Capability.Supported, keyed by the object's ObjectVersion,
 * decides which config values go on the wire, so the writer and the reader must walk ConfigIndex
 * in the same order. Live values are read back by output index through GetOutputValue and shown as
 * read-only real-time properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Configuration setters raise OnPropertyChanged so bound editors refresh. The trigger setters
    /// do so only when the new source differs by Equals.
    /// </summary>
    public class objPidRegulator : PDMobjBaseClass
    {
        private float _kp;
        private float _ki;
        private float _kd;
        /// <summary>
        /// The integrator band defaults to a symmetric -50 to 50. The output range defaults to 0 to
        /// 100, since _outputMin keeps the float default of zero.
        /// </summary>
        private float _intMin = -50.0f;
        private float _intMax = 50.0f;
        private float _outputMin;
        private float _outputMax = 100.0f;
        /// <summary>
        /// Starts as Normal, the first enum member, and is sent to firmware as 0 or 1.
        /// </summary>
        private ControlDirection _direction;

        /// <summary>
        /// Each trigger field starts as a new, non-null TriggerSource. The Description and
        /// FirmwareRange attributes sit on these private fields, not on the public properties
        /// below.
        /// </summary>
        [Description("Channel providing the desired target (Set Point) value.")]
        [FirmwareRange(1)]
        private TriggerSource _setPointSource = new();

        [Description("Channel providing the measured Process Value (feedback).")]
        [FirmwareRange(1)]
        private TriggerSource _processValueSource = new();

        [Description("Trigger for enabling/disabling PID operation (0=off, 1=on).")]
        [FirmwareRange(1)]
        private TriggerSource _activationSource = new();

        /// <summary>
        /// Neither this term nor _timeStepMs has a ConfigIndex entry, so neither is carried in the
        /// firmware binary record written and read below.
        /// </summary>
        private string _customTerm = "zero";
        private int _timeStepMs = 2; // Integration step in milliseconds

        /// <summary>
        /// ObjectVersion is passed to the base class. Through Capability.Supported, it later
        /// decides which ConfigIndex entries are written and expected.
        /// </summary>
        [JsonConstructor]
        public objPidRegulator(int ObjectVersion) : base(ObjectVersion) { }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.PidRegulator;

        [JsonIgnore]
        protected override string DefaultBaseName => "PID";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;


        // --- Main Configuration Properties ---

        [Category("Gains")]
        [Display(Order = 1)]
        [Description("Multiplier for the proportional component.")]
        public float ProportionalGain
        {
            get => _kp;
            // The gain and limit setters store any float and notify even when the value is
            // unchanged. No ordering, such as IntegratorMin not exceeding IntegratorMax, is
            // enforced here.
            set { _kp = value; OnPropertyChanged(nameof(ProportionalGain)); }
        }

        [Category("Gains")]
        [Display(Order = 2)]
        [Description("Multiplier for the integral component.")]
        public float IntegralGain
        {
            get => _ki;
            set { _ki = value; OnPropertyChanged(nameof(IntegralGain)); }
        }

        [Category("Gains")]
        [Display(Order = 3)]
        [Description("Multiplier for the derivative component.")]
        public float DerivativeGain
        {
            get => _kd;
            set { _kd = value; OnPropertyChanged(nameof(DerivativeGain)); }
        }

        [Category("Limits")]
        [Description("Minimum allowed integrator accumulated value.")]
        public float IntegratorMin
        {
            get => _intMin;
            set { _intMin = value; OnPropertyChanged(nameof(IntegratorMin)); }
        }

        [Category("Limits")]
        [Description("Maximum allowed integrator accumulated value.")]
        public float IntegratorMax
        {
            get => _intMax;
            set { _intMax = value; OnPropertyChanged(nameof(IntegratorMax)); }
        }

        [Category("Limits")]
        [Description("Minimum clamp for PID output signal.")]
        public float OutputMin
        {
            get => _outputMin;
            set { _outputMin = value; OnPropertyChanged(nameof(OutputMin)); }
        }

        [Category("Limits")]
        [Description("Maximum clamp for PID output signal.")]
        public float OutputMax
        {
            get => _outputMax;
            set { _outputMax = value; OnPropertyChanged(nameof(OutputMax)); }
        }

        // --- Object References via TriggerSource ---

        [Category("Triggering")]
        [Display(Order = 1)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource SetPointSource
        {
            get => _setPointSource;
            // Equals guards the notification, so reassigning the same source raises no
            // PropertyChanged.
            set { if (!Equals(_setPointSource, value)) { _setPointSource = value; OnPropertyChanged(nameof(SetPointSource)); } }
        }

        [Category("Triggering")]
        [Display(Order = 2)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource ProcessValueSource
        {
            get => _processValueSource;
            set { if (!Equals(_processValueSource, value)) { _processValueSource = value; OnPropertyChanged(nameof(ProcessValueSource)); } }
        }

        [Category("Triggering")]
        [Display(Order = 3)]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource ActivationSource
        {
            get => _activationSource;
            set { if (!Equals(_activationSource, value)) { _activationSource = value; OnPropertyChanged(nameof(ActivationSource)); } }
        }

        // --- Operational Configuration ---

        [Category("Advanced")]
        [Description("Optional additional adjustment term.")]
        public string CustomCompensation
        {
            // Accepts any string, including null, and notifies on every assignment.
            get => _customTerm;
            set { _customTerm = value; OnPropertyChanged(nameof(CustomCompensation)); }
        }

        [Category("Advanced")]
        [Description("Execution interval of the PID engine (ms).")]
        public int TimeStepMs
        {
            get => _timeStepMs;
            set { _timeStepMs = value; OnPropertyChanged(nameof(TimeStepMs)); }
        }

        [Category("Advanced")]
        [Description("Whether output increases error or decreases it.")]
        public ControlDirection Direction
        {
            get => _direction;
            set { _direction = value; OnPropertyChanged(nameof(Direction)); }
        }

        public override string GetObjectTypeAsString() => "PID Controller";

        // --- Main I/O Indexing ---

        public enum OutputIndex : byte
        {
            /// <summary>
            /// Each member's byte value is the OutputLinkID used by GetOutputValue and
            /// GetLinkValueAsString, so reordering members changes which slot each name reads.
            /// </summary>
            [Description("PID Output"), FirmwareRange(1)] PidOutput,
            [Description("Set Point"), FirmwareRange(1)] SetPoint,
            [Description("Process Value"), FirmwareRange(1)] ProcessValue,
            [Description("Error"), FirmwareRange(1)] Error,
            [Description("Integrator"), FirmwareRange(1)] Integrator,
            [Description("Derivative"), FirmwareRange(1)] Derivative,
        }
        public enum ConfigIndex : byte
        {
            /// <summary>
            /// Declaration order is the float order in the full firmware record. When all eight are
            /// supported, Kp is the first float and Direction the eighth.
            /// </summary>
            [FirmwareRange(1)] Kp,
            [FirmwareRange(1)] Ki,
            [FirmwareRange(1)] Kd,
            [FirmwareRange(1)] IntMin,
            [FirmwareRange(1)] IntMax,
            [FirmwareRange(1)] OutMin,
            [FirmwareRange(1)] OutMax,
            [FirmwareRange(1)] Direction,
        }

        public enum TriggerIndex : byte
        {
            /// <summary>
            /// GetTriggerSourceByIndex maps these members to the three TriggerSource properties;
            /// any other enum yields null.
            /// </summary>
            [FirmwareRange(1)] SetpointChannel,
            [FirmwareRange(1)] ProcessValueChannel,
            [FirmwareRange(1)] ActivationChannel
        }

        /// <summary>
        /// Serialized as a float, so Normal becomes 0.0 and Reverse 1.0, and read back by
        /// truncating to int.
        /// </summary>
        public enum ControlDirection
        {
            Normal,
            Reverse
        }

        // --- Standard Export Methods ---

        public override Type GetOutputStatesEnumType() => typeof(OutputStates);
        public override void UpdateRealTimeData(byte[] data) { }

        /// <summary>
        /// Maps a trigger index to its trigger source.
        /// </summary>
        protected override TriggerSource? GetTriggerSourceByIndex(Enum index) => index is TriggerIndex ti ? ti switch
        {
            TriggerIndex.SetpointChannel => SetPointSource,
            TriggerIndex.ProcessValueChannel => ProcessValueSource,
            TriggerIndex.ActivationChannel => ActivationSource,
            _ => null
        } : null;

        /// <summary>
        /// Runtime monitor properties bound to the output indices.
        /// </summary>
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float CurrentOutput => GetOutputValue((byte)OutputIndex.PidOutput);

        /// <summary>
        /// Each monitor property reads the latest value stored for one OutputIndex slot. JsonIgnore
        /// keeps these values out of the saved configuration.
        /// </summary>
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float CurrentSetPoint => GetOutputValue((byte)OutputIndex.SetPoint);

        [JsonIgnore]
        [Category("Real-Time Data")]
        public float CurrentProcessValue => GetOutputValue((byte)OutputIndex.ProcessValue);

        [JsonIgnore]
        [Category("Real-Time Data")]
        public float CurrentError => GetOutputValue((byte)OutputIndex.Error);

        [JsonIgnore]
        [Category("Real-Time Data")]
        public float CurrentIntegrator => GetOutputValue((byte)OutputIndex.Integrator);

        protected override string GetLinkValueAsString(OutPutLink? link)
        {
            // A null link shows as "N/A" instead of a number.
            if (link == null) return "N/A";
            // The link id is cast straight to OutputIndex. The six known outputs print with two
            // decimals, so 12.3456 shows as "12.35"; any other id falls back to the base
            // formatting.
            var outputID = (OutputIndex)link.OutputLinkID;
            return outputID switch
            {
                OutputIndex.PidOutput or
                OutputIndex.SetPoint or
                OutputIndex.ProcessValue or
                OutputIndex.Error or
                OutputIndex.Integrator or
                OutputIndex.Derivative => link.CurrentValue.ToString("F2"),
                _ => base.GetLinkValueAsString(link)
            };
        }

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // The base part is written first, and DeserializeFromFirmwareBinary also reads it
            // first, which keeps both sides aligned.
            base.SerializeToFirmwareBinary(writer);
            // Sorting by byte value fixes the float order to the ConfigIndex declaration order,
            // whatever order Capability.Supported returns.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                .Cast<ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();
            var triggers = GetSupportedTriggerIndices();

            // The header is three count bytes, for configs, output links and triggers. Each count
            // is cast to byte, so values above 255 wrap.
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)triggers.Count);

            // The config floats come right after the header and before any link words.
            SerializeConfigValues(writer, validCfgs);

            // Outputs
            foreach (var link in OutputLinks)
            {
                // Each output link becomes one UInt16, built by LinkidToFW from this object's id
                // and the link's OutputLinkID.
                writer.Write((UInt16)LinkidToFW(ObjectID, link.OutputLinkID));
            }

            // Triggers
            foreach (var index in triggers)
            {
                // The source's own object id and output id are encoded, linking this regulator to
                // whatever output feeds it.
                var source = GetTriggerSourceByIndex(index);
                if (source != null)
                {
                    writer.Write((UInt16)LinkidToFW(source.SourceObjectID, source.OutputLinkID));
                }
                else
                {
                    // An index with no mapped source still writes a zero word, so the number of
                    // trigger words matches the trigger count byte.
                    writer.Write((UInt16)0);
                }
            }
        }
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Unlike the full record, this config-only block keeps the order Capability.Supported
            // returns, with a single count byte ahead of it.
            IReadOnlyList<Enum> validConfigs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validConfigs.Count);
            SerializeConfigValues(writer, validConfigs.Cast<ConfigIndex>().ToList());
        }
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
           // Each selected entry writes one 4-byte little-endian float, in the order of the list
           // passed in.
           foreach (var cfg in validCfgs)
                {
                    switch (cfg)
                    {
                        case ConfigIndex.Kp: writer.Write(ProportionalGain); break;
                        case ConfigIndex.Ki: writer.Write(IntegralGain); break;
                        case ConfigIndex.Kd: writer.Write(DerivativeGain); break;
                        case ConfigIndex.IntMin: writer.Write(IntegratorMin); break;
                        case ConfigIndex.IntMax: writer.Write(IntegratorMax); break;
                        case ConfigIndex.OutMin: writer.Write(OutputMin); break;
                        case ConfigIndex.OutMax: writer.Write(OutputMax); break;
                        // Direction goes out as a float, so every config value has the same 4-byte
                        // width.
                        case ConfigIndex.Direction: writer.Write((float)Direction); break;
                    }
                }
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            // The reader maps the i-th float to supportedCfg[i]. That only lines up if this list
            // comes back in the order the writer sorted into.
            var supportedCfg = Capability.Supported<ConfigIndex>(ObjectVersion);

            byte configCount = reader.ReadByte();
            byte outputCount = reader.ReadByte();
            byte triggerCount = reader.ReadByte();

            // The stored count must equal the number this version supports. A mismatch is logged
            // and then thrown as InvalidOperationException, after the base part has already been
            // read.
            if (configCount != supportedCfg.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {supportedCfg.Count}, but got {configCount}.", nameof(DeserializeFromFirmwareBinary));
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {supportedCfg.Count}, but got {configCount}.");
            }

            // Values are collected first and then assigned through the properties below, so each
            // one found raises its change notification.
            var configValues = new Dictionary<ConfigIndex, float>();
            for (int i = 0; i < configCount; i++)
            {
                float val = reader.ReadSingle();
                // This holds for every iteration once the count check above has passed.
                if (i < supportedCfg.Count)
                {
                    var cfg = supportedCfg[i];
                    configValues[cfg] = val;
                }
            }

            // Map values back to properties using explicit cases
            if (configValues.TryGetValue(ConfigIndex.Kp, out var kp)) ProportionalGain = kp;
            // Entries this version does not support are absent from the dictionary, so their
            // properties keep their current values.
            if (configValues.TryGetValue(ConfigIndex.Ki, out var ki)) IntegralGain = ki;
            if (configValues.TryGetValue(ConfigIndex.Kd, out var kd)) DerivativeGain = kd;
            if (configValues.TryGetValue(ConfigIndex.IntMin, out var intMin)) IntegratorMin = intMin;
            if (configValues.TryGetValue(ConfigIndex.IntMax, out var intMax)) IntegratorMax = intMax;
            if (configValues.TryGetValue(ConfigIndex.OutMin, out var outMin)) OutputMin = outMin;
            if (configValues.TryGetValue(ConfigIndex.OutMax, out var outMax)) OutputMax = outMax;
            // The float is truncated to int before the enum cast: 1.0 gives Reverse and 0.0 gives
            // Normal.
            if (configValues.TryGetValue(ConfigIndex.Direction, out var dir)) Direction = (ControlDirection)(int)dir;

            // Output link words and then trigger words follow the config floats, matching the
            // order the writer uses.
            DeserializeOutputLinksFromFirmwareBinary(reader, outputCount);
            DeserializeTriggersFromFirmwareBinary(reader, triggerCount);
        }
    }
}
