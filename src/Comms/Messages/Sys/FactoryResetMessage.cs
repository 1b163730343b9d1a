/*
 * Pairs the factory-reset request, whose one-byte payload is 1 for true and 0 for false, with a
 * reply that exposes only the status byte parsed by the base class.
 */
using System;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.Sys
{
    public class FactoryResetRequest : MessageRequest
    {
        public FactoryResetRequest(bool Reset) : base(MessageType.REQ, MessageClass.Sys, SysCommand.FactoryReset)
        {
            Payload.Add(Convert.ToByte(Reset));
        }
    }

    public class FactoryResetResponse : MessageResponse
    {
        public FactoryResetResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.FactoryReset, payload)
        {
        }
    }
}
