/*
 * Pairs the format-memory request, which adds no payload bytes of its own, with its reply, whose
 * only parsed field is the status that the base class reads from byte 0.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.DataLog
{
    public class FormatMemoryRequest : MessageRequest
    {
        public FormatMemoryRequest() : base(MessageType.REQ, MessageClass.DataLog, Enumerations.Commands.DataLogCommand.FormatMemory)
        {
        }
    }

    public class FormatMemoryResponse : MessageResponse
    {
        public FormatMemoryResponse(byte[] payload) : base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.FormatMemory, payload)
        {
        }
    }
}
