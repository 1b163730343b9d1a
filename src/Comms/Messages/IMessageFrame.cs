using EVLAZA.Comms.Messages.Enumerations;
using System;
using System.Collections.Generic;

namespace EVLAZA.Comms.Messages
{
    /// <summary>
    /// IMessageFrame interface defines the structure of a set of bytes used for comunications with a device.
    /// </summary>
    public interface IMessageFrame
    {
        /// <summary>
        /// Gets the MessageType of the message
        /// </summary>
        Enumerations.Type.MessageType Type { get; }

        /// <summary>
        /// Gets the Message class of the message
        /// </summary>
        Enumerations.Class.MessageClass Class { get; }

        /// <summary>
        /// Gets the command of the message
        /// </summary>
        Enumerations.Commands.MessageCommand Command { get; }

        /// <summary>
        /// Gets the payload (aka body) of the message 
        /// </summary>
        List<byte> Payload { get; }

        /// <summary>
        /// Writes the message frame into a collection of bytes
        /// </summary>
        /// <returns>The collection of bytes in the message</returns>
        byte[] ToArray();
    }
}
