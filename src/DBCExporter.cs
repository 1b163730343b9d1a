/*
 * Builds a CAN database (DBC) text file from the project's CAN input and output message objects.
 * The public entry points collect messages and pass them to ExportProjectToDBC. BuildInputEntries
 * and BuildOutputEntries turn them into private DbcMessageEntry and DbcSignalEntry records, and
 * WriteDBC writes those records in a fixed order: header, BO_/SG_ blocks, attribute definitions
 * and values, then CM_ comments. Every message and signal name goes through SanitizeName, and
 * numbers are written with the invariant culture. Input messages flagged as part of a multiplexed
 * frame are merged into one entry that carries a multiplexor signal.
 */
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.UI.DBCHandling;
using System.Text;
public static class DBCExporter
{
    /// <summary>
    /// Node name used as transmitter and receiver of every message and signal. WriteHeader writes
    /// "BU_: ME" literally, so the two must be changed together.
    /// </summary>
    private const string DefaultNodeName = "ME";
    private const int DefaultDlc = 8;
    /// <summary>
    /// DBC marks a 29-bit identifier by setting bit 31 of the BO_ id. For example, 0x18FF0001
    /// becomes 0x98FF0001, which is written in decimal as 2566848513.
    /// </summary>
    private const uint DbcExtendedIdFlag = 0x80000000;

    public static void ExportProjectToDBC(
        string filepath,
        IEnumerable<objCANInputMessage>? inputMessages = null,
        IEnumerable<objCANOutputMessage>? outputMessages = null)
    {
        // Input entries are added before output entries. The attribute and comment sections of
        // WriteDBC keep this order, while the BO_ section is re-sorted.
        var entries = new List<DbcMessageEntry>();
        if (inputMessages != null)
            entries.AddRange(BuildInputEntries(inputMessages));
        if (outputMessages != null)
            entries.AddRange(BuildOutputEntries(outputMessages));

        WriteDBC(filepath, entries);
    }

    public static void ExportEntireProjectToDBC(string filepath)
    {
        var repository = PDMApplicationCoordinator.Instance.Repository;
        // A null result from the repository becomes an empty sequence, so each side is simply
        // exported as nothing.
        var inputs = repository.GetObjectsOfType<objCANInputMessage>() ?? Enumerable.Empty<objCANInputMessage>();
        var outputs = repository.GetObjectsOfType<objCANOutputMessage>() ?? Enumerable.Empty<objCANOutputMessage>();
        ExportProjectToDBC(filepath, inputs, outputs);
    }

    public static void ExportMessagesToDBC(List<objCANInputMessage> messages, string filepath)
        => ExportProjectToDBC(filepath, inputMessages: messages);

    public static void ExportOutputMessagesToDBC(List<objCANOutputMessage> messages, string filepath)
        => ExportProjectToDBC(filepath, outputMessages: messages);

