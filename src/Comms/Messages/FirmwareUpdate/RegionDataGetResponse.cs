/*
 * Parses a region-data response. Bytes 1 to 4 give a 32-bit data length and the data starts at
 * byte 5; byte 0 is left to the base class.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.FirmwareUpdate
{
    public partial class RegionDataGetResponse : MessageResponse
    {
        public byte[] Data { get; private set; }
        public RegionDataGetResponse(byte[] payload) : base(Enumerations.Type.MessageType.RSP, Enumerations.Class.MessageClass.FirmwareUpdate, FirmwareUpdateCommand.RegionDataGet, payload)
        {
            var length = BitConverter.ToUInt32(payload, 1);
            // With a 13-byte payload, up to 8 data bytes fit; a declared length of 9 throws.
            if (length > (uint)(payload.Length - 5))
                throw new ArgumentOutOfRangeException(nameof(payload), "Insufficient data in payload for the declared data length.");
            Data = payload.Skip(5).Take((int)length).ToArray();
        }
    }
}
