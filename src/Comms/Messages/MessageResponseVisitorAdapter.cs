/*
 * Declares an empty generic response visitor adapter and a non-generic one fixed to object.
 */
namespace EVLAZA.Comms.Messages
{
    public class MessageResponseVisitorAdapter : MessageResponseVisitorAdapter<object>, IMessageResponseVisitor { }

    /// <summary>
    /// Adapter for IMessageResponseVisitor
    /// </summary>
    public class MessageResponseVisitorAdapter<T> : IMessageResponseVisitor<T>
    {
    }
}
