/*
 * Builds the request that opens a firmware update, encoding the region count and the file's
 * product, model and firmware version strings into the payload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Models.Firmware;

namespace EVLAZA.Comms.Messages.FirmwareUpdate
{
    public class StartFWUpdateRequest : MessageRequest
    {
        private FWImageFile fwFile;

        public StartFWUpdateRequest(FWImageFile fwFile) : base(MessageType.REQ, MessageClass.FirmwareUpdate, FirmwareUpdateCommand.StartFirmwareUpdate)
        {
            this.fwFile = fwFile;
            // construct payload for request
            List<byte> payload = new();
            DeviceInformationModel fwInformation = fwFile.FWInformation;
            payload.Add((byte)fwFile.FirmwareData.GetNumberOfRegions());
            // Eight zero bytes follow the region count.
            payload.AddRange(new byte[8]);
            // Each string is preceded by its character count; ASCII encoding writes one byte per
            // character, so a 5-character name adds 6 bytes, and the payload totals 12 plus the
            // three string lengths.
            payload.Add((byte)fwInformation.ProductName.Length);
            payload.AddRange(Encoding.ASCII.GetBytes(fwInformation.ProductName));
            payload.Add((byte)fwInformation.ModelName.Length);
            payload.AddRange(Encoding.ASCII.GetBytes(fwInformation.ModelName));
            payload.Add((byte)fwInformation.FWVersion.Length);
            payload.AddRange(Encoding.ASCII.GetBytes(fwInformation.FWVersion));

            Payload.AddRange(payload.ToArray());
        }
    }
}
