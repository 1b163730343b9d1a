/*
 * Reads a module set response. The uTasker and malloc memory figures are 32-bit values at payload
 * bytes 3 and 7 and are logged on construction.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;

namespace EVLAZA.Comms.Messages.Modules
{
    public class SetPDMObjResponse : EntityMessageResponse
    {
        public uint uTaskerBytesUsed { get; private set; }
        public uint MallocBytesUsed { get; private set; }

        public SetPDMObjResponse(byte[] payload) : base(Enumerations.Type.MessageType.RSP, Enumerations.Class.MessageClass.Modules, ModulesCommand.SetModule, payload)
        {
            // Bytes 0 to 2 are left to the base class; fewer than 11 bytes makes these reads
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
