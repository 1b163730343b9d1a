/*
 * Implements the message, request and response visitor interfaces with an entity result; its
 * ToEntity throws an exception for every frame.
 */
using System;

namespace EVLAZA.Comms.Messages
{
    /// <summary>
    /// Convert <see cref="MessageFrame"/> into Entity
    /// </summary>
    public class MessageFrameAsEntity : IMessageVisitor<IEntity>, IMessageRequestVisitor<IEntity>, IMessageResponseVisitor<IEntity>
    {
        public IEntity ToEntity(MessageFrame frame)
        {
            throw new Exception("Not implemented yet");
        }
    }
}
