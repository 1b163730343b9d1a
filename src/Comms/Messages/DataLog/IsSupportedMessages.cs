/*
 * Sends an empty data-log query and reads two 16-bit limits from the reply, a maximum frequency
 * and a maximum channel count.
 */
using System;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.DataLog
{
    public class IsSupportedRequest : MessageRequest
    {
        public IsSupportedRequest() : base(MessageType.REQ, MessageClass.DataLog, Enumerations.Commands.DataLogCommand.IsSupported)
        {
        }
    }

    public class IsSupportedResponse : MessageResponse
    {
        public UInt16 MaxFrequency { get; private set; }
        public UInt16 MaxNumChans { get; private set; }
        public IsSupportedResponse(byte[] payload) : base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.IsSupported, payload)
        {
            // Both values follow the status byte, at bytes 1–2 and 3–4, in host byte order; a
            // payload shorter than five bytes throws.
            MaxFrequency = BitConverter.ToUInt16(payload, 1);
            MaxNumChans = BitConverter.ToUInt16(payload, 3);
        }
    }
}
