using System;

namespace EVLAZA.Comms.Messages
{
    public class MessageVisitorAdapter : MessageVisitorAdapter<object>, IMessageVisitor { }

    /// <summary>
    /// Adapter for all methods in IMessageVisitor
    /// MessageFrameReceived - throws a Not implemented exception
    /// MessageFrameSent - throws a Not implemented exception
    /// 
    /// </summary>
    public class MessageVisitorAdapter<T> : IMessageVisitor<T>
    {
        private IMessageRequestVisitor<T> messageRequestVisitor = new MessageRequestVisitorAdapter<T>();
        private IMessageResponseVisitor<T> messageResponseVisitor = new MessageResponseVisitorAdapter<T>();

        /// <summary>
        /// Both handlers always throw, so this adapter must not be subscribed to frame events as it
        /// stands.
        /// </summary>
        public void MessageFrameReceived(object sender, MessageFrame e)
        {
            throw new Exception("Not implemented");
        }

        public void MessageFrameSent(object sender, MessageFrame e)
        {
            throw new Exception("Not implemented");
        }
    }
}
