/*
 * Requests a window of entries from one log, given a log index, a first entry and an entry count,
 * and parses the reply into entry records. The reply header is a status byte, the log index, a
 * 16-bit channel count, a 32-bit start entry and a 32-bit entry count, 12 bytes in all, and the
 * entries follow back to back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Models.Datalogging;

namespace EVLAZA.Comms.Messages.DataLog
{
    public class GetLogRegionRequest : MessageRequest
    {
        /// <summary>
        /// The request payload is 9 bytes: the index, then start and count as 4-byte values in host
        /// byte order.
        /// </summary>
        public GetLogRegionRequest(byte LogIdx, uint StartEntry, uint NumEntries) : base(MessageType.REQ, MessageClass.DataLog, Enumerations.Commands.DataLogCommand.GetLogRegion)
        {
            Payload.Add(LogIdx);
            Payload.AddRange(BitConverter.GetBytes(StartEntry));
            Payload.AddRange(BitConverter.GetBytes(NumEntries));
        }
    }

    public class GetLogRegionResponse : MessageResponse
    {
        public byte Idx { get; protected set; }
        public UInt16 NumOfChans { get; protected set; }
        public UInt32 StartEntry { get; protected set; }
        public UInt32 NumEntries { get; protected set; }
        public List<LogModel.Entry> Entries { get; protected set; }
        public GetLogRegionResponse(byte[] payload) : base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.GetLogRegion, payload)
        {
            int off = 0;
            // Skips the status byte, which the base class has already read.
            off++;
            Idx = payload[off];
            off++;
            NumOfChans = BitConverter.ToUInt16(payload, off);
            off += 2;
            StartEntry = BitConverter.ToUInt32(payload, off);
            off += 4;
            NumEntries = BitConverter.ToUInt32(payload, off);
            off += 4;
            AppLogger.LogInformation($"Received {StartEntry} ({NumEntries})");
            Entries = new List<LogModel.Entry>();
            for (int i = 0; i < NumEntries; i++)
            {
                LogModel.Entry entry = new LogModel.Entry(NumOfChans, payload, off);
                Entries.Insert(i, entry);
                // Each entry takes four bytes per value plus four more, so an entry with 3 values
                // moves the offset (3 + 1) * 4 = 16 bytes.
                off += (entry.Values.Count() + 1) * 4;
            }
        }
    }
}
