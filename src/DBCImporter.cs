using DbcParserLib;
using DbcParserLib.Model;
using Message = DbcParserLib.Model.Message;
using EVLAZA.PDMObjects;
using EVLAZA.UI.DBCHandling;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using EVLAZA.Core;

public static class DBCImporter
{
    /// <summary>
    /// Ordinary DBCs model the "no multiplexing" state as an explicit
    /// VECTOR__INDEPENDENT_SIG_MSG message (SG_MUL_VAL_ with a 0,0 range). Drop it
    /// so it doesn't import as a junk message holding every unassigned signal.
    /// </summary>
    private static IEnumerable<Message> RealMessages(Dbc dbc) =>
        dbc.Messages.Where(m => !string.Equals(m.Name, "VECTOR__INDEPENDENT_SIG_MSG", System.StringComparison.Ordinal));

    /// <summary>
    /// Summary of a DBC message for preview purposes
    /// </summary>
    public sealed class DBCMessageInfo
    {
        public uint ID { get; set; }
        public string Name { get; set; }
        public List<DBCSignalInfo> Signals { get; set; } = new List<DBCSignalInfo>();
        public int SignalCount => Signals?.Count ?? 0;

        public override string ToString() => $"0x{ID:X3} ({ID}) - {Name}  [{SignalCount} signals]";
    }

    /// <summary>
    /// Lightweight signal info for selection dialogs
    /// </summary>
    public sealed class DBCSignalInfo
    {
        public string Name { get; set; }
        public int StartBit { get; set; }
        public int BitLength { get; set; }
        public override string ToString() => $"{Name}  [bit {StartBit}, len {BitLength}]";
    }

    /// <summary>
    /// Get message information without importing (for selection dialogs)
    /// </summary>
    public static List<DBCMessageInfo> GetDBCMessageInfos(string dbcFilePath)
    {
        if (!File.Exists(dbcFilePath))
            throw new FileNotFoundException("DBC file not found", dbcFilePath);

        var dbc = Parser.ParseFromPath(dbcFilePath);

        // Sorting by ID then name keeps repeated IDs adjacent and the list order stable between
        // opens.
        return RealMessages(dbc)
            .Select(m =>
            {
                return new DBCMessageInfo
                {
                    ID = m.ID,
                    Name = m.Name ?? $"MSG_{m.ID:X3}",
                    Signals = m.Signals?.Select(s => new DBCSignalInfo
                    {
                        Name = s.Name,
                        StartBit = s.StartBit,
                        BitLength = s.Length
                    }).ToList() ?? new List<DBCSignalInfo>()
                };
            })
            .OrderBy(m => m.ID)
            .ThenBy(m => m.Name)
            .ToList();
    }

    /// <summary>
    /// Load messages from a DBC file and convert them into PDM objCANInputMessage objects.
    /// This now only creates in-memory objects — no database writes are performed here.
    /// </summary>
    /// <param name="dbcFilePath">Full path to .dbc file</param>
    /// <param name="objectVersion">Optional override object version (defaults to PDMApplicationCoordinator.GetNewObjectVersion())</param>
    /// <returns>List of createsd objCANInputMessage instances.</returns>
    public static List<objCANInputMessage> LoadDBCAndBuildCANInputs(string dbcFilePath, int? objectVersion = null)
    {
        return LoadDBCAndBuildCANInputs(dbcFilePath, null, objectVersion);
    }

    /// <summary>
    /// Import only the selected messages. DBC signals map to PDM input variables:
    /// PDM StartBit is LSB-first; Intel signals start at DBC StartBit, Motorola signals
    /// convert from DBC msb-first bit numbering. Motorola must be byte-aligned.
    /// </summary>
    public static List<objCANInputMessage> LoadDBCAndBuildCANInputs(
        string dbcFilePath,
        IEnumerable<uint> messageIdsToImport,
        int? objectVersion = null,
        List<string> warnings = null)
    {
        if (!File.Exists(dbcFilePath))
            throw new FileNotFoundException("DBC file not found", dbcFilePath);

        // One version number is resolved up front so the message and all its variables share it.
        int resolvedVersion = objectVersion ?? PDMApplicationCoordinator.Instance.GetNewObjectVersion();

        var dbc = Parser.ParseFromPath(dbcFilePath);
        HashSet<uint> idsToImport = null;
        if (messageIdsToImport != null)
            idsToImport = new HashSet<uint>(messageIdsToImport);

        var messagesById = new Dictionary<uint, objCANInputMessage>();
        foreach (var msg in RealMessages(dbc))
        {
            // A null ID list imports every message; an empty list imports none.
            if (idsToImport != null && !idsToImport.Contains(msg.ID))
                continue;

            // The same CAN ID may appear more than once in the DBC; later occurrences add their
            // signals to the first message object instead of creating a duplicate.
            if (!messagesById.TryGetValue(msg.ID, out var inputMsg))
            {
                inputMsg = new objCANInputMessage(resolvedVersion)
                {
                    CANID = (int)msg.ID,
                    IsExtended = msg.IsExtID,
                    Name = msg.Name ?? $"CANInputMsg_{msg.ID:X3}",
                    Description = msg.Comment ?? $"Imported from {Path.GetFileName(dbcFilePath)}"
                };
                messagesById[msg.ID] = inputMsg;
            }

            // Every signal of the message is passed through; only the byte-order checks can skip
            // one.
            AddInputVariables(msg, inputMsg, _ => true, resolvedVersion, warnings);
        }

        return messagesById.Values.ToList();
    }

