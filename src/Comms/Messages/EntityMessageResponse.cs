/*
 * Base for response frames that carry a 16-bit entity id, read in host order from bytes 1 and 2 of
 * the payload passed in.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;

namespace EVLAZA.Comms.Messages
{
    public abstract class EntityMessageResponse : MessageResponse, IEntityMessageResponse
    {
        public ushort Id { get; set; }

        public EntityMessageResponse(MessageType messageType,
                                     MessageClass messageClass,
                                     MessageCommand commandId,
                                     byte[] payload) : base(messageType, messageClass, commandId, payload)
        {
            // Byte 0 comes before the id, so the payload needs at least three bytes.
            Id = BitConverter.ToUInt16(payload, 1);
        }
    }
}
