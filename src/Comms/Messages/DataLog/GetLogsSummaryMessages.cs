/*
 * Requests the list of stored logs and parses the reply into one LogInfo per log. The reply holds
 * a status byte, a 16-bit log count at byte 1, and 18-byte summaries starting at byte 11.
 */
using System;
using System.Collections.Generic;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.DataLog
{
    public class GetLogsSummaryRequest : MessageRequest
    {
        public GetLogsSummaryRequest() : base(MessageType.REQ, MessageClass.DataLog, Enumerations.Commands.DataLogCommand.GetLogsSummary)
        {
        }
    }

    public class GetLogsSummaryResponse : MessageResponse
    {
        public UInt16 NumLogs { get; protected set; }
        public List<LogInfo> LogsSummaries{ get; protected set; }
        public GetLogsSummaryResponse(byte[] payload) : base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.GetLogsSummary, payload)
        {
            NumLogs = BitConverter.ToUInt16(payload, 1);
            LogsSummaries = new List<LogInfo>(NumLogs);
            for(int i=0; i<NumLogs; i++)
            {
                // Summary i begins at 11 + i * 18, so the second one starts at byte 29.
                LogInfo li = new LogInfo(payload, 11 + i * 18);
                LogsSummaries.Add(li);
            }
        }
    }
}
