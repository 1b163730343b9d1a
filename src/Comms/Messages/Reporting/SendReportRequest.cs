/*
 * Builds a send-report request that lists the object ids to report, as a 16-bit count followed by
 * each id as 16 bits.
 */
using EVLAZA.Comms.Messages.DataLog;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Comms.Messages.Reporting
{
    public class SendReportRequest : MessageRequest
    {
        public bool Enabled { get; private set; }
        public SendReportRequest(List<int> ObjectIds) : base(MessageType.REQ, MessageClass.Reporting, ReportingCommand.SendReport)
        {
            List<byte> ids = new();
            ids.AddRange(BitConverter.GetBytes((ushort)ObjectIds.Count));
            // Ids 5 and 300 give 6 bytes: the count 2, then 5, then 300, each in host byte order.
            // Ids above 65535 keep only their low 16 bits.
            foreach (var objectId in ObjectIds)
            {
                var obj_tmp = (UInt16)objectId;
                ids.AddRange(BitConverter.GetBytes(obj_tmp));
            }
            Payload.AddRange(ids);
        }
    }
}
