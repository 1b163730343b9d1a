namespace EVLAZA.Comms.Messages
{
    public interface IMessageRequestVisitor : IMessageRequestVisitor<object> { }

    /// <summary>
    /// Marks a class that works over request frames, giving a result of type T.
    /// </summary>
    public interface IMessageRequestVisitor<T>
    {
    }
}
