/*
 * Reads a module get response: 32-bit uTasker and malloc memory figures at payload bytes 3 and 7,
 * a 16-bit module size at byte 11, and that many serialised module bytes from byte 13.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using System;

namespace EVLAZA.Comms.Messages.Modules
{
    public class GetPDMObjResponse : EntityMessageResponse
    {
        public byte[] SerializedModule { get; private set; }
        public uint uTaskerBytesUsed { get; private set; }
        public uint MallocBytesUsed { get; private set; }

        public GetPDMObjResponse(byte[] payload) : base(Enumerations.Type.MessageType.RSP, Enumerations.Class.MessageClass.Modules, ModulesCommand.GetModule, payload)
        {
            uTaskerBytesUsed = BitConverter.ToUInt32(payload, 3);
            MallocBytesUsed = BitConverter.ToUInt32(payload, 7);

            int size = BitConverter.ToUInt16(payload, 11);
            // With a 20-byte payload, 20 - 13 = 7 bytes remain, so sizes up to 7 are copied and 8
            // throws.
            if (size > payload.Length - 13)
                throw new ArgumentOutOfRangeException(nameof(payload), "Insufficient data in payload for the declared module size.");
            SerializedModule = new byte[size];
            Array.Copy(payload, 13, SerializedModule, 0, size);
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id.ToString();
        }
    }
}
