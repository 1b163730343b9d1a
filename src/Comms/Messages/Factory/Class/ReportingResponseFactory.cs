/*
 * Holds two reporting factories. The request one returns null for every input. The response one
 * builds a send-report response from the bytes after the command byte at bytes[index] and returns
 * null for other commands.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Util.Log;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    /// <summary>
    /// Not used
    /// </summary>
    class ReportingRequestFactory : AbstractMessageFactory
    {
       public override MessageFrame createMessage(byte[] bytes, int index)
        {
            if ((ReportingCommand)bytes[index] == ReportingCommand.SendReport)
            {
               
            }
            return null;
        }
    }
    class ReportingResponseFactory : AbstractMessageFactory
    {
        private static ILogger Logger = LogRepository.Instance["Comms"];
        public override MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            // Only the bytes after index reach the response, so its offset 1 is bytes[index + 2].
            byte[] payload = [.. bytes.Skip(index + 1)];
            if ((ReportingCommand)bytes[index] == ReportingCommand.SendReport)
            {
                response = new EVLAZA.Comms.Messages.Reporting.SendReportResponse(payload);
            }

            return response;
        }
    }
}
