// Trial-client copy of the response status the Comms helper is adding to src
// (src/Comms/Messages/Enumerations/Status/MessageStatus.cs): Success 0x00, Failure 0x01.
// Built only while src lacks that file.
namespace EVLAZA.Comms.Messages.Enumerations.Status
{
    public class MessageStatus : Enumeration
    {
        protected MessageStatus(byte value, string name) : base(value, name) { }

        public static MessageStatus Success = new SuccessMessageStatus();
        public static MessageStatus Failure = new FailureMessageStatus();

        public static implicit operator byte(MessageStatus e) => e.Value;
        public static implicit operator MessageStatus(byte e) => FromValue<MessageStatus>(e);

        public bool IsSuccessful() => this == Success;

        private class SuccessMessageStatus : MessageStatus { public SuccessMessageStatus() : base(0x00, "Success") { } }
        private class FailureMessageStatus : MessageStatus { public FailureMessageStatus() : base(0x01, "Failure") { } }
    }
}
