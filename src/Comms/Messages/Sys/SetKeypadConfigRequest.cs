/*
 * Builds a request that carries a bus id, a device's current id and baud rate, two change flags,
 * and the new id and baud rate; the reply exposes only the status.
 */
using System.Collections.Generic;
using System.Linq;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;
using System.IO;
using EVLAZA.PDMObjects;

namespace EVLAZA.Comms.Messages.Sys
{
    public class SetKeypadConfigRequest : MessageRequest
    {
        public SetKeypadConfigRequest(byte busId, byte currentId, byte newId, CanBaudRate currentBaudRate, CanBaudRate newBaudRate, bool changeId, bool changeBaud) : base(MessageType.REQ, MessageClass.Sys, SysCommand.SetKeypadConfig)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // BinaryWriter writes little-endian, so the payload is 13 bytes: bus id 1,
                    // current id 1, current baud 4, two flag bytes, new id 1, new baud 4.
                    writer.Write(busId);
                    writer.Write(currentId);
                    writer.Write((uint)currentBaudRate);

                    // Each flag is one byte, 1 for true and 0 for false.
                    writer.Write((byte)(changeId ? 1 : 0));
                    writer.Write((byte)(changeBaud ? 1 : 0));

                    writer.Write(newId);
                    writer.Write((uint)newBaudRate);

                    Payload.AddRange(stream.ToArray());
                    return;
                }
            }
        }
    }

    public class SetKeypadConfigResponse : MessageResponse
    {
        public SetKeypadConfigResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.SetKeypadConfig, payload)
        {
        }
    }
}