    private static IEnumerable<DbcMessageEntry> BuildInputEntries(IEnumerable<objCANInputMessage> messages)
    {
        var entries = new List<DbcMessageEntry>();
        if (messages == null)
            return entries;

        // Plain messages are handled first. Messages flagged PartofMPMessage are skipped here and
        // merged in the grouped loop below.
        foreach (var msg in messages.Where(m => m != null && !m.PartofMPMessage))
        {
            // A message with no variables produces no BO_ block. A message whose variables are all
            // null still produces an entry with zero signals.
            if (msg.Variables == null || msg.Variables.Count == 0)
                continue;

            var entry = new DbcMessageEntry
            {
                MessageId = GetDbcId((uint)msg.CANID, msg.IsExtended),
                BaseId = msg.CANID,
                IsExtended = msg.IsExtended,
                Name = SanitizeName(msg.Name) ?? $"Rx_{msg.CANID:X3}",
                Dlc = DefaultDlc,
                Transmitter = DefaultNodeName,
                BusName = msg.CANBus.ToString()
            };

            foreach (var variable in msg.Variables.Where(v => v != null))
            {
                entry.Signals.Add(new DbcSignalEntry
                {
                    Name = SanitizeName(variable.Name) ?? "Var",
                    StartBit = DbcBitLayout.ToDbcStartBit(variable.StartBit, variable.BitLength, msg.LittleEndian),
                    BitLength = variable.BitLength,
                    ByteOrder = msg.LittleEndian ? 1 : 0,
                    Sign = GetInputSignalSign(variable),
                    Factor = variable.Multiplier,
                    Offset = variable.Offset,
                    Minimum = 0,
                    Maximum = 0,
                    Unit = CleanUnit(variable.DisplayUnit),
                    Receiver = DefaultNodeName,
                    Comment = BuildInputSignalComment(variable)
                });
            }

            entries.Add(entry);
        }

        // Sub-frames are merged only when all six key fields match. Sub-frames that share a CAN id
        // but differ in bus, endianness or mux bit position each become a separate entry.
        foreach (var baseGroup in messages.Where(m => m != null && m.PartofMPMessage)
                     .GroupBy(m => new
                     {
                         m.CANID,
                         m.CANBus,
                         m.IsExtended,
                         m.LittleEndian,
                         m.MPFrameIDBitStart,
                         m.MPFrameIDBitLength
                     }))
        {
            // The name, id and bus of the merged entry come from the first sub-frame in input
            // order. Unlike the plain loop, a group is never skipped, because it always has the
            // Mux signal.
            var baseMsg = baseGroup.First();
            var entry = new DbcMessageEntry
            {
                MessageId = GetDbcId((uint)baseMsg.CANID, baseMsg.IsExtended),
                BaseId = baseMsg.CANID,
                IsExtended = baseMsg.IsExtended,
                Name = SanitizeName(baseMsg.Name) ?? $"RxMP_{baseMsg.CANID:X3}",
                Dlc = DefaultDlc,
                Transmitter = DefaultNodeName,
                BusName = baseMsg.CANBus.ToString()
            };

            // This is the multiplexor switch signal, marked "M". Its bits come from the message's
            // MPFrameIDBitStart and MPFrameIDBitLength.
            entry.Signals.Add(new DbcSignalEntry
            {
                Name = "Mux",
                StartBit = DbcBitLayout.ToDbcStartBit(baseMsg.MPFrameIDBitStart, baseMsg.MPFrameIDBitLength, baseMsg.LittleEndian),
                BitLength = baseMsg.MPFrameIDBitLength,
                ByteOrder = baseMsg.LittleEndian ? 1 : 0,
                Sign = "+",
                Factor = 1,
                Offset = 0,
                Minimum = 0,
                Maximum = 0,
                Unit = "",
                Receiver = DefaultNodeName,
                MultiplexRole = "M"
            });

            // Each variable is tagged "m<id>", so it is decoded only when the Mux signal equals
            // that sub-frame id. For example, sub-frame 3 gives role "m3".
            foreach (var sub in baseGroup.OrderBy(m => m.MPSubFrameID))
            {
                if (sub.Variables == null)
                    continue;

                foreach (var variable in sub.Variables.Where(v => v != null))
                {
                    entry.Signals.Add(new DbcSignalEntry
                    {
                        Name = SanitizeName(variable.Name) ?? $"Var_{sub.MPSubFrameID}",
                        StartBit = DbcBitLayout.ToDbcStartBit(variable.StartBit, variable.BitLength, sub.LittleEndian),
                        BitLength = variable.BitLength,
                        ByteOrder = sub.LittleEndian ? 1 : 0,
                        Sign = GetInputSignalSign(variable),
                        Factor = variable.Multiplier,
                        Offset = variable.Offset,
                        Minimum = 0,
                        Maximum = 0,
                        Unit = CleanUnit(variable.DisplayUnit),
                        Receiver = DefaultNodeName,
                        MultiplexRole = $"m{sub.MPSubFrameID}",
                        Comment = BuildInputSignalComment(variable)
                    });
                }
            }

            entries.Add(entry);
        }

        return entries;
    }

