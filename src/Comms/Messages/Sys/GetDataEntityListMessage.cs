/*
 * Requests the ids of all data entities of one object type and parses the reply as a status byte,
 * a 16-bit count and that many 16-bit ids.
 */
using System;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Status;

namespace EVLAZA.Comms.Messages.Sys
{
    public class GetDataEntityListRequest : MessageRequest
    {
        public ObjectType Type { get; }
        public GetDataEntityListRequest(ObjectType type) : base(MessageType.REQ, MessageClass.Sys, SysCommand.GetDataEntityList)
        {
            Type = type;
            Payload.Add(Convert.ToByte((byte)Type));
        }
    }

    public class GetDataEntityListResponse : MessageResponse
    {
        /// <summary>
        /// Hides the base Status with a read-only property; both are read from byte 0, so they hold
        /// the same value.
        /// </summary>
        public new MessageStatus Status { get; }
        public ushort NumDataEntities { get; }
        public ushort[] Ids { get; }

        public GetDataEntityListResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.GetDataEntityList, payload)
        {

            int index = 0;
            Status = (MessageStatus)payload[index++];
            NumDataEntities = BitConverter.ToUInt16(payload, index);
            index += 2;
            Ids = new ushort[NumDataEntities];
            // Ids follow the count at byte 3, two bytes each, so three ids occupy bytes 3 to 8.
            for (int i = 0; i < NumDataEntities; i++)
            {
                Ids[i] = BitConverter.ToUInt16(payload, index);
                index += 2;
            }
        }
    }
}
