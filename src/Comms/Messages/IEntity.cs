/*
 * Gives an entity a settable 16-bit unsigned numeric identifier.
 */
namespace EVLAZA.Comms.Messages
{
    public interface IEntity
    {
        public ushort Id { get; set; }
    }
}
