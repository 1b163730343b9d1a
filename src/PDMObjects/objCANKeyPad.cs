/*
 * Models a CAN keypad for the PDM configuration: its settings are editable properties that raise
 * change notifications, and its buttons are child objects kept in a list whose length follows
 * KeyPadButtonsCount. SerializeToFirmwareBinary writes a base header, three count bytes, the
 * supported config values as floats, output link IDs, trigger link IDs and then each button.
 * DeserializeFromFirmwareBinary reads that same layout in the same order and rebuilds the
 * properties and the button list. Which config entries appear is decided by Capability.Supported
 * for the object's ObjectVersion, so writer and reader must use the same version.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;
using EVLAZA.Core;
using DbcParserLib.Model;
using System.IO;
using System.Collections.Generic;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Keypad settings live here, while per-button settings live in the objCANKeyPadButton children
    /// held in Buttons.
    /// </summary>
    public class objCANKeyPad : PDMobjBaseClass
    {
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.CANKeyPad;

        private eKeyPadType _keyPadType = eKeyPadType.BlinkKeys;
        [Category("KeyPad Settings")]
        [Description("KeyPad Type")]
        public eKeyPadType KeyPadType
        {
            get => _keyPadType;
            set
            {
                // Each setter raises OnPropertyChanged only when the stored value actually
                // changes, so assigning the same value again notifies nobody.
                if (!Equals(_keyPadType, value))
                {
                    _keyPadType = value;
                    OnPropertyChanged(nameof(KeyPadType));
                }
            }
        }

        private CANBus _canBus;

        [Category("CAN Settings")]
        [Description("CAN Bus for Keypad Communication")]
        public CANBus CANBus
        {
            get => _canBus;
            set
            {
                if (_canBus != value)
                {
                    _canBus = value;
                    OnPropertyChanged(nameof(CANBus));
                }
            }
        }

        private bool _isRotated ;
        [Category("KeyPad Settings")]
        [Description("KeyPad Rotated by 90 degrees.")]
        public bool IsRotated
        {
            get => _isRotated;
            set
            {
                if (!Equals(_isRotated, value))
                {
                    _isRotated = value;
                    OnPropertyChanged(nameof(IsRotated));
                }
            }
        }

        /// <summary>
        /// Defaults to four buttons but starts with an empty Buttons list; the list only grows once
        /// this property changes or a firmware image is read.
        /// </summary>
        private int _keyPadButtonsCount = 4;
        [Category("KeyPad Settings")]
        [Description("KeyPad Button Count")]
        public int KeyPadButtonsCount
        {
            get => _keyPadButtonsCount;

            set 
            { 
                if (!Equals(_keyPadButtonsCount, value))
                {
                    _keyPadButtonsCount = value;
                    OnPropertyChanged(nameof(KeyPadButtonsCount));
                    // Resizing runs after the notification, so every change of the count
                    // immediately adds or removes buttons at the end of the list.
                    UpdateButtonList();
                }
            }
        }

        /// <summary>
        /// Held as a full 32-bit value, but written to firmware as two float config entries: the
        /// low 24 bits and the top 8 bits.
        /// </summary>
        private int _CANID = 0x15;
        [Category("CAN Settings")]
        [Description("Base ID of this KeyPad (in Hex)")]
        public int CANID
        {
            get => _CANID;
            set
            {
                if (!Equals(_CANID, value))
                {
                    _CANID = value;
                    OnPropertyChanged(nameof(CANID));
                }
            }
        }

        private int _buttonBrightness = 100;
        [Category("KeyPad Settings")]
        [Description("Button Brightness (0-100%)")]
        public int ButtonBrightness
        {
            get => _buttonBrightness;
            set
            {
                if (!Equals(_buttonBrightness, value))
                {
                    // The clamp is applied after the change check, so assigning 150 while 100 is
                    // stored still raises a notification and stores 100; assigning -5 stores 0.
                    _buttonBrightness = Math.Clamp(value, 0, 100);
                    OnPropertyChanged(nameof(ButtonBrightness));
                }
            }
        }
        private bool _storeButtonStates = false;
        [Category("KeyPad Settings")]
        [Description("Store Button States")]
        public bool StoreButtonStates
        {
            get => _storeButtonStates;
            set
            {
                if (_storeButtonStates != value)
                {
                    _storeButtonStates = value;
                    OnPropertyChanged(nameof(StoreButtonStates));
                }
            }
        }

        private BLColor _backlightColor = BLColor.Amber;
        [Category("KeyPad Settings")]
        [Description("Backlight Color")]
        public BLColor BacklightColor
        {
            get => _backlightColor;
            set
            {
                if (_backlightColor != value)
                {
                    _backlightColor = value;
                    OnPropertyChanged(nameof(BacklightColor));
                }
            }
        }

        private int _backlightBrightness = 100;
        [Category("KeyPad Settings")]
        [Description("Backlight Brightness (0-100%)")]
        public int BacklightBrightness
        {
            get => _backlightBrightness;
            set
            {
                if (!Equals(_backlightBrightness, value))
                {
                    _backlightBrightness = Math.Clamp(value, 0, 100);
                    OnPropertyChanged(nameof(BacklightBrightness));
                }
            }
        }

        [Description("Dimming Source (If it is 0 (or not set) then the lights will not dim. Any other number, it will dim by the percentage given in 'Dimmed percentage'.)")]
        private TriggerSource _dimmingSource = new TriggerSource();
        [Category("KeyPad Settings")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource DimmingSource
        {
            get => _dimmingSource;
            set
            {
                if (!Equals(_dimmingSource, value))
                {
                    _dimmingSource = value;
                    OnPropertyChanged(nameof(DimmingSource));
                }
            }
        }

        private int _dimmedPercentage = 50;
        [Category("KeyPad Settings")]
        [Description("Dimmed Percentage (0-100%)")]
        public int DimmedPercentage
        {
            get => _dimmedPercentage;
            set
            {
                if (!Equals(_dimmedPercentage, value))
                {
                    _dimmedPercentage = Math.Clamp(value, 0, 100);
                    OnPropertyChanged(nameof(DimmedPercentage));
                }
            }
        }

        [Description(" Button LEDs Brightness Variability Source. If not set they are mirror backlightbrightness.")]
        private TriggerSource _centralLEDSource = new TriggerSource();
        [Category("KeyPad Settings")]
        [Editor(typeof(PDMObjectsSelectorEditor), typeof(UITypeEditor))]
        public TriggerSource CentralLEDSource
        {
            get => _centralLEDSource;
            set
            {
                if (!Equals(_centralLEDSource, value))
                {
                    _centralLEDSource = value;
                    OnPropertyChanged(nameof(CentralLEDSource));
                }
            }
        }

        /// <summary>
        /// Buttons are owned by this keypad and reported as its children; the list is resized by
        /// UpdateButtonList and replaced wholesale during deserialization.
        /// </summary>
        private List<objCANKeyPadButton> _buttons = new();
        [Category("Button Configuration")]
        [Description("List of Buttons on the Keypad")]
        public List<objCANKeyPadButton> Buttons
        {
            get => _buttons;
            set
            {
                if (_buttons != value)
                {
                    _buttons = value;
                    OnPropertyChanged(nameof(Buttons));
                }
            }
        }

        /// <summary>
        /// A null list yields no IDs instead of throwing.
        /// </summary>
        public override IEnumerable<int> GetChildObjectIDs()
        {
            return Buttons != null ? Buttons.Select(b => b.ObjectID) : Enumerable.Empty<int>();
        }

        /// <summary>
        /// Returns a new list, so callers that modify it do not change Buttons itself.
        /// </summary>
        public override IEnumerable<PDMobjBaseClass> GetChildObjects()
        {
            List<PDMobjBaseClass> list = new();
            if (Buttons != null)
                list.AddRange(Buttons);
            return list;
        }
        
        /// <summary>
        /// Makes the list length match _keyPadButtonsCount, keeping existing buttons and their
        /// settings at the front.
        /// </summary>
        private void UpdateButtonList()
        {
            int currentCount = _buttons.Count;
            int desiredCount = _keyPadButtonsCount;

            if (desiredCount > currentCount)
            {
                // The loop runs desiredCount - currentCount times; going from 4 to 6 buttons
                // appends two new buttons created with this keypad's ObjectVersion.
                for (int i = currentCount+1; i <= desiredCount; i++)
                {
                    _buttons.Add(new objCANKeyPadButton(this.ObjectVersion));
                }
            }
            else if (desiredCount < currentCount)
            {
                // Shrinking drops buttons from the end: going from 6 to 3 removes indices 3, 4 and
                // 5.
                _buttons.RemoveRange(desiredCount, currentCount - desiredCount);
            }
            // Raised even when the count already matched, because the list is changed in place and
            // the reference stays the same.
            OnPropertyChanged(nameof(Buttons));
        }

        public objCANKeyPad(int objectVersion) : base(objectVersion)
        {
            // The name counts keypads already in the repository, so with two existing keypads the
            // new one is named KeyPad2.
            int keypadCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANKeyPad>().Count();
            Name = $"KeyPad{keypadCount}";
        }

        [JsonIgnore]
        protected override string DefaultBaseName => "CANKeyPad";

        public override string GetObjectTypeAsString() => "KeyPad";
        public override string ToString() => "Keypad Details";

        /// <summary>
        /// Written to firmware as its numeric position cast to float, so reordering members changes
        /// what existing images mean.
        /// </summary>
        public enum eKeyPadType
        {
            BlinkRacePad,
            BlinkKeys,
            Blink15KeyswithDial,
            Grayhill,
            Motec,
            CANDynamics,
            Blink1600,
            Blink2200,
            Blink2300,
            Blink2400,
            Blink2500,
            Blink2600,
            Blink3500
        }

        /// <summary>
        /// Each member selects one TriggerSource property through GetTriggerSourceByIndex.
        /// </summary>
        public enum TriggerIndex : byte
        {
            [FirmwareRange(1)] DimmingSource,
            [FirmwareRange(1)] CentralLEDSource,
        }

        /// <summary>
        /// Config values are written in ascending numeric order of these members, and the reader
        /// maps values back by position, so a new member belongs at the end.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)] CANBus,
            [FirmwareRange(1)] KeyPadType,
            [FirmwareRange(1)] KeyPadButtonsCount,
            [FirmwareRange(1)] CANID,
            [FirmwareRange(1)] ButtonBrightness,
            [FirmwareRange(1)] BacklightColor_Idx,
            [FirmwareRange(1)] BacklightBrightness,
            [FirmwareRange(1)] DimmedPercentage,
            [FirmwareRange(1)] StoreButtonStates,
            [FirmwareRange(2)] CANIDHigh
        }

        /// <summary>
        /// Deserialization clamps incoming indices to this enum's range, so a new color must be
        /// appended to keep earlier indices valid.
        /// </summary>
        public enum BLColor
        {
            Red,
            Green,
            Blue,
            Yellow,
            Cyan,
            Violet,
            White,
            Amber,
            YellowGreen
        }

        /// <summary>
        /// Any index that is not a TriggerIndex, or an unknown TriggerIndex value, gives null,
        /// which the serializer writes as link 0.
        /// </summary>
        protected override TriggerSource? GetTriggerSourceByIndex(Enum index)
        {
            if (index is not TriggerIndex idx) return null;

            return idx switch
            {
                TriggerIndex.DimmingSource => DimmingSource,
                TriggerIndex.CentralLEDSource => CentralLEDSource,
                _ => null
            };
        }

        public override void UpdateRealTimeData(byte[] data){}

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Write header
            base.SerializeToFirmwareBinary(writer);

            // Determine count of valid configs
            List<ConfigIndex> validCfgs = Capability.Supported<ConfigIndex>(this.ObjectVersion)
                .Cast<ConfigIndex>()
                .OrderBy(c => (byte)c)
                .ToList();
            // Determine TriggerSource items
            var validTriggerIds = GetSupportedTriggerIndices();

            // Write header
            writer.Write((byte)validCfgs.Count);
            // Null OutputLinks counts as zero here.
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTriggerIds.Count);

            // Write valid config values
            SerializeConfigValues(writer, validCfgs);

            // Output links
            foreach (var link in OutputLinks)
                writer.Write((ushort)PDMobjBaseClass.LinkidToFW(ObjectID, link.OutputLinkID));

            
            // One ushort is written for each supported trigger index, matching the count byte
            // above, so a missing source still takes up its slot.
            foreach (var trigIndex in validTriggerIds)
            {
                TriggerSource trigSource = GetTriggerSourceByIndex(trigIndex);
                if (trigSource != null)
                    writer.Write((ushort)LinkidToFW(trigSource.SourceObjectID, trigSource.OutputLinkID));
                else
                    writer.Write((ushort)0);
            }

            // The button count is written from the list actually held, not from
            // KeyPadButtonsCount; the reader pads or trims afterwards.
            byte buttonCount = (byte)(Buttons?.Count ?? 0);
            writer.Write(buttonCount);

            foreach (objCANKeyPadButton Button in Buttons)
            {
                Button.SerializeToFirmwareBinary(writer);
            }
        }

        /// <summary>
        /// Writes only the config block: a count byte and the float values, in the order
        /// Capability.Supported returns them, with no header, links, triggers or buttons.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            var supported = Capability
                .Supported<ConfigIndex>(this.ObjectVersion);

            writer.Write((byte)supported.Count);

            SerializeConfigValues(
                writer,
                supported.Cast<ConfigIndex>().ToList());
        }

        /// <summary>
        /// Every value is a 32-bit float, including enums and the boolean, so each entry is four
        /// bytes wide.
        /// </summary>
        private void SerializeConfigValues(
            BinaryWriter writer,
            List<ConfigIndex> validCfgs)
        {
            foreach (var cfgIndex in validCfgs)
            {
                switch (cfgIndex)
                {
                    case ConfigIndex.CANBus:
                        writer.Write((float)(byte)CANBus);
                        break;

                    case ConfigIndex.KeyPadType:
                        writer.Write((float)KeyPadType);
                        break;

                    case ConfigIndex.KeyPadButtonsCount:
                        writer.Write((float)KeyPadButtonsCount);
                        break;

                    // A float represents every integer up to 2^24 exactly, so the low 24 bits
                    // survive the round trip; for 0x18FF1234 this writes 0xFF1234.
                    case ConfigIndex.CANID:
                        writer.Write((float)(CANID & 0x00FFFFFF));
                        break;
                    // For 0x18FF1234 this writes 0x18 (24); when this entry is not supported, the
                    // top byte is simply not written.
                    case ConfigIndex.CANIDHigh:
                        writer.Write((float)((CANID >> 24) & 0xFF));
                        break;

                    case ConfigIndex.ButtonBrightness:
                        writer.Write((float)ButtonBrightness);
                        break;

                    case ConfigIndex.BacklightColor_Idx:
                        writer.Write((float)BacklightColor);
                        break;

                    case ConfigIndex.BacklightBrightness:
                        writer.Write((float)BacklightBrightness);
                        break;

                    case ConfigIndex.DimmedPercentage:
                        writer.Write((float)DimmedPercentage);
                        break;

                    case ConfigIndex.StoreButtonStates:
                        // The boolean is stored as 1.0 or 0.0, and the reader treats anything
                        // above 0.5 as true.
                        writer.Write(StoreButtonStates ? 1.0f : 0.0f);
                        break;

                }
            }
        }

        
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // 0) Header
            base.DeserializeFromFirmwareBinary(reader);

            // 1) Compute expected config count
            var supported = Capability.Supported<ConfigIndex>(this.ObjectVersion);

            // 2) Read counts
            byte cfgCount = reader.ReadByte();
            byte linkCount = reader.ReadByte();
            byte triggerCount = reader.ReadByte();
            // A count that differs from what this ObjectVersion supports is logged and then aborts
            // parsing by throwing, because any later offset in the stream would be unreliable.
            if (cfgCount != supported.Count)
            {
            
                AppLogger.LogError(
                    $"Mismatch in number of configs: " +
                    $"Expected {supported.Count}, but got {cfgCount}. " +
                    $"Extra values will be ignored.");

            // throw to stop further parsing
            throw new InvalidOperationException(
                $"Mismatch in number of configs: " +
                $"Expected {supported.Count}, but got {cfgCount}. " +
                $"Extra values will be ignored.");
            }

            var cfgValues = new Dictionary<ConfigIndex, float>();
            // Values are assigned by position: the i-th float belongs to the i-th supported config
            // index.
            for (int i = 0; i < cfgCount; i++)
            {
                float val = reader.ReadSingle();
                if (i < supported.Count)
                {
                    var cfgIndex = supported[i];
                    cfgValues[cfgIndex] = val;
                }
            }

            if (cfgValues.TryGetValue(ConfigIndex.CANBus, out float canBusValue))
            {
                this.CANBus = (CANBus)(byte)canBusValue;
            }

            if (cfgValues.TryGetValue(ConfigIndex.KeyPadType, out float keypadType))
            {
                KeyPadType = (eKeyPadType)(int)keypadType;
            }

            // The setter already resizes Buttons; the extra call afterwards finds the counts equal
            // and only raises the Buttons notification again.
            if (cfgValues.TryGetValue(ConfigIndex.KeyPadButtonsCount, out float keypadButtonsCount))
            {
                KeyPadButtonsCount = (int)keypadButtonsCount;
                UpdateButtonList();
            }

            if (cfgValues.TryGetValue(ConfigIndex.CANID, out float canId))
            {
                int low24 = (int)canId & 0x00FFFFFF;
                // Without a CANIDHigh entry the top byte is 0, so the ID is limited to 24 bits.
                int high8 = cfgValues.TryGetValue(ConfigIndex.CANIDHigh, out float highF) ? ((int)highF & 0xFF) : 0;

                // For a low part of 0xFF1234 and a high part of 0x18, this rebuilds 0x18FF1234.
                CANID = (high8 << 24) | low24;
            }

            if (cfgValues.TryGetValue(ConfigIndex.ButtonBrightness, out float btnBrightness))
            {
                ButtonBrightness = (int)btnBrightness;
            }

            if (cfgValues.TryGetValue(ConfigIndex.BacklightColor_Idx, out float blColor))
            {
                // The index is clamped to 0..8 for the nine colors, so 12.0 becomes YellowGreen
                // and -1.0 becomes Red.
                BacklightColor = (BLColor)Math.Clamp((int)blColor, 0, Enum.GetValues(typeof(BLColor)).Length - 1);
            }

            if (cfgValues.TryGetValue(ConfigIndex.BacklightBrightness, out float blBrightness))
            {
                BacklightBrightness = (int)blBrightness;
            }

            if (cfgValues.TryGetValue(ConfigIndex.DimmedPercentage, out float dimPct))
            {
                DimmedPercentage = (int)dimPct;
            }

            if (cfgValues.TryGetValue(ConfigIndex.StoreButtonStates, out float storeBtn))
            {
                StoreButtonStates = storeBtn > 0.5f; // Convert float to bool
            }

            // Read output links and triggers from base class helper methods
            DeserializeOutputLinksFromFirmwareBinary(reader, linkCount);
            // Links come before triggers because that is the order the writer used, and the count
            // bytes read earlier tell each helper how many entries to consume.
            DeserializeTriggersFromFirmwareBinary(reader, triggerCount);

            byte buttonCount = reader.ReadByte();
            // Replaces the list rather than reusing the one built by KeyPadButtonsCount, so each
            // button's settings come from the stream.
            Buttons = new List<objCANKeyPadButton>(buttonCount);

            for (int i = 0; i < buttonCount; i++)
            {
                objCANKeyPadButton button = new(this.ObjectVersion);
                button.DeserializeFromFirmwareBinary(reader);
                Buttons.Add(button);
            }
            // Reconciles the stream's button count with KeyPadButtonsCount; with a count of 6 and
            // four stored buttons, two default buttons are appended.
            UpdateButtonList();

        }
    }
}
