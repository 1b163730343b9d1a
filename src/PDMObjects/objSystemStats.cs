/*
 * Models the device's system-wide object: it holds the CAN bus, keep-alive, fault-reset and status
 * LED settings, two trigger sources and an ordered list of named display pages, and it shows live
 * system readings taken from the output values held by the base class. Every settings setter
 * raises a property-changed notification only when the stored value actually changes, and some
 * setters clamp the value first. SerializeToFirmwareBinary writes data in a fixed order: the base
 * header, three count bytes, the config floats, the output link ids, the trigger ids and then the
 * pages. DeserializeFromFirmwareBinary reads the same sections back in the same order and applies
 * them through the property setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using EVLAZA.CustomEditors;
namespace EVLAZA.PDMObjects
{
    public class objSystemStats : PDMobjBaseClass
    {
/*-----------------------private fields---------------------------------*/
        #region private fields


        private bool _CAN1ResistorEnabled = true;
        private CanBaudRate _CAN1Baud = CanBaudRate.Baud500k;
        /// <summary>
        /// CAN2 termination defaults to off, while CAN1 defaults to on.
        /// </summary>
        private bool _CAN2ResistorEnabled;
        private CanBaudRate _CAN2Baud = CanBaudRate.Baud500k;
        /// <summary>
        /// Defaults to 0, which the MaxKeepAliveTime description treats as keep-alive disabled.
        /// </summary>
        private int _MaxKeepAliveTime;
        private bool _CyclingIgnitionResetsChannelFaults = true;
        private int _StatusLEDBrightness = 100;
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor always finds this
        /// list empty.
        /// </summary>
        private List<PageInfo> _Pages = new List<PageInfo>();
        private TriggerSource _resetFaultTrigger = new TriggerSource();
        private TriggerSource _keepAliveTrigger = new TriggerSource();

        #endregion




