/*
 * Models an analog input whose voltage is mapped through a transfer function into a reporting
 * unit, and moves its settings to and from the firmware binary format. Capability picks the config
 * values for the ObjectVersion; they are written as floats in ascending index order and read back
 * by position in the same order. The stream is three count bytes, then config floats, output link
 * ids, trigger ids, the transfer function and finally the unit string. Edits inside the transfer
 * function are relayed as a TransferFunction property change, so listeners of this object see
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;

namespace EVLAZA.PDMObjects
{
    public partial class objAnalogInput : objWiredInput
    {
        //Note: Current Functional version = 1 - These should be set as a comment here.
        [JsonIgnore]
        public float TestCfgFloat;

        #region Constructors
        /// <summary>Default constructor for JSON deserialization.</summary>
        [JsonConstructor]
        public objAnalogInput(int ObjectVersion) : base(ObjectVersion)
        {
            // Subscribe to transfer function changes to enable undo/redo tracking
            // BindingList<T> only fires System.ComponentModel.ListChanged, not PropertyChanged,
            // so UndoManager won't see items added via TransferFunction.Data.Add().
            // We need to relay PropertyChanged notifications.
            if (_transferFunction != null)
            {
                // Field initializers run before any constructor code, so the default transfer
                // function already exists here and gets hooked; without this, edits to it would
                // raise no change on this object.
                _transferFunction.PropertyChanged += TransferFunction_PropertyChanged;
            }
        }
        #endregion

        #region Member / Class Variables
        private string _reportingUnit = "V";
        private TransferFunction _transferFunction = new TransferFunction(16, "V Volts", "V (Volts)");
        #endregion
        /// <summary>
        /// Turns any change inside the transfer function into a change of this object's
        /// TransferFunction property, whatever property name the event carries.
        /// </summary>
        private void TransferFunction_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relay property change so UndoManager can track transfer function changes
            OnPropertyChanged(nameof(TransferFunction));
        }

        #region Properties
        // This is a directly accessable value ready for serialization, convert back and forth from this earlier for UI quantities
        #region Properties
        [JsonIgnore] public override PDMObjectType ObjectType { get { return PDMObjectType.AnalogInput; } }
        [JsonIgnore] protected override string DefaultBaseName => "AnaIn";
        [JsonIgnore] public override bool hasVisualRepresentation { get { return true; } }
        #endregion

        [Category("Data Translation")]
        [Display(Order = 1)]
        [Description("-")]
        public string ReportingUnit
        {
            get { return _reportingUnit; }
            set
            {
                // Raises a change only when the text actually differs, so assigning the same unit
                // sends no notification.
                if (_reportingUnit != value)
                {
                    _reportingUnit = value;
                    OnPropertyChanged(nameof(ReportingUnit));
                }
            }
        }

        [Category("Data Translation")]
        [Display(Order = 1)]
        [Description("This represents how voltages in (0-5v) are translated to your chosen unit type and value.")]
        [Editor(typeof(TransferFunctionEditor), typeof(UITypeEditor))]
        [DisplayName("Transfer Function")]
        public TransferFunction TransferFunction
        {
            get { return _transferFunction; }
            set
            {
                // The handler must move with the object: the old instance is unhooked first so its
                // later edits stop marking this input as changed, then the new one is hooked. Null
                // is allowed and leaves nothing subscribed.
                if (_transferFunction != value)
                {
                    // Unsubscribe from old object
                    if (_transferFunction != null)
                    {
                        _transferFunction.PropertyChanged -= TransferFunction_PropertyChanged;
                    }

                    _transferFunction = value;

                    // Subscribe to new object
                    if (_transferFunction != null)
                    {
                        _transferFunction.PropertyChanged += TransferFunction_PropertyChanged;
                    }

                    OnPropertyChanged(nameof(TransferFunction));
                }
            }
        }
        #endregion

        #region Methods

        public override string GetObjectTypeAsString()
        {
            return "Analog Input";
        }

        public override string ToString()
        {
            return
                base.ToString() + ", " +
                $"Unit: {ReportingUnit}";
        }

        /// <summary>
        /// These live values are read from output slots by their byte index and are kept out of
        /// JSON because they come from the device, not the configuration.
        /// </summary>
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float RawVoltage => GetOutputValue((byte)OutputIndex.CurrentV);
        [JsonIgnore]
        [Category("Real-Time Data")]
        public float TransferredValue => GetOutputValue((byte)OutputIndex.ReadingAfterTfrFunc);

        //Vout enums
        public override Type GetOutputStatesEnumType()
        {
            return typeof(OutputStates);
        }
        #endregion

        internal float GetMinTfrValue() { return this.TransferFunction.GetMin(); }
        internal float GetMaxTfrValue() { return this.TransferFunction.GetMax(); }


        /// <summary>
        /// The analog input maps no trigger sources, so every trigger slot it serializes is written
        /// as 0.
        /// </summary>
        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            return null;
        }

        /// <summary>
        /// Writes the base header, three count bytes (configs, output links, triggers), one float
        /// per supported config, one ushort per link, one ushort per trigger, then the transfer
        /// function and the unit. At version 1 the counts are 3, n, t, followed by 12 bytes of
        /// config floats. The order must match DeserializeFromFirmwareBinary exactly.
        /// </summary>
        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            base.SerializeToFirmwareBinary(writer);
            // ConfigIndex.FWIndex values are positional and indicate the order things are expected, anything with index 0 isnt sent or validated, its expected and determined
            List<objAnalogInput.ConfigIndex> validCfgs = Capability
                .Supported(typeof(objAnalogInput.ConfigIndex), ObjectVersion)!
                .Cast<objAnalogInput.ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();
            List<Enum> validTriggers = GetSupportedTriggerIndices();

            // Uses the version-filtered list, so this writes 0 if no configs are tagged for the
            // version or if Capability.Initialise has not yet filled its map.
            writer.Write((byte)validCfgs.Count);
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTriggers.Count);
            SerializeConfigValues(writer, validCfgs);
            // Each link id is translated by LinkidToFW using this object's id and takes two bytes.
            foreach (OutPutLink ol in OutputLinks) writer.Write((ushort)LinkidToFW(this.ObjectID, ol.OutputLinkID));
            foreach (Enum trigIdx in validTriggers)
            {
                // Slots with no source still write 0, so the number of ushorts matches the trigger
                // count byte.
                var src = GetTriggerSourceByIndex(trigIdx);
                if (src is not null)
                    writer.Write((ushort)LinkidToFW(src.SourceObjectID, src.OutputLinkID));
                else
                    writer.Write((ushort)0);
            }

            //Write the Transfer Function data and reporting unit, enabling FW to provide human readable output values for any debugging / logs
            this.TransferFunction.Serialize(writer);
            // The unit is prefixed by a single length byte and followed by its ASCII bytes; for
            // "V" that is 0x01 then 0x56.
            writer.Write((byte)ReportingUnit.Length);
            writer.Write(Encoding.ASCII.GetBytes(ReportingUnit));
        }

        /// <summary>
        /// Writes only the config block: a count byte, then the floats. Supported enumerates
        /// through Enum.GetValues, which sorts by value, so the order matches the OrderBy in
        /// SerializeToFirmwareBinary.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            //highest index determines config size
            IReadOnlyList<Enum> validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion);
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Each supported config becomes one 4-byte float, and integer and enum settings are
        /// widened, so a pull-up mode of 2 is sent as 2.0f. A new ConfigIndex member needs a case
        /// here, or fewer floats are written than the count byte states.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<objAnalogInput.ConfigIndex> validCfgs)
        {
            foreach (objAnalogInput.ConfigIndex cfg in validCfgs)
            {
                switch (cfg)
                {
                    case objAnalogInput.ConfigIndex.SourcePin:
                        writer.Write((float)this.GetIntSourcePin());
                        break;
                    case objAnalogInput.ConfigIndex.PullUp:
                        writer.Write((float)(int)this.Pullup);
                        break;
                    case objAnalogInput.ConfigIndex.FilterLevel:
                        writer.Write((float)this.FilterLevel);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the stream written by SerializeToFirmwareBinary in the same order. If the config
        /// count differs from the number supported for this ObjectVersion, the mismatch is logged
        /// and an InvalidOperationException is thrown before any config float is read.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);
            IReadOnlyList<ConfigIndex> validConfigsInOrder = Capability.Supported<ConfigIndex>(ObjectVersion);
            byte numCfgs = reader.ReadByte();
            byte outputLinks = reader.ReadByte();
            byte numTriggers = reader.ReadByte();
            if (numCfgs != validConfigsInOrder.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {validConfigsInOrder.Count}, but got {numCfgs}. Extra values will be ignored.");
                throw new InvalidOperationException(
                    $"Mismatch in number of configs: Expected {validConfigsInOrder.Count}, but got {numCfgs}. Extra values will be ignored.");
            }

            var cfgValues = new Dictionary<ConfigIndex, float>();

            // Floats are matched to configs only by position: the i-th value goes to the i-th
            // supported ConfigIndex in ascending order, so at version 1 the second float is
            // PullUp.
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
            if (cfgValues.TryGetValue(ConfigIndex.SourcePin, out float sourceValue))
                SetIntSourcePin((int)sourceValue);

            // The float-to-enum cast truncates toward zero, so 1.9f would become mode 1.
            if (cfgValues.TryGetValue(ConfigIndex.PullUp, out float puValue))
                Pullup = (PullupMode)puValue;

            if (cfgValues.TryGetValue(ConfigIndex.FilterLevel, out float fsValue))
                FilterLevel = fsValue;

            // Read output connections
            DeserializeOutputLinksFromFirmwareBinary(reader, outputLinks);
            // Triggers follow the output links, and both counts come from the header bytes. The
            // transfer function below is assigned through its property, which rehooks the change
            // relay.
            DeserializeTriggersFromFirmwareBinary(reader, numTriggers);


            // Deserialize Transfer Function (new capability)
            // This matches the serialization order: Cfgs -> OutputLinks -> Triggers -> TransferFunction -> ReportingUnit
            this.TransferFunction = TransferFunction.Deserialize(reader);

            // Read ReportingUnit string (new capability)
            byte unitLength = reader.ReadByte();
            // Reads exactly as many bytes as the length byte says. The property setter raises a
            // change only if the unit differs.
            ReportingUnit = Encoding.ASCII.GetString(reader.ReadBytes(unitLength));
        }
    }
}
