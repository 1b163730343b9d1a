/*
 * Pairs a DeviceCommsStatus value with a display message and provides shared preset instances for
 * each connection state. Equality, hashing and the == and != operators compare only the status
 * value and ignore Message. Two instances with the same status but different text are therefore
 * interchangeable in comparisons, dictionaries and sets.
 */
using System;

namespace EVLAZA.Comms
{
    public class DeviceStatus
    {
        public static DeviceStatus CLOSED = new DeviceStatus(DeviceCommsStatus.CLOSED, "Disconnected");
        public static DeviceStatus UNKNOWN = new DeviceStatus(DeviceCommsStatus.UNKNOWN, "Unknown");
        public static DeviceStatus OPENED = new DeviceStatus(DeviceCommsStatus.OPENED, "Port Opened");     
        public static DeviceStatus CONNECTED = new DeviceStatus(DeviceCommsStatus.CONNECTED, "Connected");
        public static DeviceStatus INITIALIZING = new DeviceStatus(DeviceCommsStatus.INITIALIZING, "Initializing");
        public static DeviceStatus OFFLINE = new DeviceStatus(DeviceCommsStatus.OFFLINE_MODE, "Offline");
        public static DeviceStatus WAITING_TO_RECONNECT = new DeviceStatus(DeviceCommsStatus.WAITING_TO_RECONNECT, "Reconnecting");

        public DeviceCommsStatus DeviceCommsStatus { get; private set; }
        public string Message { get; private set; }

        public DeviceStatus(DeviceCommsStatus status, string message)
        {
            DeviceCommsStatus = status;
            Message = message;
        }

        /// <summary>
        /// Compares statuses only, so new DeviceStatus(DeviceCommsStatus.CLOSED, "x") ==
        /// DeviceStatus.CLOSED is true.
        /// </summary>
        public static bool operator ==(DeviceStatus obj1, DeviceStatus obj2)
        {
            // A null operand is equal only to another null operand.
            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return ReferenceEquals(obj1, obj2);
            }
            return obj1.DeviceCommsStatus == obj2.DeviceCommsStatus;
        }

        public static bool operator !=(DeviceStatus obj1, DeviceStatus obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Also accepts a bare DeviceCommsStatus, so
        /// DeviceStatus.CLOSED.Equals(DeviceCommsStatus.CLOSED) is true; the == operator has no
        /// such overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DeviceStatus)
            {
                return DeviceCommsStatus.Equals(((DeviceStatus)obj).DeviceCommsStatus);
            }
            if (obj is DeviceCommsStatus commsStatus)
            {
                return DeviceCommsStatus.Equals(commsStatus);
            }
            return false;
        }

        /// <summary>
        /// Hashing only the status keeps the hash consistent with Equals, which also ignores
        /// Message.
        /// </summary>
        public override int GetHashCode()
        {
            return DeviceCommsStatus.GetHashCode();
        }
    }
}
