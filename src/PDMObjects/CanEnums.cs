/*
 * Defines CAN settings: which of two buses to use, what to do on a CAN timeout, and the bus bit
 * rate in bits per second. Each value carries a Description attribute with display text.
 */
using System.ComponentModel;

namespace EVLAZA.PDMObjects
{
    public enum CANBus : byte
    {
        CAN1 = 0,
        CAN2 = 1
    }

    public enum CANPOTimeoutMode : byte
    {
        [Description("Hold Last State")] HoldLastState = 0,
        [Description("Release Control")] ReleaseControl = 1,
        [Description("Force Off")] ForceOff = 2
    }

    public enum CanBaudRate
    {
        [Description("125 kbps")] Baud125k = 125000,
        [Description("250 kbps")] Baud250k = 250000,
        [Description("500 kbps")] Baud500k = 500000,
        [Description("1 Mbps")] Baud1000k = 1000000
    }
}
