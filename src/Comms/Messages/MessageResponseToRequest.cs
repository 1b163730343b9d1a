/*
 * Tells whether a frame is a reply by testing only its type for RSP; class and command are not
 * compared.
 */
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Comms.Messages
{
    public class MessageResponseToRequest : MessageVisitorAdapter<bool>
    {
        public bool IsMessageResponseToRequest(MessageFrame frame)
        {
            if(frame.Type == Enumerations.Type.MessageType.RSP)
            {
                return true;
            }
            return false;
        }
    }
}
