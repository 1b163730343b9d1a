/*
 * Pairs the erase-log request, which carries one log-index byte, with its reply, which adds a log
 * id after the status byte.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.DataLog
{
    public class EraseLogRequest : MessageRequest
    {
        public EraseLogRequest( byte LogIdx) : base(MessageType.REQ, MessageClass.DataLog, Enumerations.Commands.DataLogCommand.EraseLog)
        {
            Payload.Add(LogIdx);
        }
    }

    public class EraseLogResponse : MessageResponse
    {
        public byte LogId { get; protected set; }
        public EraseLogResponse(byte[] payload) : base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.EraseLog, payload)
        {
            // Byte 0 holds the status, so the id is byte 1.
            LogId = payload[1];
        }
    }
}
