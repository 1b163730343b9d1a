/*
 * Base for request frames that carry a 16-bit entity id. The constructor stores Id and appends its
 * two bytes, in BitConverter's host order, so the id opens the payload.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;

namespace EVLAZA.Comms.Messages
{
    public abstract class EntityMessageRequest : MessageRequest, IEntityMessageRequest
    {
        public ushort Id { get; set; }

        public EntityMessageRequest(MessageType messageType,
                                    MessageClass messageClass,
                                    MessageCommand commandId,
                                    ushort id) : base(messageType, messageClass, commandId)
        {
            Id = id;

            // Setting Id later leaves these bytes unchanged.
            Payload.AddRange(BitConverter.GetBytes(id));
        }
    }
}
