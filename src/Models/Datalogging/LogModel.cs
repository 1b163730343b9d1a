/*
 * Holds one device log: metadata copied from a LogInfo message, channel ids set separately, and
 * rows appended in batches, each row decoded from raw float bytes. Save writes a CSV file whose
 * header names each channel through the object repository, falling back to generic names when a
 * link cannot be resolved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EVLAZA.Comms.Messages.DataLog;

namespace EVLAZA.Models.Datalogging
{
    /// <summary>
    /// One in-progress or complete log on the device. Owns metadata + channel ids + per-entry rows.
    /// </summary>
    public class LogModel
    {
        public byte Id;
        public byte GroupId;
        public DateTime Timestamp;
        public float DurationSec;
        public ushort NumChannels;
        public uint NumEntries;

        public List<ushort> ChanIds;
        public List<Entry> Entries;

        public LogModel(LogInfo info)
        {
            Id = info.Id;
            GroupId = info.GroupId;
            Timestamp = info.Timestamp;
            DurationSec = info.DurationSeconds;
            NumChannels = info.NumOfChannels;
            NumEntries = info.NumEntries;
            ChanIds = new List<ushort>();
            Entries = new List<Entry>();
        }

        public void UpdateChannels(List<ushort> chanIds)
        {
            // A copy is stored, so later changes to the caller's list do not reach the log.
            ChanIds = new List<ushort>(chanIds);
        }

        public void AddEntries(List<Entry> entries)
        {
            // Rows accumulate across calls in arrival order; nothing here drops duplicates.
            Entries.AddRange(entries);
        }

        /// <summary>
        /// Save as CSV. Header: Timestamp, then resolved channel names for each FW link-id in ChanIds.
        /// </summary>
        public bool Save(string path)
        {
            // The file is overwritten and written as UTF-8, and any exception, including one from
            // a name lookup, makes Save return false, possibly after part of the file was written.
            try
            {
                using StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8);

                StringBuilder header = new StringBuilder("Timestamp");
                var repo = Core.PDMApplicationCoordinator.Instance.Repository;
                // The header gets one column per channel id, while each row gets one column per
                // value its entry holds.
                foreach (var fwLinkId in ChanIds)
                {
                    string name = ResolveChannelName(repo, fwLinkId);
                    header.Append(',');
                    header.Append(name);
                }
                sw.WriteLine(header.ToString());

                foreach (var entry in Entries)
                {
                    sw.WriteLine(entry.GetCSVRepresentation());
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private static string ResolveChannelName(Core.PDMObjectRepository repo, ushort fwLinkId)
        {
            var (objectId, outputId) = PDMObjects.PDMobjBaseClass.FWToLinkid(fwLinkId);
            // An object id of 0, or one the repository does not know, gives "Chan_" plus the raw
            // id, for example "Chan_300".
            if (objectId == 0)
            {
                return $"Chan_{fwLinkId}";
            }

            var obj = repo.GetById(objectId);
            if (obj == null)
            {
                return $"Chan_{fwLinkId}";
            }

            var link = obj.OutputLinks?.FirstOrDefault(o => o.OutputLinkID == outputId);
            // A known object without that output link keeps its name with a generic suffix, such
            // as "Pump.Chan_2".
            if (link == null)
            {
                return $"{obj.Name}.Chan_{outputId}";
            }

            return $"{obj.Name}.{link.OutputLinkName}";
        }

        public override string ToString()
        {
            // The date shows as year/month/day with an unpadded 24-hour hour, and the duration
            // with one decimal.
            return $"Log #{Id}  {Timestamp:yyyy/MM/dd H:mm}  {NumChannels} ch : {NumEntries} entries : {DurationSec:F1}s";
        }

        public class Entry
        {
            public float Timestamp { get; private set; }
            public List<float> Values { get; private set; }

            public Entry(ushort numChannels, byte[] payload, int off)
            {
                // BitConverter reads in host byte order; off is a local copy, so the caller must
                // advance its own offset by GetEntrySize.
                Timestamp = BitConverter.ToSingle(payload, off);
                off += 4;

                Values = new List<float>(numChannels);
                for (int i = 0; i < numChannels; i++)
                {
                    Values.Add(BitConverter.ToSingle(payload, off));
                    off += 4;
                }
            }

            /// <summary>Size in bytes of one entry: timestamp plus one float per channel.</summary>
            public static int GetEntrySize(ushort numChannels)
            {
                // For 3 channels an entry is 4 + 3 * 4 = 16 bytes.
                return 4 + numChannels * 4;
            }

            public string GetCSVRepresentation()
            {
                StringBuilder sb = new StringBuilder();
                // Invariant culture keeps '.' as the decimal point whatever the locale, so commas
                // only separate columns; 1.5 becomes "1.5000".
                sb.Append(Timestamp.ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
                foreach (var value in Values)
                {
                    sb.Append(',');
                    sb.Append(value.ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
        }
    }
}
