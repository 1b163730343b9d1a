/*
 * Second-level factory for request frames, keyed on the class byte. Only the reporting and
 * firmware-update classes are registered, so any other request class yields null with an error
 * logged.
 */
using System;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Factory.Class;

namespace EVLAZA.Comms.Messages.Factory.Type
{
    public class MessageRequestFactory : AbstractMessageFactory
    {
        public MessageRequestFactory()
        {
            MessageFactories.Add((byte)MessageClass.Reporting, new ReportingRequestFactory());
            MessageFactories.Add((byte)MessageClass.FirmwareUpdate, new FirmwareUpdateRequestFactory());
        }
    }
}
