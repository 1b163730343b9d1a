/*
 * Describes the reply expected for a request: whether there is one, its type, class and command,
 * and an optional 16-bit id.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Models;
using EVLAZA.Comms.Messages.Modules;
using EVLAZA.Comms.Messages.Reporting;
using EVLAZA.Comms.Messages.Sys;
using System;

namespace EVLAZA.Comms.Messages
{
    public class ResponseInfo
    {
        public bool HasResponse { get; private set; }
        public MessageType Type { get; private set; }
        public MessageClass Class { get; private set; }
        public MessageCommand Command { get; private set; }
        public bool HasId { get; private set; }
        public ushort Id { get; private set; }

        /// <summary>
        /// Means no reply is expected; type, class, command and id keep their default values.
        /// </summary>
        public ResponseInfo()
        {
            HasResponse = false;
        }

        /// <summary>
        /// The two shorter typed constructors chain here, so every typed info has HasResponse set
        /// to true.
        /// </summary>
        public ResponseInfo(MessageType type, MessageClass cls, MessageCommand command, bool hasId, ushort id)
        {
            HasResponse = true;
            Type = type;
            Class = cls;
            Command = command;
            HasId = hasId;
            Id = id;
        }

        /// <summary>
        /// Without an id, HasId is false and Id is 0.
        /// </summary>
        public ResponseInfo(MessageType type, MessageClass cls, MessageCommand command) : this(type, cls, command, false, 0) { }

        /// <summary>
        /// Supplying an id sets HasId to true.
        /// </summary>
        public ResponseInfo(MessageType type, MessageClass cls, MessageCommand command, ushort id) : this(type, cls, command, true, id) { }



    }
}
