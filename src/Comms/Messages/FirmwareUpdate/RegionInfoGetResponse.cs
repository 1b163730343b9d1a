using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Models.Firmware;

namespace EVLAZA.Comms.Messages.FirmwareUpdate
{
    /// <summary>
    /// Answers a RegionInfoGet request with the start address, size, padding and CRC of one region.
    /// </summary>
    public class RegionInfoGetResponse : MessageResponse
    {
        /// <summary>
        /// Constructs a firmware update response describing a region defined in a firmware file.
        /// </summary>
        public RegionInfoGetResponse(byte regionIdx, FWImageRegion fwRegion)
            : base(MessageType.RSP, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.RegionInfoGet, MessageStatus.Success)
        {
            // construct payload for response
            List<byte> payload = new();
            payload.Add(regionIdx);
            // The casts fix start address and data length at 4 bytes each and padding at 1 byte.
            // The CRC therefore starts at offset 10.
            payload.AddRange(BitConverter.GetBytes((uint)fwRegion.StartAddress));
            payload.AddRange(BitConverter.GetBytes((uint)fwRegion.data.Length));
            payload.Add((byte)fwRegion.PaddingBytes);
            payload.AddRange(BitConverter.GetBytes(fwRegion.Crc));

            Payload.AddRange(payload.ToArray());
        }

        /// <summary>
        /// Creates a region info get response from a payload array of bytes
        /// </summary>
        public RegionInfoGetResponse(byte[] payload) : base(MessageType.RSP, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.RegionInfoGet, payload)
        {
            // do nothing
        }
    }
}
