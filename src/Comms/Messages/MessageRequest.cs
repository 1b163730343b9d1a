/*
 * Base for request frames: both constructors pass type, class, command and a payload straight to
 * MessageFrame, and the three-argument form passes null, so the payload starts empty.
 */
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages
{
    public abstract class MessageRequest : MessageFrame, IMessageRequest
    {
        public MessageRequest(MessageType messageType, MessageClass messageClass, MessageCommand commandId) : this(messageType, messageClass, commandId, null)
        {
        }

        public MessageRequest(MessageType messageType, MessageClass messageClass, MessageCommand commandId, byte[] payload) : base(messageType, messageClass, commandId, payload)
        {
        }
    }
}
