/*
 * Builds firmware-update request messages from raw bytes, where bytes[index] selects the command
 * and the rest is the payload. Only region-data and region-info requests are built; other commands
 * return null.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    public class FirmwareUpdateRequestFactory : AbstractMessageFactory
    {
        public FirmwareUpdateRequestFactory() {}

        public override MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            // The command byte and everything before it are left out of the payload.
            byte[] payload = [.. bytes.Skip(index + 1)];

            FirmwareUpdateCommand command = (FirmwareUpdateCommand)bytes[index];
            if (command == FirmwareUpdateCommand.RegionDataGet)
            {
                response = new EVLAZA.Comms.Messages.FirmwareUpdate.RegionDataGetRequest(payload);
            }
            else if (command == FirmwareUpdateCommand.RegionInfoGet)
            {
                response = new EVLAZA.Comms.Messages.FirmwareUpdate.RegionInfoGetRequest(payload);
            }

            return response;
        }
    }
}
