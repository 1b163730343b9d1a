/*
 * Common base of the per-class command sets, adding nothing to Enumeration.
 */
namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public abstract class MessageCommand : Enumeration
    {
        protected MessageCommand(byte value, string name) : base(value, name)
        {
        }

    }
}
