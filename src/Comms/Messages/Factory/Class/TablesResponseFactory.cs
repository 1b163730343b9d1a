/*
 * Reads the tables command byte and the trailing payload, but returns null for every command.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    class TablesResponseFactory : IMessageFactory
    {
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            byte[] payload = [.. bytes.Skip(index + 1)];

            // bytes[index] must exist, or reading it throws before null is returned.
            TablesCommand command = (TablesCommand)bytes[index];

            return response;
        }
    }
}