    private static IEnumerable<DbcMessageEntry> BuildOutputEntries(IEnumerable<objCANOutputMessage> messages)
    {
        var entries = new List<DbcMessageEntry>();
        if (messages == null)
            return entries;

        foreach (var msg in messages.Where(m => m != null))
        {
            if (msg.Variables == null || msg.Variables.Count == 0)
                continue;

            var entry = new DbcMessageEntry
            {
                MessageId = GetDbcId((uint)msg.MessageID, msg.IDFormat == objCANOutputMessage.IDFormatType.Extended),
                BaseId = msg.MessageID,
                IsExtended = msg.IDFormat == objCANOutputMessage.IDFormatType.Extended,
                Name = SanitizeName(msg.Name) ?? $"Tx_{msg.MessageID:X3}",
                Dlc = DefaultDlc,
                Transmitter = DefaultNodeName,
                BusName = msg.CANBus.ToString(),
                CycleTimeMs = GetCycleTimeMs(msg)
            };

            // Only enabled variables are exported. Endianness here is per variable, unlike input
            // messages.
            foreach (var variable in msg.Variables.Where(v => v != null && v.Enabled))
            {
                entry.Signals.Add(new DbcSignalEntry
                {
                    Name = SanitizeName(variable.Name) ?? "Var",
                    StartBit = DbcBitLayout.ToDbcStartBit(variable.StartBit, variable.BitLength, variable.LittleEndian),
                    BitLength = variable.BitLength,
                    ByteOrder = variable.LittleEndian ? 1 : 0,
                    Sign = variable.IsSigned ? "-" : "+",
                    Factor = variable.Multiplier,
                    Offset = variable.Offset,
                    Minimum = 0,
                    Maximum = 0,
                    Unit = "",
                    Receiver = DefaultNodeName,
                    Comment = $"DefaultValue={variable.DefaultValue}"
                });
            }

            // The message is dropped if filtering left no signals, for example when every variable
            // is disabled.
            if (entry.Signals.Count > 0)
                entries.Add(entry);
        }

        return entries;
    }

    private static void WriteDBC(string filepath, List<DbcMessageEntry> messages)
    {
        // Encoding.ASCII writes any character outside ASCII as '?'. SanitizeName drops non-ASCII
        // letters, so names reach this writer as ASCII only.
        using var writer = new StreamWriter(filepath, false, Encoding.ASCII);
        WriteHeader(writer);

        // BO_ blocks are sorted by the raw CAN id and then by name. The raw id ignores the
        // extended flag, so standard and extended messages are interleaved by numeric value.
        foreach (var msg in messages.OrderBy(m => m.BaseId).ThenBy(m => m.Name))
        {
            writer.WriteLine();
            writer.WriteLine($"BO_ {msg.MessageId} {msg.Name}: {msg.Dlc} {msg.Transmitter}");
            foreach (var sig in msg.Signals)
            {
                writer.WriteLine(BuildSignalLine(sig));
            }
        }

        writer.WriteLine();
        // BA_DEF_ and BA_DEF_DEF_ lines must come before any BA_ line that uses these attributes.
        // The defaults cover messages that get no value of their own below.
        writer.WriteLine("BA_DEF_ BO_ \"GenMsgCycleTime\" INT 0 65535;");
        writer.WriteLine("BA_DEF_ BO_ \"BusName\" STRING;");
        writer.WriteLine("BA_DEF_ BO_ \"GenMsgSendType\" STRING;");
        writer.WriteLine("BA_DEF_DEF_ \"GenMsgCycleTime\" 0;");
        writer.WriteLine("BA_DEF_DEF_ \"BusName\" \"CAN\";");
        writer.WriteLine("BA_DEF_DEF_ \"GenMsgSendType\" \"Cyclic\";");
        writer.WriteLine("BA_DEF_  \"BusType\" STRING;");
        writer.WriteLine("BA_DEF_DEF_  \"BusType\" \"CAN\";");
        writer.WriteLine("BA_ \"BusType\" \"CAN\";");

        // Only output entries carry a cycle time. Input entries get just a BusName value and fall
        // back to the defined defaults for cycle time and send type.
        foreach (var msg in messages)
        {
            writer.WriteLine($"BA_ \"BusName\" BO_ {msg.MessageId} \"{msg.BusName}\";");
            if (msg.CycleTimeMs.HasValue)
                writer.WriteLine($"BA_ \"GenMsgCycleTime\" BO_ {msg.MessageId} {msg.CycleTimeMs.Value};");
            // GetCycleTimeMs returns null or at least 1, so with the shown builders this second
            // check is true whenever the first one is.
            if (msg.CycleTimeMs.HasValue && msg.CycleTimeMs.Value > 0)
                writer.WriteLine($"BA_ \"GenMsgSendType\" BO_ {msg.MessageId} \"Cyclic\";");
        }

        writer.WriteLine();
        foreach (var msg in messages)
        {
            // Message comments record the bus and the id format, for example "Bus=CAN1, Extended
            // ID".
            var comment = $"Bus={msg.BusName}, {(msg.IsExtended ? "Extended" : "Standard")} ID";
            writer.WriteLine($"CM_ BO_ {msg.MessageId} \"{EscapeComment(comment)}\";");
            // Units and comments are not passed through SanitizeName, so any non-ASCII character
            // in them is written as '?' by the ASCII encoding.
            foreach (var sig in msg.Signals.Where(s => !string.IsNullOrWhiteSpace(s.Comment)))
            {
                writer.WriteLine($"CM_ SG_ {msg.MessageId} {sig.Name} \"{EscapeComment(sig.Comment!)}\";");
            }
        }
    }

