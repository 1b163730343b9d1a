/*
 * Wraps a received start firmware update reply, fixing type, class and command and handing the raw
 * payload to the MessageResponse constructor.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Comms.Messages.FirmwareUpdate
{
    public class StartFWUpdateResponse : MessageResponse
    {
        public StartFWUpdateResponse(byte[] payload) : base(MessageType.RSP, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.StartFirmwareUpdate, payload)
        {
            // do nothing
        }
    }
}
