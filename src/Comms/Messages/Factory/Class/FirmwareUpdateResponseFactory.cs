/*
 * Maps the firmware-update response command byte at bytes[index] to its response class and passes
 * every later byte to it as the payload. Region data, region info, firmware-update start and
 * status report are handled; any other value returns null.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    class FirmwareUpdateResponseFactory : IMessageFactory
    {
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            byte[] payload = [.. bytes.Skip(index + 1)];

            // The cast keeps any byte value, so an unlisted command reaches the return with
            // response still null.
            FirmwareUpdateCommand command = (FirmwareUpdateCommand)bytes[index];
            if (command == FirmwareUpdateCommand.RegionDataGet)
            {
                response = new EVLAZA.Comms.Messages.FirmwareUpdate.RegionDataGetResponse(payload);
            }
            else if (command == FirmwareUpdateCommand.RegionInfoGet)
            {
                response = new EVLAZA.Comms.Messages.FirmwareUpdate.RegionInfoGetResponse(payload);
            } else if (command == FirmwareUpdateCommand.StartFirmwareUpdate)
            {
                response = new EVLAZA.Comms.Messages.FirmwareUpdate.StartFWUpdateResponse(payload);
            } else if (command == FirmwareUpdateCommand.StatusReport)
            {
                response = new EVLAZA.Comms.Messages.FirmwareUpdate.StatusReportResponse(payload);
            }

            return response;
        }
    }
}
