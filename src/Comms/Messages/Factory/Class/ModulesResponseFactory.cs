/*
 * Chooses a module response class from the command byte at bytes[index] and builds it from the
 * bytes that follow.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Factory.Class
{
    class ModulesResponseFactory : IMessageFactory
    {
        /// <summary>
        /// Decodes module responses; only get, set, remove and edit are recognised here.
        /// </summary>
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame response = null;
            // The payload starts one byte after the command, so a response constructor reading its
            // offset 3 reads bytes[index + 4].
            byte[] payload = [.. bytes.Skip(index + 1)];

            // Casting a byte to the enum never fails; values outside the four branches leave
            // response null.
            ModulesCommand command = (ModulesCommand)bytes[index];
            if (command == ModulesCommand.GetModule) {
                response = new EVLAZA.Comms.Messages.Modules.GetPDMObjResponse(payload);
            } else if (command == ModulesCommand.SetModule) {
                response = new EVLAZA.Comms.Messages.Modules.SetPDMObjResponse(payload);
            } else if (command == ModulesCommand.RemoveModule) {
                response = new EVLAZA.Comms.Messages.Modules.RemovePDMObjResponse(payload);
            } else if (command == ModulesCommand.EditModule) {
                response = new EVLAZA.Comms.Messages.Modules.EditPDMObjResponse(payload);
            }

            // Null for any other module command.
            return response;
        }
    }
}
