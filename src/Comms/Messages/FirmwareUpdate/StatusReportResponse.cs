/*
 * Status report response for firmware update, built either from a MessageStatus to send or from a
 * received payload.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Comms.Messages.FirmwareUpdate
{
    public class StatusReportResponse : MessageResponse
    {
        /// <summary>
        /// Carries only the status given; no payload bytes are added here.
        /// </summary>
        public StatusReportResponse(MessageStatus status) : base(MessageType.RSP, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.StatusReport, status)
        {
            // do nothing
        }

        public StatusReportResponse(byte[] payload) : base(MessageType.RSP, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.StatusReport, payload)
        {
            // do nothing
        }
    }
}
