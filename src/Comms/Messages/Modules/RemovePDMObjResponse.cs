/*
 * Wraps a module remove response, handing the payload to the base class and reading no fields of
 * its own.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Comms.Messages.Modules
{
    public class RemovePDMObjResponse : EntityMessageResponse
    {
        public RemovePDMObjResponse(byte[] payload) : base(Enumerations.Type.MessageType.RSP, Enumerations.Class.MessageClass.Modules, ModulesCommand.RemoveModule, payload)
        {
            // No unique payload for remove response right now
        }

        /// <summary>
        /// The text is the base text followed by the command, if any, and the id.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id.ToString();
        }
    }
}
