/*
 * Base for every reply frame: it passes type, class, command and payload to MessageFrame and
 * exposes the first payload byte as the status.
 */
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages
{
    public abstract class MessageResponse : MessageFrame, IMessageResponse
    {
        #region PUBLIC_PROPERTIES

        public MessageStatus Status
        {
            get; protected set;
        }

        /// <summary>
        /// Builds a reply that carries only a status, as a one-byte payload.
        /// </summary>
        public MessageResponse(MessageType messageType, MessageClass messageClass, MessageCommand commandId, MessageStatus status) : this(messageType, messageClass, commandId, new byte[] { (byte)status })
        {
        }

        public MessageResponse(MessageType messageType, MessageClass messageClass, MessageCommand commandId, byte[] payload) : base(messageType, messageClass, commandId, payload)
        {
            // An empty payload throws here, so every reply needs at least the status byte.
            Status = (MessageStatus)payload[0];
         
        }
        #endregion PUBLIC_PROPERTIES
    }
}
