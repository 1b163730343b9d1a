/*
 * Sends a date and time, down to the minute, as a six-byte request and reads back only a status.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;

namespace EVLAZA.Comms.Messages.Sys
{
    public class SetRTCRequest : MessageRequest
    {
        public SetRTCRequest(  byte day, byte month, ushort year, byte hour, byte mins) : base(MessageType.REQ, MessageClass.Sys, SysCommand.SetRTC)
        {

            Payload.Add(day);
            Payload.Add(month);
            // The year takes two bytes in host byte order, between month and hour; the other
            // fields take one byte each.
            Payload.AddRange(BitConverter.GetBytes(year));
            Payload.Add(hour);
            Payload.Add(mins);
        }
    }

    public class SetRTCResponse : MessageResponse
    {
        public SetRTCResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.SetRTC, payload)
        {
        }
    }
}