/*-------------------------Enums------------------------------------*/
        #region Enums
    
        public enum OutputIndex : byte
        {
            /// <summary>
            /// The members take the implicit values 0 to 11, and those byte values are the output
            /// ids passed to GetOutputValue and decoded in GetLinkValueAsString. Inserting a member
            /// in the middle would shift every later id.
            /// </summary>
            [Description("Main Supply Voltage"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            MainSupplyV = 0,
            [Description("5V Rail Voltage"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            FiveVoltRail,
            [Description("Total System Curr."), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            TotalSystemCurrent,
            [Description("System State"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            SystemStateCode,
            [Description("Internal Temp. 1"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            InternalTemp1,
            [Description("Internal Temp. 2"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            InternalTemp2,
            [Description("Internal Temp. 3"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            InternalTemp3,
            [Description("Processor Load"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            ProcessorLoad,
            [Description("CAN1 State"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            CAN1State,
            [Description("CAN2 State"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            CAN2State,
            [Description("Ignition Switch On"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            IgnSWState,
            [Description("Accessory Mode"), FirmwareRange(FirmwareVersion.OriginalLaunch)]
            AccMode,
        }

        /// <summary>
        /// The numeric values 0 to 8 are what the SystemStateCode output carries.
        /// GetLinkValueAsString turns that number back into one of these members.
        /// </summary>
        public enum OutputStates
        {
            OK,
            OverTemp,
            OverCurrent,
            OverVoltage,
            CANFailure,
            RefVoltageFault,
            MainSupplyOff,
            OneTripped,
            MoreThanOneTripped
        }


        public enum ConfigIndex : byte
        {
            /// <summary>
            /// The explicit values set the order of the config floats on the wire, because
            /// SerializeToFirmwareBinary writes the supported entries in ascending numeric order.
            /// </summary>
            [FirmwareRange(FirmwareVersion.OriginalLaunch)]            CAN1ResistorEnabled = 0,
            [FirmwareRange(FirmwareVersion.OriginalLaunch)]            CAN1Baud = 1,
            [FirmwareRange(FirmwareVersion.OriginalLaunch)]            CAN2ResistorEnabled = 2,
            [FirmwareRange(FirmwareVersion.OriginalLaunch)]            CAN2Baud = 3,
            [FirmwareRange(FirmwareVersion.OriginalLaunch)]            MaxKeepAliveSeconds = 4,
            [FirmwareRange(FirmwareVersion.OriginalLaunch)]            CyclingIgnitionResetsChannelFaults = 5,
            /// <summary>
            /// This is the only entry whose FirmwareRange differs from the rest. Whether
            /// Capability.Supported includes it for a given ObjectVersion therefore changes the
            /// config count that is written and expected.
            /// </summary>
            [FirmwareRange(FirmwareVersion.ResetWithSensitivity)]      StatusLEDBrightness = 6
        }

        public enum TriggerIndex : byte
        {
            /// <summary>
            /// These values give the order in which trigger ids are written.
            /// </summary>
            [Description("Reset Faults"), FirmwareRange(FirmwareVersion.OriginalLaunch)]        ResetFaultTrigger = 0,
            [Description("Keep Alive"), FirmwareRange(FirmwareVersion.OriginalLaunch)]          KeepAliveTrigger = 1
        }


    #endregion
/*----------------------------Properties-------------------------------------*/
#region Properties

        [JsonConstructor]
        public objSystemStats(int ObjectVersion) : base(ObjectVersion)
        {
            // This test is always true here, so every newly constructed object starts with page 0
            // named "Main". A Pages value deserialized from JSON replaces that page later through
            // the Pages setter.
            if (_Pages.Count == 0)
            {
                _Pages.Add(new PageInfo(0, "Main"));
            }
        }

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.SystemStats;

        [JsonIgnore]
        protected override string DefaultBaseName => "System";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;




        [Category("Triggering"), System.ComponentModel.DataAnnotations.Display(Order = 7), Editor(typeof(PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), Description("Reset Faults")]
        public TriggerSource ResetFaultTrigger
        {
            get => _resetFaultTrigger;
            set
            {
                // Setting an equal value is a no-op, so listeners see a change notification only
                // on a real change.
                if (!Equals(_resetFaultTrigger, value))
                {
                    _resetFaultTrigger = value;
                    OnPropertyChanged(nameof(ResetFaultTrigger));
                }
            }
        }

        [Category("Triggering"), System.ComponentModel.DataAnnotations.Display(Order = 7), Editor(typeof(PDMObjectsSelectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), Description("Keep Alive")]
        public TriggerSource KeepAliveTrigger
        {
            get => _keepAliveTrigger;
            set
            {
                if (!Equals(_keepAliveTrigger, value))
                {
                    _keepAliveTrigger = value;
                    OnPropertyChanged(nameof(KeepAliveTrigger));
                }
            }
        }

        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 2)]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), Description("CAN1 Bool resistor")]
        public bool CAN1ResistorEnabled
        {
            get => _CAN1ResistorEnabled;
            set
            {
                if (!Equals(_CAN1ResistorEnabled, value))
                {
                    _CAN1ResistorEnabled = value;
                    OnPropertyChanged(nameof(CAN1ResistorEnabled));
                }
            }
        }

        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 3)]
        [Description("Baud rate for CAN1.")]
        public CanBaudRate CAN1Baud
        {
            get => _CAN1Baud;
            set
            {
                if (!Equals(_CAN1Baud, value))
                {
                    _CAN1Baud = value;
                    OnPropertyChanged(nameof(CAN1Baud));
                }
            }
        }

        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 4)]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), Description("Enable the on-board 120Ω termination for CAN2.")]
        public bool CAN2ResistorEnabled
        {
            get => _CAN2ResistorEnabled;
            set
            {
                if (!Equals(_CAN2ResistorEnabled, value))
                {
                    _CAN2ResistorEnabled = value;
                    OnPropertyChanged(nameof(CAN2ResistorEnabled));
                }
            }
        }

        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 5)]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), Description("Baud rate for CAN2.")]
        public CanBaudRate CAN2Baud
        {
            get => _CAN2Baud;
            set
            {
                if (!Equals(_CAN2Baud, value))
                {
                    _CAN2Baud = value;
                    OnPropertyChanged(nameof(CAN2Baud));
                }
            }
        }

        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 8)]
        [FirmwareRange(FirmwareVersion.ResetWithSensitivity), Description("Sets the Status LED brightness from 0 to 100 percent.")]
        public int StatusLEDBrightness
        {
            get => _StatusLEDBrightness;
            set
            {
                // The value is clamped before the comparison, so 150 is stored as 100 and -5 is
                // stored as 0. Setting 120 when 100 is already stored raises no notification.
                int clamped = Math.Max(0, Math.Min(100, value));
                if (!Equals(_StatusLEDBrightness, clamped))
                {
                    _StatusLEDBrightness = clamped;
                    OnPropertyChanged(nameof(StatusLEDBrightness));
                }
            }
        }
            
        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 6)]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), System.ComponentModel.DataAnnotations.Range(0, 600), Description("Maximum keep-alive time in seconds (0–600). 0 disables the keep-alive function.")]
        public int MaxKeepAliveTime
        {
            get => _MaxKeepAliveTime;
            set
            {
                // The value is clamped to 0–600, so 900 becomes 600. This also applies to values
                // read from the device binary.
                int clamped = Math.Max(0, Math.Min(600, value));
                if (!Equals(_MaxKeepAliveTime, clamped))
                {
                    _MaxKeepAliveTime = clamped;
                    OnPropertyChanged(nameof(MaxKeepAliveTime));
                }
            }
        }

        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 7)]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), Description("When enabled, cycling the ignition will reset channel faults.")]
        public bool CyclingIgnitionResetsChannelFaults
        {
            get => _CyclingIgnitionResetsChannelFaults;
            set
            {
                if (!Equals(_CyclingIgnitionResetsChannelFaults, value))
                {
                    _CyclingIgnitionResetsChannelFaults = value;
                    OnPropertyChanged(nameof(CyclingIgnitionResetsChannelFaults));
                }
            }
        }

        [Category("Settings"), System.ComponentModel.DataAnnotations.Display(Order = 50)]
        [FirmwareRange(FirmwareVersion.OriginalLaunch), Description("List of pages. The order here determines display order.")]
        public List<PageInfo> Pages
        {
            get => _Pages;
            set
            {
                // The comparison is by reference, so assigning the same list instance after
                // editing it does not raise a notification.
                if (!ReferenceEquals(_Pages, value))
                {
                    // A null value is replaced with an empty list, so Pages is never null after a
                    // set.
                    _Pages = value ?? new List<PageInfo>();
                    OnPropertyChanged(nameof(Pages));
                }
            }
        }

        public string GetPageName(int pageId)
        {
            // If several pages share an ID, the first one in list order is used.
            var page = Pages.FirstOrDefault(x => x.ID == pageId);
            // A missing page gets a generated name, for example ID 4 gives "Page 4".
            if (page == null) return $"Page {pageId}";

            return page.Name;
        }

        public void SetPageName(int pageId, string name)
        {
            var page = Pages.FirstOrDefault(x => x.ID == pageId);
            if (page != null)
            {
                // The PageInfo is changed in place, and the list reference stays the same. The
                // notification is raised here because the Pages setter is never called.
                page.Name = name;
                OnPropertyChanged(nameof(Pages));
            }
        }

        public void AddPage(PageInfo page)
        {
            // Nothing checks for duplicate IDs. Callers can get a fresh ID from
            // GetNextAvailablePageID.
            _Pages.Add(page);
            OnPropertyChanged(nameof(Pages));
        }

        public void RemovePage(int pageId)
        {
            // Only the first page with a matching ID is removed. An unknown ID changes nothing and
            // raises no notification.
            var page = _Pages.FirstOrDefault(x => x.ID == pageId);
            if (page != null)
            {
                _Pages.Remove(page);
                OnPropertyChanged(nameof(Pages));
            }
        }

        public void ReorderPages(int draggedPageId, int targetPageId)
        {
            var draggedPage = _Pages.FirstOrDefault(p => p.ID == draggedPageId);
            var targetPage = _Pages.FirstOrDefault(p => p.ID == targetPageId);
            if (draggedPage != null && targetPage != null)
            {
                // The target's index is taken before the removal, so the result depends on the
                // direction of the drag. For [A,B,C], dragging A onto C removes A to give [B,C]
                // and then inserts at index 2, giving [B,C,A]. Dragging C onto A gives [C,A,B].
                int draggedIndex = _Pages.IndexOf(draggedPage);
                int targetIndex = _Pages.IndexOf(targetPage);

                _Pages.RemoveAt(draggedIndex);
                _Pages.Insert(targetIndex, draggedPage);
                OnPropertyChanged(nameof(Pages));
            }
        }

        public int GetNextAvailablePageID()
        {
            if (Pages.Count == 0) return 0; // Start with 0 if no pages exist
            // IDs left free by removed pages are not reused. For example, pages with IDs 0 and 3
            // give a next ID of 4.
            return Pages.Max(x => x.ID) + 1;
        }

        public override Type GetOutputStatesEnumType()
        {
            return typeof(OutputStates);
        }

        public override string GetObjectTypeAsString() {return "System Data";}

        public override string ToString() {return "System Data";}

        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            // An index of any other enum type yields null. The serializer writes 0 for a null
            // trigger.
            if (index is not TriggerIndex typedIndex) return null;

            return typedIndex switch
            {
                TriggerIndex.ResetFaultTrigger => ResetFaultTrigger,
                TriggerIndex.KeepAliveTrigger => KeepAliveTrigger,
                _ => null
            };
        }

