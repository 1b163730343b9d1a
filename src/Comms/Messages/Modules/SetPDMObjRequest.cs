/*
 * Builds a module set request by fully serialising the module and prefixing the object type byte
 * and a 16-bit byte count. The ObjectID, cut to 16 bits, is the entity id.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.PDMObjects;

namespace EVLAZA.Comms.Messages.Modules
{
    /// <summary>
    /// The uTasker modules' SetPDMObjRequest message payload.
    /// byte        command
    /// byte        objectType
    /// uint16_t    size
    /// byte[]      serializedPDMObject
    /// </summary>
    public class SetPDMObjRequest : EntityMessageRequest
    {
        /// <summary>
        /// Shared by every instance in the process and raised once per constructed request; it only
        /// feeds the log line.
        /// </summary>
        private static int count = 0;
        public ushort Size { get; private set; }
        public SetPDMObjRequest(PDMobjBaseClass module) : base(MessageType.REQ, MessageClass.Modules, ModulesCommand.SetModule, (ushort)module.ObjectID)
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            module.SerializeToFirmwareBinary(writer);
            byte[] serializedModule = stream.ToArray();
            // Counts above 65535 wrap when cast, so 65537 becomes 1.
            Size = (UInt16)serializedModule.Count();
            List<byte> payloadBytes = new ();
            // Unlike in the edit request, the lead byte is the module's object type, not a
            // serialisation data type.
            payloadBytes.Add((byte)module.ObjectType);
            payloadBytes.AddRange(BitConverter.GetBytes(Size));
            payloadBytes.AddRange(serializedModule);
            Payload.AddRange(payloadBytes.ToArray());
            count += 1;
            AppLogger.LogInformation($"SetPDMObjRequest: Size={Size}, ObjectID={module.ObjectID}. Count {count}");
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id.ToString();
        }
    }
}
