/*
 * Models a status-reporting object whose 64 float outputs sit in fixed index bands: 0–23 power
 * output currents, 24–47 power output states and 48–63 analog input voltages. The channel getters
 * turn a 1-based channel number into an index in the right band and read it through the base
 * class's GetOutputValue. GetLinkValueAsString formats a linked value according to the band its
 * link ID falls in. In firmware binary form the base-class data is followed by three count bytes
 * (configs, output links, triggers) and then one 16-bit ID per output link. Reading expects the
 * same layout and rejects any nonzero config count, and the object has no trigger sources.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;


#endregion

namespace EVLAZA.PDMObjects
{
    public class objStatusReporting : PDMobjBaseClass
    {
        #region Constructors

        /// <summary>
        /// JSON deserialization builds the object through this constructor, which passes the stored
        /// ObjectVersion to the base class.
        /// </summary>
        [JsonConstructor]
        public objStatusReporting(int ObjectVersion) : base(ObjectVersion)
        {
            // Statically defines 64 outputs; configuration loaded from firmware dynamically via OutputLinks.
        }

        #endregion

        #region Properties

        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.StatusReporting;

        [JsonIgnore]
        protected override string DefaultBaseName => "Status";

        /// <summary>
        /// False keeps the object off the map.
        /// </summary>
        [JsonIgnore]
        public override bool hasVisualRepresentation => false; // Set to true to show in map

        /// <summary>
        /// Returns the enumeration type for output states.
        /// </summary>
        /// <returns>Type of the enumeration.</returns>
        public override Type GetOutputStatesEnumType()
        {
            // Status values can be named through the OutputStates codes defined further down.
            return typeof(OutputStates);
        }

        #endregion

        #region OutputIndex Enum
        
        /// <summary>
        /// 64-entry float array of status values.
        /// Layout: [0-23] PO_ Current, [24-47] PO_ Status, [48-63] Analog_In_ Voltage
        /// </summary>
        public enum OutputIndex : byte
        {
            /// <summary>
            /// Each member's byte value is its index in the 64-value array, so a band's index is
            /// its first value plus channel minus one.
            /// </summary>
            [Description("PO Current 1")] [FirmwareRange(2)] POCurrent1 = 0,
            [Description("PO Current 2")] [FirmwareRange(2)] POCurrent2 = 1,
            [Description("PO Current 3")] [FirmwareRange(2)] POCurrent3 = 2,
            [Description("PO Current 4")] [FirmwareRange(2)] POCurrent4 = 3,
            [Description("PO Current 5")] [FirmwareRange(2)] POCurrent5 = 4,
            [Description("PO Current 6")] [FirmwareRange(2)] POCurrent6 = 5,
            [Description("PO Current 7")] [FirmwareRange(2)] POCurrent7 = 6,
            [Description("PO Current 8")] [FirmwareRange(2)] POCurrent8 = 7,
            [Description("PO Current 9")] [FirmwareRange(2)] POCurrent9 = 8,
            [Description("PO Current 10")] [FirmwareRange(2)] POCurrent10 = 9,
            [Description("PO Current 11")] [FirmwareRange(2)] POCurrent11 = 10,
            [Description("PO Current 12")] [FirmwareRange(2)] POCurrent12 = 11,
            [Description("PO Current 13")] [FirmwareRange(2)] POCurrent13 = 12,
            [Description("PO Current 14")] [FirmwareRange(2)] POCurrent14 = 13,
            [Description("PO Current 15")] [FirmwareRange(2)] POCurrent15 = 14,
            [Description("PO Current 16")] [FirmwareRange(2)] POCurrent16 = 15,
            [Description("PO Current 17")] [FirmwareRange(2)] POCurrent17 = 16,
            [Description("PO Current 18")] [FirmwareRange(2)] POCurrent18 = 17,
            [Description("PO Current 19")] [FirmwareRange(2)] POCurrent19 = 18,
            [Description("PO Current 20")] [FirmwareRange(2)] POCurrent20 = 19,
            [Description("PO Current 21")] [FirmwareRange(2)] POCurrent21 = 20,
            [Description("PO Current 22")] [FirmwareRange(2)] POCurrent22 = 21,
            [Description("PO Current 23")] [FirmwareRange(2)] POCurrent23 = 22,
            [Description("PO Current 24")] [FirmwareRange(2)] POCurrent24 = 23,

            [Description("PO Status 1")] [FirmwareRange(2)] POStatus1 = 24,
            [Description("PO Status 2")] [FirmwareRange(2)] POStatus2 = 25,
            [Description("PO Status 3")] [FirmwareRange(2)] POStatus3 = 26,
            [Description("PO Status 4")] [FirmwareRange(2)] POStatus4 = 27,
            [Description("PO Status 5")] [FirmwareRange(2)] POStatus5 = 28,
            [Description("PO Status 6")] [FirmwareRange(2)] POStatus6 = 29,
            [Description("PO Status 7")] [FirmwareRange(2)] POStatus7 = 30,
            [Description("PO Status 8")] [FirmwareRange(2)] POStatus8 = 31,
            [Description("PO Status 9")] [FirmwareRange(2)] POStatus9 = 32,
            [Description("PO Status 10")] [FirmwareRange(2)] POStatus10 = 33,
            [Description("PO Status 11")] [FirmwareRange(2)] POStatus11 = 34,
            [Description("PO Status 12")] [FirmwareRange(2)] POStatus12 = 35,
            [Description("PO Status 13")] [FirmwareRange(2)] POStatus13 = 36,
            [Description("PO Status 14")] [FirmwareRange(2)] POStatus14 = 37,
            [Description("PO Status 15")] [FirmwareRange(2)] POStatus15 = 38,
            [Description("PO Status 16")] [FirmwareRange(2)] POStatus16 = 39,
            [Description("PO Status 17")] [FirmwareRange(2)] POStatus17 = 40,
            [Description("PO Status 18")] [FirmwareRange(2)] POStatus18 = 41,
            [Description("PO Status 19")] [FirmwareRange(2)] POStatus19 = 42,
            [Description("PO Status 20")] [FirmwareRange(2)] POStatus20 = 43,
            [Description("PO Status 21")] [FirmwareRange(2)] POStatus21 = 44,
            [Description("PO Status 22")] [FirmwareRange(2)] POStatus22 = 45,
            [Description("PO Status 23")] [FirmwareRange(2)] POStatus23 = 46,
            [Description("PO Status 24")] [FirmwareRange(2)] POStatus24 = 47,

            [Description("Analog In Voltage 1")] [FirmwareRange(2)] AnalogInVoltage1 = 48,
            [Description("Analog In Voltage 2")] [FirmwareRange(2)] AnalogInVoltage2 = 49,
            [Description("Analog In Voltage 3")] [FirmwareRange(2)] AnalogInVoltage3 = 50,
            [Description("Analog In Voltage 4")] [FirmwareRange(2)] AnalogInVoltage4 = 51,
            [Description("Analog In Voltage 5")] [FirmwareRange(2)] AnalogInVoltage5 = 52,
            [Description("Analog In Voltage 6")] [FirmwareRange(2)] AnalogInVoltage6 = 53,
            [Description("Analog In Voltage 7")] [FirmwareRange(2)] AnalogInVoltage7 = 54,
            [Description("Analog In Voltage 8")] [FirmwareRange(2)] AnalogInVoltage8 = 55,
            [Description("Analog In Voltage 9")] [FirmwareRange(2)] AnalogInVoltage9 = 56,
            [Description("Analog In Voltage 10")] [FirmwareRange(2)] AnalogInVoltage10 = 57,
            [Description("Analog In Voltage 11")] [FirmwareRange(2)] AnalogInVoltage11 = 58,
            [Description("Analog In Voltage 12")] [FirmwareRange(2)] AnalogInVoltage12 = 59,
            [Description("Analog In Voltage 13")] [FirmwareRange(2)] AnalogInVoltage13 = 60,
            [Description("Analog In Voltage 14")] [FirmwareRange(2)] AnalogInVoltage14 = 61,
            [Description("Analog In Voltage 15")] [FirmwareRange(2)] AnalogInVoltage15 = 62,
            [Description("Analog In Voltage 16")] [FirmwareRange(2)] AnalogInVoltage16 = 63
        }

        #endregion

        #region Output States (generic PDM output states)

        /// <summary>
        /// These are numeric state codes, and code 0 means Invalid.
        /// </summary>
        public enum OutputStates
        {
            [Description("Invalid")]
            Invalid = 0,
            [Description("Off")]
            Off = 1,
            [Description("In-Rush Timer")]
            InRushTmr = 2,
            [Description("On")]
            On = 3,
            [Description("Overcurrent Retry Timeout")]
            OvercurrentRetryTimeout = 4,
            [Description("Fault")]
            Fault = 5
        }

        #endregion

        #region Methods

        public override string GetObjectTypeAsString()
        {
            return "Status Reporting";
        }

        public override string ToString()
        {
            // Display text is just the object's Name.
            return this.Name;
        }

        public float GetPOCurrent(int channel)
        {
            // Channels are 1-based, so channel 1 reads index 0 and channel 24 reads index 23. Any
            // other channel throws before anything is read.
            if (channel < 1 || channel > 24) throw new ArgumentOutOfRangeException(nameof(channel), "PO current channel must be 1-24.");
            return GetOutputValue(channel - 1);
        }

        public float GetPOStatus(int channel)
        {
            if (channel < 1 || channel > 24) throw new ArgumentOutOfRangeException(nameof(channel), "PO status channel must be 1-24.");
            // The status band starts at 24, so channel 5 reads index 28, which is POStatus5.
            return GetOutputValue(24 + channel - 1);
        }

        public float GetAnalogInVoltage(int channel)
        {
            if (channel < 1 || channel > 16) throw new ArgumentOutOfRangeException(nameof(channel), "Analog input channel must be 1-16.");
            // The voltage band starts at 48 and has only 16 channels, so channel 16 reads index
            // 63, the last one.
            return GetOutputValue(48 + channel - 1);
        }

        [JsonIgnore]
        [Category("Real-Time Data")]
        public System.Collections.Generic.List<float> OrderedStatusValues
        {
            get
            {
                // Each get builds a new list of all 64 values in index order. Changing the
                // returned list does not change the object. JsonIgnore keeps this read-time data
                // out of saved JSON.
                var list = new System.Collections.Generic.List<float>(64);
                for (int i = 0; i < 64; i++)
                {
                    list.Add(GetOutputValue(i));
                }
                return list;
            }
        }

        protected override string GetLinkValueAsString(OutPutLink link)
        {
            // A missing link shows as "N/A" instead of throwing.
            if (link == null) return "N/A";
            int id = link.OutputLinkID;
            
            // The formatting is chosen by the link's ID band. For example, ID 10 with value 3.7
            // gives "3 A", because the int cast cuts off the fraction.
            if (id >= 0 && id <= 23) // Current
            {
                return ((int)link.CurrentValue).ToString() + " A";
            }
            else if (id >= 24 && id <= 47) // Status
            {
                // Status values print as bare integers, so 3.0 shows as "3".
                return ((int)link.CurrentValue).ToString();
            }
            else if (id >= 48 && id <= 63) // Voltage
            {
                // Voltages keep two decimals, so 12.3 shows as "12.30 V".
                return link.CurrentValue.ToString("F2") + " V";
            }
            
            // IDs outside 0–63, including negative ones, fall back to the base class's formatting.
            return base.GetLinkValueAsString(link);
        }

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            #region Function Impl

            base.SerializeToFirmwareBinary(writer);
            // The count bytes must come in this order, configs then links then triggers, because
            // DeserializeFromFirmwareBinary reads them in the same order. The config count is
            // always zero.
            writer.Write((byte)0); // Config 0 count
            // A null OutputLinks list writes a link count of 0 and then no IDs.
            writer.Write((byte)(OutputLinks?.Count ?? 0));
            // The trigger count is written as 0 here, but the reader takes whatever count the
            // stream holds.
            writer.Write((byte)0); // Triggers count = 0 (PDM_STAT has no Events)

            if (OutputLinks != null)
            {
                foreach (var link in OutputLinks)
                {
                    // Each link ID is converted with this object's ObjectID through LinkidToFW and
                    // written as 2 bytes. The number of IDs written matches the count byte above.
                    writer.Write((ushort)PDMobjBaseClass.LinkidToFW(this.ObjectID, link.OutputLinkID));
                }
            }

            #endregion
        }

        /// <summary>
        /// The only config data written is a single zero count byte.
        /// </summary>
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Status Reporting has no configs to write
            writer.Write((byte)0);
        }

        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            #region Function Impl

            base.DeserializeFromFirmwareBinary(reader);

            // These three bytes mirror the count order written by SerializeToFirmwareBinary.
            byte configCount = reader.ReadByte();
            byte outputLinkCount = reader.ReadByte();
            byte eventCount = reader.ReadByte();

            // A nonzero config count is logged and then thrown, before any links are read. Without
            // this check, config bytes would be read as link data.
            if (configCount != 0)
            {
                AppLogger.LogError($"StatusReporting: Expected 0 configs, but got {configCount}.");
                throw new InvalidOperationException($"StatusReporting: Expected 0 configs, but got {configCount}.");
            }

            // Links must be read before triggers because they come first in the stream. The
            // trigger count is passed on as read, even though serialization always writes 0.
            DeserializeOutputLinksFromFirmwareBinary(reader, outputLinkCount);
            DeserializeTriggersFromFirmwareBinary(reader, eventCount);

            #endregion
        }

        protected override TriggerSource GetTriggerSourceByIndex(Enum index)
        {
            // Returns null for every index, since this object has no trigger sources.
            return null; // No triggers needed
        }
        
        #endregion
    }
}
