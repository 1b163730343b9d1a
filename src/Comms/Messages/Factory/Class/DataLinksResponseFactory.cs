/*
 * Returns null for any data-links response bytes, so none is decoded.
 */
namespace EVLAZA.Comms.Messages.Factory.Class
{
    class DataLinksResponseFactory : IMessageFactory
    {
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            return null;
        }
    }
}
