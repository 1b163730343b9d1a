/*
 * Builds a module edit request by partially serialising a module for the given data type and
 * prefixing the bytes with that type and their count. The module's ObjectID, cut to 16 bits, is
 * the entity id.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.PDMObjects;

namespace EVLAZA.Comms.Messages.Modules
{
    /// <summary>
    /// The uTasker modules' EditPDMObjRequest message payload.
    /// byte        command
    /// byte        dataType
    /// uint16_t    size
    /// byte[]      serializedPDMObject
    /// </summary>
    public class EditPDMObjRequest : EntityMessageRequest
    {
        public ushort Size { get; private set; }
        public EditPDMObjRequest(PDMobjBaseClass module, SerializeDataType dataType) : base(MessageType.REQ, MessageClass.Modules, ModulesCommand.EditModule, (ushort)module.ObjectID)
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            module.PartiallySerializeToFirmwareBinary(writer, dataType);
            byte[] serializedModule = stream.ToArray();
            // Size is the serialised byte count cast to 16 bits; above 65535 it wraps, so 65536
            // becomes 0.
            Size = (UInt16)serializedModule.Count();
            List<byte> payloadBytes = new ();
            payloadBytes.Add((byte)dataType);
            payloadBytes.AddRange(BitConverter.GetBytes(Size));
            payloadBytes.AddRange(serializedModule);
            // For a 10-byte serialisation the payload is the type byte, 10 as two bytes in host
            // order, then the 10 bytes, 13 in all.
            Payload.AddRange(payloadBytes.ToArray());
            AppLogger.LogInformation($"EditPDMObjRequest: Size={Size}, ObjectID={module.ObjectID}");
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id.ToString();
        }
    }
}
