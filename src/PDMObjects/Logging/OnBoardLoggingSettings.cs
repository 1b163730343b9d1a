/*
 * Holds the on-board logging configuration: a list of groups, each with a trigger condition, a
 * rate and logged channels identified by source object and output link IDs. Settings start with
 * three groups, and EnsureGroupCount can pad the list. ValidateAndNormalise replaces a null group
 * list and then normalises each group, dropping null and duplicate channels and ordering the rest
 * by display text. Display strings are excluded from JSON and are computed from the TriggerSource
 * on demand.
 */
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects.Logging
{
    /// <summary>
    /// Firmware-supported logging rates (Hz).
    /// </summary>
    public enum LogRateHz
    {
        /// <summary>
        /// Each enum value equals the rate in hertz, so casting to int gives the frequency
        /// directly.
        /// </summary>
        Hz10 = 10,
        Hz25 = 25,
        Hz100 = 100,
        Hz250 = 250,
    }

    /// <summary>
    /// Top level logging settings.
    /// </summary>
    public sealed class OnBoardLoggingSettings
    {
        public List<LoggingGroup> Groups { get; set; } = new List<LoggingGroup>
            {
                new LoggingGroup { Name = "Group 1" },
                new LoggingGroup { Name = "Group 2" },
                new LoggingGroup { Name = "Group 3" },
            };

        public void EnsureGroupCount(int count)
        {
            // This only ever adds groups and never removes them. Names continue the numbering, so
            // with the three defaults, EnsureGroupCount(5) appends "Group 4" and "Group 5".
            while (Groups.Count < count)
            {
                Groups.Add(new LoggingGroup { Name = $"Group {Groups.Count + 1}" });
            }
        }

        public void ValidateAndNormalise()
        {
            if (Groups == null)
            {
                Groups = new List<LoggingGroup>();
            }

            foreach (LoggingGroup g in Groups)
            {
                g.ValidateAndNormalise();
            }
        }
    }

    /// <summary>
    /// A single logging group.
    /// Trigger is stored as a TriggerSource so we have consistency with other triggers in the system.
    /// </summary>
    public sealed class LoggingGroup
    {
        public string Name { get; set; } = "Group";
        public TriggerSource LogOnCondition { get; set; }

        [JsonIgnore]
        public string LogOnConditionDisplay
        {
            get
            {
                // An unset trigger, or one whose source ID is 0, is shown as "FALSE".
                if (LogOnCondition == null || LogOnCondition.SourceObjectID == 0) return "FALSE";
                return LogOnCondition.GetSourceName() + "." + LogOnCondition.GetLinkName();
            }
        }
        public LogRateHz RateHz { get; set; } = LogRateHz.Hz25;
        public List<LoggedChannel> Channels { get; set; } = new List<LoggedChannel>();

        /// <summary>
        /// Add a channel unless one with the same source+link already exists.
        /// </summary>
        public void AddOrUpdateChannel(TriggerSource channelSource)
        {
            if (channelSource == null) throw new ArgumentNullException(nameof(channelSource));

            // Matching uses the pair of source ID and output link ID, so a second call for the
            // same pair adds nothing.
            LoggedChannel existing = Channels.FirstOrDefault(c =>
                c.ChannelSource.SourceObjectID == channelSource.SourceObjectID &&
                c.ChannelSource.OutputLinkID == channelSource.OutputLinkID);

            if (existing != null) return;

            // A new TriggerSource is built from the two IDs rather than storing the caller's
            // instance.
            Channels.Add(new LoggedChannel
            {
                ChannelSource = new TriggerSource(channelSource.SourceObjectID, channelSource.OutputLinkID)
            });

            // Re-sorting after each add keeps the list ordered by display text, ignoring case.
            Channels.Sort(LoggedChannel.SortComparer);
        }

        public bool RemoveChannel(TriggerSource channelSource)
        {
            if (channelSource == null) return false;

            // Only the first match is removed. The method returns false for null input or when the
            // pair is absent.
            int idx = Channels.FindIndex(c =>
                c.ChannelSource.SourceObjectID == channelSource.SourceObjectID &&
                c.ChannelSource.OutputLinkID == channelSource.OutputLinkID);

            if (idx < 0) return false;
            Channels.RemoveAt(idx);
            return true;
        }

        public void ValidateAndNormalise()
        {
            if (Channels == null) Channels = new List<LoggedChannel>();

            // Remove duplicates by source+link, keep first
            Dictionary<(int srcId, int linkId), LoggedChannel> dict =
                new Dictionary<(int, int), LoggedChannel>();

            foreach (LoggedChannel ch in Channels)
            {
                if (ch == null || ch.ChannelSource == null) continue;
                (int srcId, int linkId) key = (ch.ChannelSource.SourceObjectID, ch.ChannelSource.OutputLinkID);
                // The first channel seen for each pair wins. Later duplicates, and entries with no
                // source, are dropped.
                if (!dict.ContainsKey(key)) dict.Add(key, ch);
            }

            // The kept channels are rebuilt into a new list ordered by DisplayText.
            Channels = dict.Values.OrderBy(c => c.DisplayText).ToList();
        }
    }

    /// <summary>
    /// A single logged channel (a selected TriggerSource).
    /// </summary>
    public sealed class LoggedChannel
    {
        /// <summary>
        /// Defaults to source 0, which DisplayText shows as "(None)".
        /// </summary>
        public TriggerSource ChannelSource { get; set; } = new TriggerSource(0, 0);

        [JsonIgnore]
        public string DisplayText
        {
            get
            {
                if (ChannelSource == null || ChannelSource.SourceObjectID == 0) return "(None)";
                return ChannelSource.GetSourceName() + "." + ChannelSource.GetLinkName();
            }
        }

        /// <summary>
        /// A null channel compares through a null DisplayText, which string.Compare orders before
        /// any string.
        /// </summary>
        public static IComparer<LoggedChannel> SortComparer { get; } =
            Comparer<LoggedChannel>.Create((a, b) =>
                string.Compare(a?.DisplayText, b?.DisplayText, StringComparison.OrdinalIgnoreCase));
    }
}
