namespace EVLAZA.Comms.Messages
{
    /// <summary>
    /// A frame sent to the device.
    /// </summary>
    public interface IMessageRequest : IMessageFrame
    {
    }
}