    /// <summary>
    /// Import only the selected signals of the given messages.
    /// The selection maps CAN ID → allowed signal names (a CAN ID can occur several
    /// times in a DBC, e.g. once for each address of a CAN-TP source address).
    /// The optional offset is OR-ed into each CAN ID. Messages left without
    /// variables are not returned.
    /// </summary>
    public static List<objCANInputMessage> LoadDBCAndBuildCANInputs(
        string dbcFilePath,
        Dictionary<uint, HashSet<string>> signalSelection,
        int canIdOffset = 0,
        int? objectVersion = null,
        List<string> warnings = null)
    {
        if (!File.Exists(dbcFilePath))
            throw new FileNotFoundException("DBC file not found", dbcFilePath);

        int resolvedVersion = objectVersion ?? PDMApplicationCoordinator.Instance.GetNewObjectVersion();

        var dbc = Parser.ParseFromPath(dbcFilePath);
        var messagesById = new Dictionary<uint, objCANInputMessage>();

        foreach (var msg in RealMessages(dbc))
        {
            // Only IDs present as keys in the selection are imported; a null selection throws here
            // rather than meaning "all".
            if (!signalSelection.TryGetValue(msg.ID, out var allowedSignals))
                continue;

            // Entries are keyed by the raw DBC ID, not the offset ID, so repeated IDs merge before
            // the offset is applied.
            if (!messagesById.TryGetValue(msg.ID, out var inputMsg))
            {
                inputMsg = new objCANInputMessage(resolvedVersion)
                {
                    CANID = (int)msg.ID | canIdOffset,
                    IsExtended = msg.IsExtID,
                    Name = msg.Name ?? $"CANInputMsg_{msg.ID:X3}",
                    Description = msg.Comment ?? $"Imported from {Path.GetFileName(dbcFilePath)}"
                };
                messagesById[msg.ID] = inputMsg;
            }

            AddInputVariables(msg, inputMsg, sig => allowedSignals.Contains(sig.Name), resolvedVersion, warnings);
        }

        // Messages whose selected signal names matched nothing are dropped, so a selection entry
        // with an empty set yields no message.
        return messagesById.Values
            .Where(m => m.Variables.Count > 0)
            .ToList();
    }

    /// <summary>
    /// Convert a DBC signal to a PDM input variable. Intel signals are LSB-first in the
    /// DBC already; Motorola signals convert from msb-first to PDM's LSB-first
    /// bit numbering. Multi-byte Motorola signals must be byte-aligned: a non-aligned MSB
    /// start cannot address the first covered byte in the PDM's LSB-first scheme, so it is
    /// skipped with a warning rather than mapped to a wrong frame position.
    /// </summary>
    private static void AddInputVariables(
        Message msg,
        objCANInputMessage inputMessage,
        System.Func<Signal, bool> include,
        int resolvedVersion,
        List<string> warnings)
    {
        var signals = msg.Signals.Where(include).ToList();
        // A single multi-byte big-endian signal among the included ones switches the whole message
        // to big-endian, and a message that already holds big-endian variables stays so, so the
        // input message takes one byte order for all its variables.
        bool motorola = (inputMessage.Variables.Count > 0 && !inputMessage.LittleEndian)
                        || signals.Any(s => s.ByteOrder == 0
                                         && DbcBitLayout.IsMultiByteMotorola(s.StartBit, s.Length));
        // The input message carries one byte order, set from the signals actually imported rather
        // than from the whole DBC message.
        inputMessage.LittleEndian = !motorola;

        foreach (var sig in signals)
        {
            bool bigEndian = sig.ByteOrder == 0;
            int? pdmStart = DbcBitLayout.ToPdmStartBit(sig.StartBit, sig.Length, bigEndian);
            // A null start bit marks a big-endian signal whose start cannot be mapped to the
            // LSB-first scheme; the signal is skipped and the rest of the message still imports.
            if (pdmStart == null)
            {
                warnings?.Add($"{msg.Name}.{sig.Name}: big-endian signal at bit {sig.StartBit}, length {sig.Length} is not byte-aligned");
                continue;
            }
            // In a big-endian message, a little-endian signal that stays inside one byte still
            // lands correctly; one that crosses a byte boundary would be read in the wrong order,
            // so it is dropped.
            if (motorola && !bigEndian && pdmStart.Value % 8 + sig.Length > 8)
            {
                warnings?.Add($"{msg.Name}.{sig.Name}: little-endian signal in a message that also has big-endian signals");
                continue;
            }
            // Each variable draws a fresh object ID from the repository, so even a failed import
            // consumes IDs.
            inputMessage.Variables.Add(new objCANInputVariable(resolvedVersion)
            {
                ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID(),
                Name = sig.Name,
                BitLength = sig.Length,
                StartBit = pdmStart.Value,
                Offset = sig.Offset,
                Multiplier = sig.Factor,
                DisplayUnit = sig.Unit ?? "-",
                DataFormat = GetDataFormat(sig)
            });
        }
    }

