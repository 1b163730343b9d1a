/*
 * Decodes a raw frame by walking a tree of factories, each of which reads one selector byte and
 * hands the rest to a child factory. The root keys on the message type byte and sends requests and
 * responses to separate factories, which then key on the class byte. A missing key logs an error
 * and yields null, and the root also turns any exception into a null result.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Factory.Class;
using EVLAZA.Comms.Messages.Factory.Type;
using EVLAZA.Util.Log;
using System;

namespace EVLAZA.Comms.Messages.Factory
{

    public class AbstractMessageFactory : IMessageFactory
    {
        /// <summary>
        /// Maps one selector byte to the factory that parses the remaining bytes; subclasses fill
        /// it in their constructors.
        /// </summary>
        protected System.Collections.Generic.Dictionary<byte, IMessageFactory> MessageFactories { get; private set; } = new System.Collections.Generic.Dictionary<byte, IMessageFactory>();

        public virtual MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame mf = null;

            if (MessageFactories.TryGetValue(bytes[index], out IMessageFactory factory))
            {
                // The child reads from index + 1, so each level consumes exactly one selector
                // byte.
                mf = MessageFactories[bytes[index]].createMessage(bytes, index + 1);
            }
            else
            {
                // The log labels bytes 2, 3 and 4 as type, class and command id, whatever the
                // index.
                Logger.LogError("{0}:{1}:[byte = {2}] [index = {3}] Factory not found [ factory = {4}].([MessageType={5}] [MessageClass={6}] [MessageCommandId={7}])", "AbstractMessageFactory", "createMessage", bytes[index], index, GetType().Name, bytes[2], bytes[3], bytes[4]);
            }

            return mf;
        }

        static private ILogger Logger { get; set; } = LogRepository.Instance["Core"];
    }

    public class MessageFactory : AbstractMessageFactory
    {
        public MessageFactory()
        {
            MessageFactories.Add((byte)MessageType.REQ, new MessageRequestFactory());
            MessageFactories.Add((byte)MessageType.RSP, new MessageResponseFactory());
        }

        static private ILogger Logger { get; set; } = LogRepository.Instance["Core"];

        public override MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame mf = null;
            try
            {
                mf = base.createMessage(bytes, index);
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Unexpected exception:{2}{3}.", "MessageFactory", "createMessage", Environment.NewLine, e.StackTrace);
            }

            if (mf == null)
            {
                Logger.LogVerbose("{0}:{1}:Result is null. Serious error ([MessageType={2}] [MessageClass={3}] [MessageCommandId={4}]). ", "MessageFactory", "createMessage", bytes[2], bytes[3], bytes[4]);
            }

            return mf;
        }


    }
}
