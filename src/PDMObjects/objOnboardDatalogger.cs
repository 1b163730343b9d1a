/*
 * Describes the on-board datalogger object: one file-interval config value, six real-time outputs
 * read back from the firmware, and a set of logging groups kept at three slots. Each group has a
 * log-on condition, a rate and a list of channels, and both the condition and the channels are
 * TriggerSources. SerializeToFirmwareBinary writes the base data, a count header, the config
 * floats and the output link IDs, then the logging groups; no trigger links are written.
 * DeserializeFromFirmwareBinary reads the same sequence, rebuilds the groups from link IDs and
 * replaces the settings. After that, RefreshLoggingGroupBindings re-binds the rebuilt sources.
 */
using EVLAZA.PDMObjects.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Represents an On-Board Datalogger object.
    /// <para>
    /// Configuration uses a set of <see cref="LoggingGroup"/>s: each group has a logging-rate,
    /// a log-on condition and a list of channels.
    /// </para>
    /// </summary>
    public class objOnboardDatalogger : PDMobjBaseClass
    {
        // ── Enums ──

        /// <summary>Configuration-loaded inputs — values PUSHED to the firmware object.</summary>
        public enum ConfigIndex : byte
        {
            /// <summary>
            /// Index 0 is sent to the firmware as a float taken from OnBoardLoggingFileInterval.
            /// </summary>
            [Description("File Interval (min)")]
            [FirmwareRange(1)] FileIntervalMinutes = 0,
        }

        /// <summary>SD-card states the firmware reports through the SDCardStatus output.</summary>
        public enum SDCardStatus_t
        {
            /// <summary>
            /// The ordinals 0 to 7 follow the same order as the status texts in
            /// GetLinkValueAsString.
            /// </summary>
            SD_CARD_STATUS_INIT,
            SD_CARD_STATUS_READY,
            SD_CARD_STATUS_LOGGING,
            SD_CARD_STATUS_ERROR_CARD,
            SD_CARD_STATUS_ERROR,
            SD_CARD_STATUS_NOT_FORMATTED,
            SD_CARD_STATUS_FORMATTING,
            SD_CARD_STATUS_FORMATTED_DONE,
        }

        /// <summary>Real-time-fed outputs — values PULLED from the firmware.</summary>
        public enum OutputIndex : byte
        {
            [Description("Is Logging")]
            [FirmwareRange(1)] IsLogging = 0,
            [Description("Storage Used %")]
            [FirmwareRange(1)] StorageUsedPercent = 1,
            [Description("Log Duration (s)")]
            [FirmwareRange(1)] CurrentLogDurationS = 2,
            [Description("RTC Time")]
            [FirmwareRange(1)] RTCTime = 3,
            [Description("RTC Date")]
            [FirmwareRange(1)] RTCDate = 4,
            /// <summary>
            /// Unlike the other outputs, this one carries FirmwareRange(2) instead of 1.
            /// </summary>
            [Description("SD Card Status")]
            [FirmwareRange(2)] SDCardStatus = 5,
        }

        // ── Public Configuration Properties ─────────────────────────────────
        [FirmwareRange(1)]
        private Logging.OnBoardLoggingSettings _OnBoardLogging = new Logging.OnBoardLoggingSettings();

        /// <summary>
        /// The default is 10 minutes. The value is written as a 4-byte float.
        /// </summary>
        [FirmwareRange(1)]
        private float _OnBoardLoggingFileInterval = 10;

        [JsonConstructor]
        public objOnboardDatalogger(int ObjectVersion) : base(ObjectVersion) { }

        // === Identity / capabilities ===
        [JsonIgnore]
        public override PDMObjectType ObjectType => PDMObjectType.OnboardDatalogger;

        [JsonIgnore] protected override string DefaultBaseName => "Datalogger";

        [JsonIgnore]
        public override bool hasVisualRepresentation => true;

        // === Public config ===

        /// <summary>One or more logging groups, each with its own rate, condition and channels.</summary>
        [Category("Logging")]
        [System.ComponentModel.DataAnnotations.Display(Order = 60)]
        [Description("On-board logging groups: log-on condition + channel list (each with a logging rate).")]
        public Logging.OnBoardLoggingSettings OnBoardLogging
        {
            // A null backing field is replaced by a new settings object on first read, so callers
            // never get null.
            get => _OnBoardLogging ?? (_OnBoardLogging = new Logging.OnBoardLoggingSettings());
            set
            {
                if (!Equals(_OnBoardLogging, value))
                {
                    // Assigning null installs empty settings. The new value is then padded to
                    // three groups and normalised before listeners are notified.
                    _OnBoardLogging = value ?? new Logging.OnBoardLoggingSettings();
                    _OnBoardLogging.EnsureGroupCount(3);
                    _OnBoardLogging.ValidateAndNormalise();
                    OnPropertyChanged(nameof(OnBoardLogging));
                }
            }
        }

        [Category("Logging")]
        [System.ComponentModel.DataAnnotations.Display(Order = 61)]
        [Description("File creation interval in minutes.")]
        public float OnBoardLoggingFileInterval
        {
            get => _OnBoardLoggingFileInterval;
            set
            {
                if (!Equals(_OnBoardLoggingFileInterval, value))
                {
                    _OnBoardLoggingFileInterval = value;
                    OnPropertyChanged(nameof(OnBoardLoggingFileInterval));
                }
            }
        }


        // ── Real-time values ────────────────────────────────────────────────

        [JsonIgnore]
        [System.ComponentModel.Category("Real-Time Data")]
        public float IsLogging => GetOutputValue((byte)OutputIndex.IsLogging);

        [JsonIgnore]
        [System.ComponentModel.Category("Real-Time Data")]
        public float StorageUsedPercent => GetOutputValue((byte)OutputIndex.StorageUsedPercent);

        [JsonIgnore]
        [System.ComponentModel.Category("Real-Time Data")]
        public float CurrentLogDurationS => GetOutputValue((byte)OutputIndex.CurrentLogDurationS);

        [JsonIgnore]
        [System.ComponentModel.Category("Real-Time Data")]
        public float RTCTime => GetOutputValue((byte)OutputIndex.RTCTime);

        [JsonIgnore]
        [System.ComponentModel.Category("Real-Time Data")]
        public float RTCDate => GetOutputValue((byte)OutputIndex.RTCDate);

        [JsonIgnore]
        [System.ComponentModel.Category("Real-Time Data")]
        public float SDCardStatus => GetOutputValue((byte)OutputIndex.SDCardStatus);
        
        // ── Public methods ──────────────────────────────────────────────────

        public override string GetObjectTypeAsString() => "Onboard Datalogger";
        /// <summary>
        /// ToString returns the fixed type name, not the object's own name.
        /// </summary>
        public override string ToString() => "Onboard Datalogger";

        protected override string GetLinkValueAsString(OutPutLink link)
        {
            // A missing link is shown as "N/A" instead of throwing.
            if (link == null) { return "N/A"; }

            // The link ID is read as an OutputIndex, so IDs 0 to 5 get datalogger-specific text
            // and any other ID uses the base formatting.
            var output = (OutputIndex)link.OutputLinkID;
            switch (output)
            {
                case objOnboardDatalogger.OutputIndex.IsLogging:
                    // The value is truncated to an int; a positive value n is shown as "Group n"
                    // and zero or a negative value as "OFF".
                    int group = (int)link.CurrentValue;
                    return group > 0 ? $"Group {group}" : "OFF";
                case objOnboardDatalogger.OutputIndex.StorageUsedPercent:
                    return $"{link.CurrentValue:F1} %";
                case objOnboardDatalogger.OutputIndex.CurrentLogDurationS:
                    return $"{link.CurrentValue:F0} s";
                case objOnboardDatalogger.OutputIndex.RTCTime:
                    // The value is read as seconds since midnight. For example, 45296 gives
                    // 45296/3600 = 12, (45296 % 3600)/60 = 34 and 45296 % 60 = 56, shown as
                    // "12:34:56".
                    int timeRaw = (int)link.CurrentValue;
                    int hh = timeRaw / 3600;
                    int mm = (timeRaw % 3600) / 60;
                    int ss = timeRaw % 60;
                    return $"{hh:D2}:{mm:D2}:{ss:D2}";
                case objOnboardDatalogger.OutputIndex.RTCDate:
                    // The value is read as a packed DDMMYY number. For example, 150724 gives day
                    // 15, month (1507 % 100) = 7 and year 24, shown as "15/07/24".
                    int dateRaw = (int)link.CurrentValue;
                    int day = dateRaw / 10000;
                    int month = (dateRaw / 100) % 100;
                    int year = dateRaw % 100;
                    return $"{day:D2}/{month:D2}/{year:D2}";
                case objOnboardDatalogger.OutputIndex.SDCardStatus:
                    int cardStatus = (int)link.CurrentValue;
                    // Codes outside 0 to 7 are shown with their raw number, for example "Unknown
                    // (9)".
                    return cardStatus switch
                    {
                        0 => "Initializing",
                        1 => "Ready",
                        2 => "Logging",
                        3 => "Card Error",
                        4 => "Error",
                        5 => "Not Formatted",
                        6 => "Formatting...",
                        7 => "Format Done",
                        _ => $"Unknown ({cardStatus})"
                    };
                default:
                    return base.GetLinkValueAsString(link);
            }
        }

        /// <summary>Re-apply cached TriggerSource bindings (call after deserialize + DI registry ready).</summary>
        public void RefreshLoggingGroupBindings()
        {
            // Reads the OnBoardLogging property, so a null settings field is replaced with empty
            // settings before the groups are walked. Missing conditions and channel sources are
            // skipped.
            foreach (var g in OnBoardLogging.Groups)
            {
                g.LogOnCondition?.Refresh();
                foreach (var c in g.Channels)
                {
                    c.ChannelSource?.Refresh();
                }
            }
        }

        public override void SerializeToFirmwareBinary(BinaryWriter writer)
        {
            // Logging groups are written after the output link IDs, and
            // DeserializeFromFirmwareBinary reads them at the same point.
            base.SerializeToFirmwareBinary(writer);

            // 1) Determine counts (valid only) and collect valid configs
            var validCfgs = Capability.Supported(typeof(ConfigIndex), ObjectVersion)
                                        .Cast<ConfigIndex>()
                                        .OrderBy(c => (byte)c)
                                        .ToList();

            int cfgCount = validCfgs.Count;
            int outCount = OutputLinks?.Count ?? 0;
            // Groups own their conditions, so no trigger links are sent.
            int trgCount = 0;

            // 2) Write counts
            writer.Write((byte)cfgCount);
            writer.Write((byte)outCount);
            writer.Write((byte)trgCount);

            // 3) Write config values
            //      Only valid ones are sent.
            SerializeConfigValues(writer, validCfgs);

            // 4) Write outputs as FW Linkids (config‑gated — only valid count written)
            foreach (var link in OutputLinks)
            {
                // Output link IDs combine this object's ID with each output's link ID.
                writer.Write((ushort)LinkidToFW(ObjectID, link.OutputLinkID));
            }

            // 5) Write logging groups (padded to 3 slots)
            SerializeLoggingGroups(writer);
        }
        public override void SerializeConfigToFirmwareBinary(BinaryWriter writer)
        {
            // Determine capability-gated, ordered config list for this object/version
            var wanted = Capability.Supported(typeof(ConfigIndex), ObjectVersion);

            // Only the config count byte and the config floats are written, with no outputs or
            // groups.
            writer.Write((byte)wanted.Count);
            SerializeConfigValues(writer, wanted.Cast<ConfigIndex>().ToList());
        }
        public override void DeserializeFromFirmwareBinary(BinaryReader reader)
        {
            base.DeserializeFromFirmwareBinary(reader);

            // Expected capability-gated list for THIS object/version
            var validCfgs = Capability.Supported<ConfigIndex>(ObjectVersion);

            byte cfgCount = reader.ReadByte();
            byte outCount = reader.ReadByte();
            byte trgCount = reader.ReadByte(); // always 0 — kept for protocol alignment
            if (cfgCount != validCfgs.Count)
            {
                // The mismatch is logged before the exception is thrown, so the error is recorded
                // even if the caller catches it.
                AppLogger.LogError($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {cfgCount}.");
                throw new InvalidOperationException($"Mismatch in number of configs: Expected {validCfgs.Count}, but got {cfgCount}.");
            }

            // 1) Read config values (mirror the writer) and apply to supported props
            var cfgs = new Dictionary<ConfigIndex, float>();
            // Each config value is a 4-byte float, matching what SerializeConfigValues writes with
            // BinaryWriter.
            for (int i = 0; i < cfgCount; i++)
            {
                float value = reader.ReadSingle();
                if (i >= validCfgs.Count) continue; // ignore unsupported configs

                var cfgIndex = validCfgs[i];
                cfgs[cfgIndex] = value;
            }
            // The file interval is applied through the property, so a changed value raises its
            // property-changed notification.
            if (cfgs.TryGetValue(ConfigIndex.FileIntervalMinutes, out var mins)) OnBoardLoggingFileInterval = mins;

            // 2) Read outputs (as FW Linkids) and map to known outputs
            DeserializeOutputLinksFromFirmwareBinary(reader, outCount);

            // 3) Read logging groups
            DeserializeLoggingGroups(reader);
        }

        /// <summary>
        /// Values are written in the order of validCfgs, with no type byte, so the reader maps the
        /// nth float to the nth supported config.
        /// </summary>
        private void SerializeConfigValues(BinaryWriter writer, List<ConfigIndex> validCfgs)
        {
            // Type byte is not serialized — ConfigIndex enum itself is the type identifier.
            foreach (var cfgIndex in validCfgs)
            {
                switch (cfgIndex)
                {
                    case ConfigIndex.FileIntervalMinutes:
                        // The property is a float, so this writes a 4-byte value.
                        writer.Write(OnBoardLoggingFileInterval);
                        break;
                }
            }
        }

        /// <summary>
        /// Layout: [groupCount u8] then for each group:
        ///   [condition LinkId u16] [rate u8] [channelCount u8] [channel LinkId u16 ...]
        /// </summary>
        private void SerializeLoggingGroups(BinaryWriter writer)
        {
            var settings = OnBoardLogging;
            // The settings are padded to three groups before writing, so the group count byte is
            // at least 3 unless EnsureGroupCount allows fewer.
            settings.EnsureGroupCount(3);

            writer.Write((byte)settings.Groups.Count);

            foreach (var g in settings.Groups)
            {
                // A group without a condition is encoded from object 0 and output 0. Channels
                // without a source are handled the same way below.
                writer.Write((ushort)LinkidToFW(g.LogOnCondition?.SourceObjectID ?? 0, g.LogOnCondition?.OutputLinkID ?? 0));
                // The rate enum is converted to its numeric value and then truncated to one byte.
                writer.Write((byte)(int)g.RateHz);

                // The channel count is a single byte and is followed by exactly that many u16 link
                // IDs.
                writer.Write((byte)g.Channels.Count);
                foreach (var c in g.Channels)
                {
                    writer.Write((ushort)LinkidToFW(c.ChannelSource?.SourceObjectID ?? 0, c.ChannelSource?.OutputLinkID ?? 0));
                }
            }
        }

        private void DeserializeLoggingGroups(BinaryReader reader)
        {
            // The group count is read first, matching the byte SerializeLoggingGroups writes.
            byte groupCount = reader.ReadByte();

            var settings = new Logging.OnBoardLoggingSettings();
            // The groups are cleared so that only the groups read from the stream exist before
            // padding.
            settings.Groups.Clear();

            for (int g = 0; g < groupCount; g++)
            {
                // Groups are named by position starting at 1, for example "Group 1".
                var grp = new Logging.LoggingGroup { Name = $"Group {g + 1}" };

                int condSrc;
                int condOut;
                (condSrc, condOut) = FWToLinkid(reader.ReadUInt16());
                // Each link ID is split back into a source object ID and an output ID, and a
                // TriggerSource is built from them. RefreshLoggingGroupBindings re-binds these
                // sources later.
                grp.LogOnCondition = new TriggerSource(condSrc, condOut);

                // The rate byte is cast straight to LogRateHz with no range check.
                grp.RateHz = (Logging.LogRateHz)reader.ReadByte();
                byte chCount = reader.ReadByte();
                for (int i = 0; i < chCount; i++)
                {
                    int chSrc;
                    int chOut;
                    (chSrc, chOut) = FWToLinkid(reader.ReadUInt16());
                    var ch = new Logging.LoggedChannel
                    {
                        ChannelSource = new TriggerSource(chSrc, chOut),
                    };
                    grp.Channels.Add(ch);
                }
                settings.Groups.Add(grp);
            }
            // Padding again after reading keeps at least three group slots when the stream held
            // fewer.
            settings.EnsureGroupCount(3);

            // The result is assigned to the backing field, not the property, so no
            // property-changed notification is raised and ValidateAndNormalise is not called.
            _OnBoardLogging = settings;
        }
    }

}
