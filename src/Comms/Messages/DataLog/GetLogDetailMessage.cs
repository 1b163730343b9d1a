/*
 * Requests the detail of one log by a 16-bit index and parses the reply into a log summary plus
 * the ids of the channels recorded in it. The reply holds a status byte, then an 18-byte summary,
 * then two bytes per channel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.DataLog
{
    public class GetLogDetailRequest : MessageRequest
    {
        public GetLogDetailRequest(UInt16 idx) : base(MessageType.REQ, MessageClass.DataLog, Enumerations.Commands.DataLogCommand.GetLogDetail)
        {
            Payload.AddRange(BitConverter.GetBytes(idx));
        }
    }

    public class GetLogDetailResponse : MessageResponse
    {
        public LogInfo Summary { get; protected set; }
        public List<UInt16> ChanIds { get; protected set; }
        public GetLogDetailResponse(byte[] payload) : base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.GetLogDetail, payload)
        {
            // On a failed status, Summary keeps its default value and ChanIds stays null.
            if (!Status.IsSuccessful()) return;
            Summary = new LogInfo(payload, 1);

            // Channel ids start after the status byte and the 18-byte summary: 1 + 18 = 19.
            int off = 19;
            ChanIds = new List<UInt16>(Summary.NumOfChannels);
            for (int i = 0; i < Summary.NumOfChannels; i++)
            {
                ChanIds.Insert(i, BitConverter.ToUInt16(payload, off));
                off += 2;
            }
        }
    }
}
