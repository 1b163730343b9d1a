// Trial-client copies of the request/entity interfaces the Comms helper is adding to src.
// Built only while src lacks them.
namespace EVLAZA.Comms.Messages
{
    public interface IMessageRequest : IMessageFrame { }
    public interface IEntityMessageRequest : IMessageRequest, IEntity { }
    public interface IEntityMessageResponse : IMessageResponse, IEntity { }
}
