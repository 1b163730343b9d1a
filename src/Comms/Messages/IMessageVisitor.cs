namespace EVLAZA.Comms.Messages
{
    public interface IMessageVisitor : IMessageVisitor<object> { }

    /// <summary>
    /// Marks a class that works over message frames, giving a result of type T.
    /// </summary>
    public interface IMessageVisitor<T>
    {
    }
}
