/*
 * Firmware-facing index enums for the analog input: config slots, output slots and triggers. Each
 * tagged member is valid from object version 1, so Capability can filter them by version.
 */
namespace EVLAZA.PDMObjects
{
    public partial class objAnalogInput
    {
        public enum ConfigIndex : byte
        {
            [FirmwareRange(1)] SourcePin = 0,
            [FirmwareRange(1)] PullUp,
            [FirmwareRange(1)] FilterLevel,
        }

        public enum OutputIndex : byte                      //Index for Vout, value toggle externals and Trfm
        {
            [System.ComponentModel.Description("Current Voltage")][FirmwareRange(1)] CurrentV = 0,
            [System.ComponentModel.Description("After Tfr Function")][FirmwareRange(1)] ReadingAfterTfrFunc,
        }

        public enum TriggerIndex : byte
        {
        }
    }
}
