/*
 * Decodes an 18-byte log summary starting at any offset in a byte array; the log detail and log
 * summary replies both use it.
 */
using System;

namespace EVLAZA.Comms.Messages.DataLog
{
    public struct LogInfo
    {
        /// <summary>
        /// Layout: id 1, day 1, month 1, year 2, hour 1, minute 1, duration 4, entry count 4,
        /// channel count 2, group id 1, which sums to 18.
        /// </summary>
        public const int SERIALIZED_SIZE = 18;
        public byte Id { get; private set; }
        public DateTime Timestamp { get; private set; }
        public float DurationSeconds { get; private set; }
        public UInt32 NumEntries { get; private set; }
        public UInt16 NumOfChannels { get; private set; }
        public byte GroupId { get; private set; }

        public LogInfo(byte[] serialized, int off)
        {
            Id = serialized[off];
            off++;
            int day = serialized[off];
            off++;
            int month = serialized[off];
            off++;

            int year = BitConverter.ToUInt16(serialized, off);
            off += 2;

            int hour = serialized[off];
            off++;
            int minute = serialized[off];
            off++;

            DurationSeconds = BitConverter.ToSingle(serialized, off);
            off += 4;
            NumEntries = BitConverter.ToUInt32(serialized, off);
            off += 4;
            NumOfChannels = BitConverter.ToUInt16(serialized, off);
            off += 2;
            GroupId = serialized[off];

            // Seconds are not stored, so the timestamp always has zero seconds; an out-of-range
            // date field throws ArgumentOutOfRangeException.
            Timestamp = new DateTime(year, month, day, hour, minute, 0);
        }
    }
}