#endregion

        [JsonIgnore, Category("Real-Time Data")]
        public float MainSupplyV => GetOutputValue((byte)OutputIndex.MainSupplyV);

        [JsonIgnore, Category("Real-Time Data")]
        public float FiveVoltRail => GetOutputValue((byte)OutputIndex.FiveVoltRail);

        [JsonIgnore, Category("Real-Time Data")]
        public float TotalSystemCurrent => GetOutputValue((byte)OutputIndex.TotalSystemCurrent);

        [JsonIgnore, Category("Real-Time Data")]
        public float SystemStateCode => GetOutputValue((byte)OutputIndex.SystemStateCode);

        [JsonIgnore, Category("Real-Time Data")]
        public float InternalTemp1 => GetOutputValue((byte)OutputIndex.InternalTemp1);

        [JsonIgnore, Category("Real-Time Data")]
        public float InternalTemp2 => GetOutputValue((byte)OutputIndex.InternalTemp2);

        [JsonIgnore, Category("Real-Time Data")]
        public float InternalTemp3 => GetOutputValue((byte)OutputIndex.InternalTemp3);

        [JsonIgnore, Category("Real-Time Data")]
        public float ProcessorLoad => GetOutputValue((byte)OutputIndex.ProcessorLoad);

        [JsonIgnore, Category("Real-Time Data")]
        public float CAN1State => GetOutputValue((byte)OutputIndex.CAN1State);

        [JsonIgnore, Category("Real-Time Data")]
        public float CAN2State => GetOutputValue((byte)OutputIndex.CAN2State);

        [JsonIgnore, Category("Real-Time Data")]
        public float IgnitionSwitchRaw => GetOutputValue((byte)OutputIndex.IgnSWState);

        /// <summary>
        /// The raw float is treated as on above 0.5, the same threshold GetLinkValueAsString uses
        /// for IgnSWState.
        /// </summary>
        [JsonIgnore, Category("Real-Time Data")]
        public bool IgnitionSwitchOn => IgnitionSwitchRaw > 0.5f;

        [JsonIgnore, Category("Real-Time Data")]
        public string IgnitionSwitchText => IgnitionSwitchOn ? "ON" : "OFF";

        protected override string GetLinkValueAsString(OutPutLink link)
        {
            if (link == null) return "N/A";

            // The link id is narrowed to a byte before it is matched against OutputIndex. Ids with
            // no case here fall through to the base formatting.
            switch ((OutputIndex)(byte)link.OutputLinkID)
            {
                case OutputIndex.SystemStateCode:
                    // The cast truncates the float, so 2.9 is treated as state 2.
                    int stateInt = (int)link.CurrentValue;
                    Type enumType = GetOutputStatesEnumType();

                    if (Enum.IsDefined(enumType, stateInt))
                    {
                        // A defined state shows its enum description followed by the raw number.
                        // For example, 2 shows the description GetEnumDescription gives for
                        // OverCurrent, followed by " [2]".
                        return PDMobjBaseClass.GetEnumDescription((Enum)Enum.ToObject(enumType, stateInt)) + " [" + link.CurrentValue.ToString("F0") + "]";
                    }
                    // A value outside 0–8, such as 12, gives "Unknown State (12)".
                    return $"Unknown State ({stateInt})";

                case OutputIndex.MainSupplyV:
                case OutputIndex.FiveVoltRail:
                    return link.CurrentValue.ToString("F2") + " V";
                case OutputIndex.TotalSystemCurrent:
                    // The current is shown with one decimal and no unit suffix.
                    return link.CurrentValue.ToString("F1");
                case OutputIndex.InternalTemp1:
                case OutputIndex.InternalTemp2:
                case OutputIndex.InternalTemp3:
                    return link.CurrentValue.ToString("F1") + " °C";
                case OutputIndex.ProcessorLoad:
                case OutputIndex.CAN1State:
                case OutputIndex.CAN2State:
                    return link.CurrentValue.ToString("F0");
                case OutputIndex.IgnSWState:
                case OutputIndex.AccMode:
                    // Both flags use a 0.5 threshold, so 1.0 shows "ON" and 0.0 shows "OFF".
                    return link.CurrentValue > 0.5f ? "ON" : "OFF";
                default:
                    return base.GetLinkValueAsString(link);
            }
        }

