namespace EVLAZA.Comms.Messages
{
    /// <summary>
    /// A request addressed to one entity on the device by its id.
    /// </summary>
    public interface IEntityMessageRequest : IMessageRequest, IEntity
    {
    }
}
