/*
 * Reads the trigger-logger command byte and the trailing payload, then returns null whatever the
 * command.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    class TriggerLoggerResponseFactory : IMessageFactory
    {
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            byte[] payload = [.. bytes.Skip(index + 1)];

            // Reading bytes[index] throws if index lies past the end of the array.
            TriggerLoggerCommand command = (TriggerLoggerCommand)bytes[index];

            return response;
        }
    }
}