    /// <summary>
    /// NS_ lists the keywords that readers may find in the file. BS_ is left empty, and the node
    /// list declares only ME.
    /// </summary>
    private static void WriteHeader(StreamWriter writer)
    {
        writer.WriteLine("VERSION \"Exported by EVLAZA\"");
        writer.WriteLine();
        writer.WriteLine("NS_ :");
        writer.WriteLine("  NS_DESC_");
        writer.WriteLine("  CM_");
        writer.WriteLine("  BA_DEF_");
        writer.WriteLine("  BA_");
        writer.WriteLine("  VAL_");
        writer.WriteLine("  CAT_DEF_");
        writer.WriteLine("  CAT_");
        writer.WriteLine("  FILTER");
        writer.WriteLine("  BA_DEF_DEF_");
        writer.WriteLine("  EV_DATA_");
        writer.WriteLine("  ENVVAR_DATA_");
        writer.WriteLine("  SGTYPE_");
        writer.WriteLine("  SGTYPE_VAL_");
        writer.WriteLine("  BA_DEF_SGTYPE_");
        writer.WriteLine("  BA_SGTYPE_");
        writer.WriteLine("  SIG_TYPE_REF_");
        writer.WriteLine("  VAL_TABLE_");
        writer.WriteLine("  SIG_GROUP_");
        writer.WriteLine("  SIG_VALTYPE_");
        writer.WriteLine("  SIGTYPE_VALTYPE_");
        writer.WriteLine("  BO_TX_BU_");
        writer.WriteLine("  BA_DEF_REL_");
        writer.WriteLine("  BA_REL_");
        writer.WriteLine("  BA_DEF_DEF_REL_");
        writer.WriteLine("  BU_SG_REL_");
        writer.WriteLine("  BU_EV_REL_");
        writer.WriteLine("  BU_BO_REL_");
        writer.WriteLine("  SG_MUL_VAL_");
        writer.WriteLine();
        writer.WriteLine("BS_:");
        writer.WriteLine();
        writer.WriteLine("BU_: ME");
    }

    /// <summary>
    /// A multiplexed signal renders as, for example, ` SG_ Speed m3 : 8|16@1+ (0.1,0) [0|0] "km/h"
    /// ME`. Without a role there is no text between the name and the colon.
    /// </summary>
    private static string BuildSignalLine(DbcSignalEntry sig)
    {
        var muxPart = string.IsNullOrWhiteSpace(sig.MultiplexRole) ? "" : $" {sig.MultiplexRole}";
        var factor = ToDbcNumber(sig.Factor);
        var offset = ToDbcNumber(sig.Offset);
        var min = ToDbcNumber(sig.Minimum);
        var max = ToDbcNumber(sig.Maximum);

        return $" SG_ {sig.Name}{muxPart} : {sig.StartBit}|{sig.BitLength}@{sig.ByteOrder}{sig.Sign} ({factor},{offset}) [{min}|{max}] \"{sig.Unit}\" {sig.Receiver}";
    }

    private static uint GetDbcId(uint rawId, bool isExtended)
    {
        // Standard ids pass through unchanged. Extended ids get bit 31 set, as defined by
        // DbcExtendedIdFlag.
        return isExtended ? rawId | DbcExtendedIdFlag : rawId;
    }

    private static int? GetCycleTimeMs(objCANOutputMessage msg)
    {
        // A rate of zero or less yields no cycle time, so WriteDBC writes neither GenMsgCycleTime
        // nor GenMsgSendType for that message.
        if (msg.SendFrequencyHz <= 0)
            return null;
        // The period is rounded to whole milliseconds with banker's rounding. At 3 Hz, 333.33
        // becomes 333. At 2000 Hz, 0.5 rounds to 0 and is raised to 1 by Math.Max.
        var ms = (int)Math.Round(1000.0 / msg.SendFrequencyHz);
        return Math.Max(1, ms);
    }

    private static string GetInputSignalSign(objCANInputVariable v) =>
        v.DataFormat == objCANInputMessage.CANDataInputFormats.SignedInt ? "-" : "+";

