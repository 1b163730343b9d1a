namespace EVLAZA.Comms.Messages.Enumerations.Status
{
    /// <summary>
    /// Status byte that opens the payload of every response from the device.
    /// </summary>
    public class MessageStatus : Enumeration
    {
        protected MessageStatus(byte value, string name) : base(value, name)
        {
        }

        public static MessageStatus Success = new SuccessMessageStatus();
        public static MessageStatus Failure = new FailureMessageStatus();

        public static implicit operator byte(MessageStatus e) => e.Value;

        /// <summary>
        /// Any other byte throws InvalidOperationException.
        /// </summary>
        public static implicit operator MessageStatus(byte e) => FromValue<MessageStatus>(e);

        /// <summary>
        /// MessageFrameWrapper cancels the request when this is false.
        /// </summary>
        public bool IsSuccessful()
        {
            return this == Success;
        }

        // Definition of all message statuses

        private class SuccessMessageStatus : MessageStatus
        {
            public SuccessMessageStatus() : base(0x00, "Success") { }
        }

        private class FailureMessageStatus : MessageStatus
        {
            public FailureMessageStatus() : base(0x01, "Failure") { }
        }
    }
}
