namespace EVLAZA.Comms.Messages
{
    /// <summary>
    /// A response about one entity on the device, carrying its id.
    /// </summary>
    public interface IEntityMessageResponse : IMessageResponse, IEntity
    {
    }
}