    /// <summary>
    /// Load messages from a DBC file and convert them into PDM objCANOutputMessage objects.
    /// Outputs have no message-level byte order, so Intel signals convert from their
    /// DBC start bit; whole Motorola signals convert via the msb rule.
    /// </summary>
    public static List<objCANOutputMessage> LoadDBCAndBuildCANOutputs(string dbcFilePath, int? objectVersion = null)
    {
        return LoadDBCAndBuildCANOutputs(dbcFilePath, null, objectVersion);
    }

    public static List<objCANOutputMessage> LoadDBCAndBuildCANOutputs(
        string dbcFilePath,
        IEnumerable<uint> messageIdsToImport,
        int? objectVersion = null,
        List<string> warnings = null)
    {
        if (!File.Exists(dbcFilePath))
            throw new FileNotFoundException("DBC file not found", dbcFilePath);

        int resolvedVersion = objectVersion ?? PDMApplicationCoordinator.Instance.GetNewObjectVersion();

        var dbc = Parser.ParseFromPath(dbcFilePath);
        HashSet<uint> idsToImport = null;
        if (messageIdsToImport != null)
            idsToImport = new HashSet<uint>(messageIdsToImport);
        var outputs = new List<objCANOutputMessage>();

        foreach (var msg in RealMessages(dbc))
        {
            if (idsToImport != null && !idsToImport.Contains(msg.ID))
                continue;

            // Unlike inputs, each DBC occurrence of an ID becomes its own output message; repeated
            // IDs are not merged.
            var outMsg = new objCANOutputMessage(resolvedVersion)
            {
                ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID(),
                MessageID = (int)msg.ID,
                IDFormat = msg.IsExtID ? objCANOutputMessage.IDFormatType.Extended : objCANOutputMessage.IDFormatType.Standard,
                Name = msg.Name ?? $"CANOutputMsg_{msg.ID:X3}",
                Description = msg.Comment ?? $"Imported from {Path.GetFileName(dbcFilePath)}"
            };

            // Outputs keep byte order per variable, so mixing little- and big-endian signals needs
            // no extra check here, and all signals are taken without selection.
            foreach (var sig in msg.Signals)
            {
                bool bigEndian = sig.ByteOrder == 0;
                int? pdmStart = DbcBitLayout.ToPdmStartBit(sig.StartBit, sig.Length, bigEndian);
                if (pdmStart == null)
                {
                    warnings?.Add($"{msg.Name}.{sig.Name}: big-endian signal at bit {sig.StartBit}, length {sig.Length} is not byte-aligned");
                    continue;
                }
                var pdmVar = new objCANOutputVariable(resolvedVersion)
                {
                    ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID(),
                    Name = sig.Name,
                    StartBit = pdmStart.Value,
                    BitLength = sig.Length,
                    Offset = (float)sig.Offset,
                    Multiplier = (float)sig.Factor,
                    IsSigned = sig.ValueType == DbcParserLib.Model.DbcValueType.Signed,
                    LittleEndian = !bigEndian,
                    DefaultValue = 0,
                    TriggerSource = new TriggerSource { SourceObjectID = 0, OutputLinkID = 0 }
                };

                outMsg.Variables.Add(pdmVar);
            }

            outputs.Add(outMsg);
        }

        return outputs;
    }

    /// <summary>
    /// Order matters: a 1-bit signed or float signal keeps its numeric format, and only a 1-bit
    /// unsigned signal becomes Bool.
    /// </summary>
    private static objCANInputMessage.CANDataInputFormats GetDataFormat(Signal signal)
    {
        if (signal.ValueType == DbcParserLib.Model.DbcValueType.IEEEFloat)
            return objCANInputMessage.CANDataInputFormats.Float;
        if (signal.ValueType == DbcParserLib.Model.DbcValueType.Signed)
            return objCANInputMessage.CANDataInputFormats.SignedInt;
        if (signal.Length == 1)
            return objCANInputMessage.CANDataInputFormats.Bool;
        return objCANInputMessage.CANDataInputFormats.UnsignedInt;
    }
}
