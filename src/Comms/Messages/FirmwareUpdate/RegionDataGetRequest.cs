/*
 * Parses a firmware region-data request: a region index byte, a 32-bit offset at byte 1 and a
 * 32-bit length at byte 5.
 */
namespace EVLAZA.Comms.Messages.FirmwareUpdate
{
    public class RegionDataGetRequest : MessageRequest
    {

        public int RegionIdx { get; private set; }
        public uint Offset { get; private set; }
        public uint Length { get; private set; }

        public RegionDataGetRequest(byte[] payload) : base(Enumerations.Type.MessageType.REQ, Enumerations.Class.MessageClass.FirmwareUpdate, Enumerations.Commands.FirmwareUpdateCommand.RegionDataGet)
        {
            RegionIdx = payload[0];
            Offset = BitConverter.ToUInt32(payload, 1);
            Length = BitConverter.ToUInt32(payload, 5);

            // Only the first 9 bytes are kept, so trailing bytes are dropped; a shorter payload
            // already throws in the reads above.
            Payload.AddRange(payload.Take(9));
        }
    }
}
