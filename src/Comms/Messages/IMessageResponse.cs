/*
 * Extends a message frame with a status, for response messages.
 */
namespace EVLAZA.Comms.Messages
{
    public interface IMessageResponse : IMessageFrame
    {
        Enumerations.Status.MessageStatus Status { get; }
    }
}
