/*
 * Lists the communication states of a device connection, from unknown through initializing.
 */
namespace EVLAZA.Comms
{
    public enum DeviceCommsStatus
    {
        UNKNOWN = -1,
        CLOSED = 0,
        OPENED = 1,
        CONNECTED = 2,
        OFFLINE_MODE = 3,
        WAITING_TO_RECONNECT = 4,
        INITIALIZING = 5
    }
}
