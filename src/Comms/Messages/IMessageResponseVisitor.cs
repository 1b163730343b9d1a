namespace EVLAZA.Comms.Messages
{
    public interface IMessageResponseVisitor : IMessageResponseVisitor<object> { }

    /// <summary>
    /// Marks a class that works over response frames, giving a result of type T.
    /// </summary>
    public interface IMessageResponseVisitor<T>
    {
    }
}
