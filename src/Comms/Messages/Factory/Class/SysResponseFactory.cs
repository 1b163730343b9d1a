/*
 * Decodes system response messages. The command byte at bytes[index] picks one of six response
 * types, each built from the trailing bytes, and any other command gives null.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    class SysResponseFactory : IMessageFactory
    {
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            // An index at the last byte yields an empty payload, which the chosen response
            // receives as is.
            byte[] payload = [.. bytes.Skip(index + 1)];

            // The enum cast accepts every byte value, so only the comparison chain decides whether
            // a message is built.
            SysCommand command = (SysCommand)bytes[index];
            if (command == SysCommand.GetPDMInfo) {
                response = new EVLAZA.Comms.Messages.Sys.GetPDMInfoResponse(payload);
            } else if (command == SysCommand.GetDataEntityList) {
                response = new EVLAZA.Comms.Messages.Sys.GetDataEntityListResponse(payload);
            } else if (command == SysCommand.FactoryReset){
                response = new EVLAZA.Comms.Messages.Sys.FactoryResetResponse(payload);
            } else if (command == SysCommand.GetStorageStats){
                response = new EVLAZA.Comms.Messages.Sys.GetStorageStatsResponse(payload);
            } else if (command == SysCommand.SetKeypadConfig) {
                response = new EVLAZA.Comms.Messages.Sys.SetKeypadConfigResponse(payload);
            } else if (command == SysCommand.SetRTC) {
                response = new EVLAZA.Comms.Messages.Sys.SetRTCResponse(payload);
            }
            return response;
        }
    }
}