    /// <summary>
    /// Collects the input settings that SG_ has no field for. For unit "rpm", timeout "500",
    /// fallback 0 and format SignedInt, the result is "Unit=rpm, TimeoutMs=500, Fallback=0,
    /// Format=SignedInt".
    /// </summary>
    private static string BuildInputSignalComment(objCANInputVariable v)
    {
        var parts = new List<string>();
        if (!string.IsNullOrWhiteSpace(v.DisplayUnit) && v.DisplayUnit != "-")
            parts.Add($"Unit={v.DisplayUnit}");
        // The timeout is stored as text. It is added only if it parses as a number with the
        // current culture, and it is then written with the invariant culture.
        if (double.TryParse(v.TimeOutMs, out var timeout))
            parts.Add($"TimeoutMs={timeout.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
        parts.Add($"Fallback={v.FallbackValue.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
        parts.Add($"Format={v.DataFormat}");
        return string.Join(", ", parts);
    }

    private static string CleanUnit(string? unit)
    {
        // A "-" unit is treated as no unit. Double quotes are removed because the unit is written
        // inside quotes on the SG_ line.
        if (string.IsNullOrWhiteSpace(unit) || unit == "-")
            return "";
        return unit.Replace("\"", "");
    }

    /// <summary>
    /// The invariant culture keeps '.' as the decimal separator. A locale that uses ',' would
    /// otherwise break the comma-separated "(factor,offset)" pair.
    /// </summary>
    private static string ToDbcNumber(double value) =>
        value.ToString(System.Globalization.CultureInfo.InvariantCulture);

    private static string ToDbcNumber(float value) =>
        value.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Produces a DBC-legal identifier, or null if nothing usable is left, in which case callers
    /// fall back to a generated name. For example, "2nd Speed (km/h)" becomes "2nd_Speed__km_h_"
    /// and then "_2nd_Speed__km_h_", because identifiers may not start with a digit.
    /// </summary>
    private static string? SanitizeName(string? name)
    {
        if (string.IsNullOrWhiteSpace(name))
            return null;
        var trimmed = name.Trim();
        trimmed = trimmed.Replace(":", "_").Replace(" ", "_").Replace("-", "_").Replace(".", "_").Replace("/", "_").Replace("\\", "_")
            .Replace("(", "_").Replace(")", "_").Replace("[", "_").Replace("]", "_");

        var sb = new StringBuilder();
        foreach (var c in trimmed)
        {
            // The c < 128 test drops accented and other non-ASCII letters, which
            // char.IsLetterOrDigit alone would keep.
            if ((c < 128 && char.IsLetterOrDigit(c)) || c == '_')
                sb.Append(c);
        }

        trimmed = sb.ToString();
        if (string.IsNullOrWhiteSpace(trimmed))
            return null;
        if (char.IsDigit(trimmed[0]))
            trimmed = "_" + trimmed;
        return trimmed;
    }

    /// <summary>
    /// Double quotes would end the quoted CM_ text early, so they are replaced with single quotes.
    /// A null comment becomes an empty string.
    /// </summary>
    private static string EscapeComment(string? text) =>
        (text ?? string.Empty).Replace("\"", "'");

    /// <summary>
    /// One BO_ block. MessageId is the value written to the file, with the extended flag applied.
    /// BaseId is the raw id, used only for sorting.
    /// </summary>
    private sealed class DbcMessageEntry
    {
        public uint MessageId { get; set; }
        public int BaseId { get; set; }
        public bool IsExtended { get; set; }
        public string Name { get; set; } = "";
        public int Dlc { get; set; } = DefaultDlc;
        public string Transmitter { get; set; } = DefaultNodeName;
        public string BusName { get; set; } = "CAN";
        public int? CycleTimeMs { get; set; }
        public List<DbcSignalEntry> Signals { get; } = new List<DbcSignalEntry>();
    }

    /// <summary>
    /// One SG_ line. Sign is "-" for signed and "+" for unsigned, ByteOrder is 1 or 0 as written
    /// after '@', and MultiplexRole is null, "M" or "m&lt;n&gt;".
    /// </summary>
    private sealed class DbcSignalEntry
    {
        public string Name { get; set; } = "";
        public int StartBit { get; set; }
        public int BitLength { get; set; }
        public int ByteOrder { get; set; }
        public string Sign { get; set; } = "+";
        public double Factor { get; set; }
        public double Offset { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public string Unit { get; set; } = "";
        public string Receiver { get; set; } = DefaultNodeName;
        public string? MultiplexRole { get; set; }
        public string? Comment { get; set; }
    }
}
