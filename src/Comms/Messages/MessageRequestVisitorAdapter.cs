/*
 * Request visitor adapters, generic and object-typed, adding no members of their own.
 */
namespace EVLAZA.Comms.Messages
{
    public class MessageRequestVisitorAdapter : MessageRequestVisitorAdapter<object>, IMessageRequestVisitor
    {

    }

    public class MessageRequestVisitorAdapter<T> : IMessageRequestVisitor<T>
    {

    }
}
