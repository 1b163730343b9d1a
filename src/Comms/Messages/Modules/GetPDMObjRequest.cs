/*
 * Requests one module by id. The uint id is cut to 16 bits to form the entity id, so 70000 becomes
 * 4464, and this constructor adds no payload bytes.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;

namespace EVLAZA.Comms.Messages.Modules
{
    public class GetPDMObjRequest : EntityMessageRequest
    {
        public GetPDMObjRequest(uint id) : base(MessageType.REQ, MessageClass.Modules, ModulesCommand.GetModule, (ushort)id)
        {
            Console.Out.WriteLine("Getting"+ id.ToString());
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id.ToString();
        }
    }
}
