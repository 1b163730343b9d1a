/*
 * Requests removal of a module by id and adds no payload bytes here; the int id is cast to 16
 * bits, so -1 becomes 65535.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;

namespace EVLAZA.Comms.Messages.Modules
{
    public class RemovePDMObjRequest : EntityMessageRequest
    {
        public RemovePDMObjRequest(int id) : base(MessageType.REQ, MessageClass.Modules, ModulesCommand.RemoveModule, (ushort)id)
        {
            Console.Out.WriteLine("Getting"+ id.ToString());
        }

        /// <summary>
        /// The text is the base text followed by the command and the id.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id.ToString();
        }
    }
}
