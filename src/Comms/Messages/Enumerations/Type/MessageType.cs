/*
 * Defines the two message types, request with byte 0x00 and response with 0x0F, as constants of
 * private nested subclasses.
 */
using System;

namespace EVLAZA.Comms.Messages.Enumerations.Type
{
    public abstract class MessageType : Enumeration
    {

        protected MessageType(byte value, string name) : base(value, name)
        {
        }

        public static MessageType REQ = new RequestMessageType();
        public static MessageType RSP = new ResponseMessageType();

        // Definition of all message types

        public static implicit operator byte(MessageType e) => e.Value;

        /// <summary>
        /// Any byte other than 0x00 or 0x0F, for example 0x01, makes the conversion throw
        /// InvalidOperationException.
        /// </summary>
        public static implicit operator MessageType(byte e) => FromValue<MessageType>(e);
        
        private class RequestMessageType : MessageType
        {
            public RequestMessageType() : base(0x00, "Request") { }
        }

        private class ResponseMessageType : MessageType
        {
            public ResponseMessageType() : base(0x0F, "Response") { }
        }

    }
}