/*--------------------------------------Firmware Serialization------------------------------------*/
        #region Firmware Serialization

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // 1. Call base class to handle the common header
            base.SerializeToFirmwareBinary(writer);

            // 2. Prepare collections
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).Cast<ConfigIndex>().OrderBy(c => (byte)c).ToList();
            // The trigger count and the trigger order written below both come from this list, so
            // they always agree.
            var validTriggers = GetSupportedTriggerIndices();

            // 3. Write counts for this object type
            writer.Write((byte)validCfgs.Count);
            // A null OutputLinks list is written as a count of 0.
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            writer.Write((byte)validTriggers.Count);

            // 4. Write payload sections
            SerializeConfigValues(writer, validCfgs);

            foreach (var link in OutputLinks)
            {
                // Each link is written as a 16-bit id made by LinkidToFW from this object's ID and
                // the link's output id. The reader consumes readOutCount of these.
                writer.Write((ushort)LinkidToFW(ObjectID, link.OutputLinkID));
            }

            foreach (var idx in validTriggers)
            {
                TriggerSource trig = GetTriggerSourceByIndex(idx);
                // Each trigger takes exactly one 16-bit slot. An empty trigger is written as 0, so
                // the slot count still matches the trigger count byte.
                if (trig != null)
                    writer.Write((ushort)LinkidToFW(trig.SourceObjectID, trig.OutputLinkID));
                else
                    writer.Write((ushort)0);
            }

            // 5. Serialize Pages list
            writer.Write((byte)Pages.Count);

            foreach (var page in Pages)
            {
                // The page ID goes out as a single byte, followed by a length byte and the ASCII
                // name bytes. An empty name writes only its zero length byte.
                writer.Write((byte)page.ID);

                byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(page.Name);
                writer.Write((byte)nameBytes.Length);

                if (nameBytes.Length > 0)
                {
                    writer.Write(nameBytes);
                }
            }
        }

        /// <summary>
        /// Serializes only the configuration block (for writing configs without writing object links)
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Unlike the full serializer, this method does not sort the list before writing. Here
            // SerializeConfigValues writes the floats in the order Capability.Supported returns
            // them.
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion).ToList();
            writer.Write((byte)validCfgs.Count);
            SerializeConfigValues(writer, validCfgs.Cast<ConfigIndex>().ToList());
        }

        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            foreach (var idx in validCfgs)
            {
                // Every config is written as a 4-byte float: booleans become 1 or 0, and baud
                // rates and integer settings become their numeric values. An entry with no case
                // here writes nothing, which would leave the stream shorter than the count byte
                // says.
                switch (idx)
                {
                    case ConfigIndex.CAN1ResistorEnabled: writer.Write(CAN1ResistorEnabled ? 1f : 0f); break;
                    case ConfigIndex.CAN1Baud: writer.Write((float)(int)CAN1Baud); break;
                    case ConfigIndex.CAN2ResistorEnabled: writer.Write(CAN2ResistorEnabled ? 1f : 0f); break;
                    case ConfigIndex.CAN2Baud: writer.Write((float)(int)CAN2Baud); break;
                    case ConfigIndex.MaxKeepAliveSeconds: writer.Write((float)MaxKeepAliveTime); break;
                    case ConfigIndex.CyclingIgnitionResetsChannelFaults: writer.Write(CyclingIgnitionResetsChannelFaults ? 1f : 0f); break;
                    case ConfigIndex.StatusLEDBrightness: writer.Write((float)StatusLEDBrightness); break;
                }
            }
        }

        /// <summary>
        /// The read order must exactly mirror SerializeToFirmwareBinary: the base header, the three
        /// count bytes, the config floats, the links, the triggers and then the pages.
        /// </summary>
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            // 1. Let the base class handle the common header
            base.DeserializeFromFirmwareBinary(reader);

            // 2. Prepare local collections for this object type
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            // 3. Read the counts specific to this object
            byte readCfgCount = reader.ReadByte();
            // These count bytes are read before the config count is checked, so they have already
            // been consumed from the stream if the check fails below.
            byte readOutCount = reader.ReadByte();
            byte readTrigCount = reader.ReadByte();

            // Validate config count
            if (readCfgCount != validCfgs.Count)
            {
                AppLogger.LogError($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {readCfgCount}. Extra values will be ignored.");
                // A count that differs from the supported config list stops the load before any
                // setting is changed. The exception leaves the reader partway through the stream.
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {readCfgCount}. Extra values will be ignored.");
            }

            // Read config values into dictionary
            var cfgMap = new Dictionary<ConfigIndex, float>();
            // Each float is paired with the supported entry at the same position. The supported
            // list must therefore be in the same order the writer used.
            for (int i = 0; i < readCfgCount; i++)
            {
                float val = reader.ReadSingle();
                // After the count check this test always passes. It only protects the indexing.
                if (i < validCfgs.Count)
                {
                    var cfgIdx = validCfgs[i];
                    cfgMap[cfgIdx] = val;
                }
            }

            // Apply specified config values
            if (cfgMap.TryGetValue(ConfigIndex.CAN1ResistorEnabled, out var can1Res)) CAN1ResistorEnabled = can1Res > 0.5f;
            // Values are applied through the property setters, so clamping and change
            // notifications happen just as they do for edits in the editor. Booleans use a 0.5
            // threshold, and numbers are truncated to int.
            if (cfgMap.TryGetValue(ConfigIndex.CAN1Baud, out var can1Baud)) CAN1Baud = (CanBaudRate)(int)can1Baud;
            if (cfgMap.TryGetValue(ConfigIndex.CAN2ResistorEnabled, out var can2Res)) CAN2ResistorEnabled = can2Res > 0.5f;
            if (cfgMap.TryGetValue(ConfigIndex.CAN2Baud, out var can2Baud)) CAN2Baud = (CanBaudRate)(int)can2Baud;
            // A stored float of 700 would be clamped to 600 by the setter.
            if (cfgMap.TryGetValue(ConfigIndex.MaxKeepAliveSeconds, out var keepAlive)) MaxKeepAliveTime = (int)keepAlive;
            if (cfgMap.TryGetValue(ConfigIndex.CyclingIgnitionResetsChannelFaults, out var ignReset)) CyclingIgnitionResetsChannelFaults = ignReset > 0.5f;
            if (cfgMap.TryGetValue(ConfigIndex.StatusLEDBrightness, out var statusLED)) StatusLEDBrightness = (int)statusLED;

            // 4. Apply output links and triggers
            DeserializeOutputLinksFromFirmwareBinary(reader, readOutCount);
            // Reading the links and triggers through the base helpers advances the stream past
            // those sections, so the page block is read from the correct position.
            DeserializeTriggersFromFirmwareBinary(reader, readTrigCount);

            // 5. Deserialize Pages
            var newPages = new List<PageInfo>();
            // The pages are read into a new list and assigned once at the end. The old list is
            // therefore replaced whole and raises one notification, and pages are never mixed with
            // the previous ones.
            byte pageCount = reader.ReadByte();
            for (int i = 0; i < pageCount; i++)
            {
                byte pageId = reader.ReadByte();
                byte nameLength = reader.ReadByte();
                string pageName = string.Empty;
                if (nameLength > 0)
                {
                    byte[] nameBytes = reader.ReadBytes(nameLength);
                    pageName = System.Text.Encoding.ASCII.GetString(nameBytes);
                }
                newPages.Add(new PageInfo(pageId, pageName));
            }
            // This assignment goes through the Pages setter. A device with zero pages leaves an
            // empty list here, with no default "Main" page.
            Pages = newPages;
        }
        #endregion
    }
}
