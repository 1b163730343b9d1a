using System.Linq;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Comms.Messages.FirmwareUpdate
{
    public class RegionInfoGetRequest : MessageRequest
    {
        public int RegionIdx { get; private set; }

        /// <summary>
        /// Parses a region info get request from a payload array of bytes
        /// </summary>
        public RegionInfoGetRequest(byte[] payload) : base(MessageType.REQ, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.RegionInfoGet)
        {
            // The payload must hold at least one byte; an empty array throws
            // IndexOutOfRangeException. Only the first byte is kept.
            RegionIdx = payload[0];
            // construct payload for request
            Payload.Add(payload[0]);
        }
    }
}
