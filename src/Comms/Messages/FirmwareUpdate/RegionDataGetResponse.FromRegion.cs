/*
 * Builds the successful response to a region data request by copying a slice of one firmware
 * region's bytes and prefixing it with the region index, offset and length. The constructor checks
 * the slice bounds before copying, then appends the encoded bytes to the inherited Payload and
 * logs the send to the console.
 */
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
    public partial class RegionDataGetResponse : MessageResponse
    {
        public uint Length { get; private set; }
        public uint Offset { get; private set; }
        public int RegionIndex { get; private set; }
        public FWImageRegion Region { get; private set; }

        /// <summary>
        /// Constructs a firmware update response carrying a portion of the data of a region defined in a firmware file.
        /// </summary>
        public RegionDataGetResponse(byte regionIdx, uint offset, uint length, FWImageRegion fwRegion)
            : base(MessageType.RSP, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.RegionDataGet, MessageStatus.Success)
        {
            RegionIndex = regionIdx;
            Length = length;
            Offset = offset;
            Region = fwRegion;
            // The sum is widened to ulong so a large offset cannot wrap around in uint and pass;
            // with 1000 data bytes, offset 960 and length 40 pass, while length 41 throws.
            if ((ulong)offset + length > (ulong)fwRegion.data.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Requested portion exceeds the region data.");
            }
            byte[] portion = new byte[length]; 
            Array.Copy(fwRegion.data, offset, portion, 0, length);
            // construct payload for response
            List<byte> payloadLst = new List<byte>();
            // Layout: 1 byte index, 4-byte offset and 4-byte length in BitConverter's host byte
            // order, then the data, so length 40 gives 49 bytes.
            payloadLst.Add(regionIdx);
            payloadLst.AddRange(BitConverter.GetBytes(offset));
            payloadLst.AddRange(BitConverter.GetBytes(length));
            payloadLst.AddRange(portion);

            this.Payload.AddRange(payloadLst.ToArray());
            Console.Out.WriteLine("[FW UPDATE] Sending region " + regionIdx + " offset: " + offset);
        }
    }
}
