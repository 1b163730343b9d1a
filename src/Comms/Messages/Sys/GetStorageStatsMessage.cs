/*
 * Requests storage pool statistics and parses the reply as a status byte, a 16-bit pool count and
 * that many pool summaries.
 */
using System;
using EVLAZA.Comms.Messages.Enumerations.Commands;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Models;
using EVLAZA.Comms.Messages.Enumerations.Status;

namespace EVLAZA.Comms.Messages.Sys
{
    public class GetStorageStatsResponse : MessageResponse
    {
        /// <summary>
        /// Hides the base Status; both are read from byte 0.
        /// </summary>
        public new MessageStatus Status { get; }
        public ushort NumPools { get; }
        public PoolSummary[] PoolStats { get; }

        public GetStorageStatsResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.GetStorageStats, payload)
        {

            int index = 0;
            Status = (MessageStatus)payload[index++];
            NumPools = BitConverter.ToUInt16(payload, index);
            index += 2;
            // A zero count leaves an empty array.
            PoolStats = new PoolSummary[NumPools];
            for (int i = 0; i < NumPools; i++)
            {
                // FromBytes returns the parsed summary together with the offset just past it, so
                // summaries are read back to back from byte 3 without the loop knowing their size.
                var entry = PoolSummary.FromBytes(payload, index);
                var ds = entry.Item1;
                var nextIndex = entry.Item2;
                PoolStats[i] = ds;
                index = nextIndex;
            }
        }
    }

    public class GetStorageStatsRequest : MessageRequest
    {
        public GetStorageStatsRequest() : base(MessageType.REQ, MessageClass.Sys, SysCommand.GetStorageStats)
        {

        }
    }
}
