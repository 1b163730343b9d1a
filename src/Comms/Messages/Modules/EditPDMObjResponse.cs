/*
 * Reads a module edit response, taking the uTasker and malloc memory figures as 32-bit values at
 * payload bytes 3 and 7 and logging both.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;

namespace EVLAZA.Comms.Messages.Modules
{
    public class EditPDMObjResponse : EntityMessageResponse
    {
        public uint uTaskerBytesUsed { get; private set; }
        public uint MallocBytesUsed { get; private set; }

        public EditPDMObjResponse(byte[] payload) : base(Enumerations.Type.MessageType.RSP, Enumerations.Class.MessageClass.Modules, ModulesCommand.EditModule, payload)
        {
            // Bytes 0 to 2 are not read here; the payload needs at least 11 bytes or these reads
            // throw.
            uTaskerBytesUsed = BitConverter.ToUInt32(payload, 3);
            MallocBytesUsed = BitConverter.ToUInt32(payload, 7);
            AppLogger.LogInformation($"Memory used: uTasker {uTaskerBytesUsed}B, Malloc {MallocBytesUsed}B");
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id.ToString();
        }
    }
}
