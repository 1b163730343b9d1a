/*
 * Turns a data-log response into its typed message. The byte at index names the command, and every
 * byte after it becomes the payload handed to that command's response constructor. Commands it
 * does not list yield null.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    class DatalogResponseFactory : IMessageFactory
    {
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            // Skip gives an empty payload when index is the last byte; only bytes[index] itself
            // must exist.
            byte[] payload = [.. bytes.Skip(index + 1)];

            // Any byte casts to the enum without error, so an unknown value just falls through to
            // null.
            DataLogCommand command = (DataLogCommand)bytes[index];
            if (command == DataLogCommand.EraseLog) {
                response = new EVLAZA.Comms.Messages.DataLog.EraseLogResponse(payload);
            } else if (command == DataLogCommand.FormatMemory) {
                response = new EVLAZA.Comms.Messages.DataLog.FormatMemoryResponse(payload);
            } else if (command == DataLogCommand.GetLogDetail) {
                response = new EVLAZA.Comms.Messages.DataLog.GetLogDetailResponse(payload);
            } else if (command == DataLogCommand.GetLogRegion) {
                response = new EVLAZA.Comms.Messages.DataLog.GetLogRegionResponse(payload);
            } else if (command == DataLogCommand.GetLogsSummary) {
                response = new EVLAZA.Comms.Messages.DataLog.GetLogsSummaryResponse(payload);
            } else if (command == DataLogCommand.IsSupported) {
                response = new EVLAZA.Comms.Messages.DataLog.IsSupportedResponse(payload);
            }

            return response;
        }
    }
}
