// Stand-in for the DbcParserLib NuGet package (namespace DbcParserLib): reads the text of a DBC file
// into its messages and signals (BO_, SG_, CM_ BO_ comments, SIG_VALTYPE_). Like the library with its
// default (silent) failure observer, it skips lines it cannot parse and throws no parse error.
using System.Globalization;
using System.Text.RegularExpressions;
using DbcParserLib.Model;

namespace DbcParserLib
{
    /// <summary>The content of one DBC file.</summary>
    public class Dbc
    {
        internal Dbc(List<Message> messages)
        {
            Messages = messages;
        }

        public IEnumerable<Message> Messages { get; }
    }

    public static class Parser
    {
        private static readonly Regex MessageLine = new Regex(@"^\s*BO_\s+(\d+)\s+(\w+)\s*:");
        private static readonly Regex SignalLine = new Regex(
            @"^\s*SG_\s+(\w+)(?:\s+(?:M|m\d+M?))?\s*:\s*(\d+)\s*\|\s*(\d+)\s*@\s*([01])\s*([+-])\s*\(\s*([^,\s]+)\s*,\s*([^)\s]+)\s*\)\s*\[[^\]]*\]\s*""([^""]*)""");
        private static readonly Regex MessageComment = new Regex(@"CM_\s+BO_\s+(\d+)\s+""((?:[^""\\]|\\.)*)""\s*;", RegexOptions.Singleline);
        private static readonly Regex ValueTypeLine = new Regex(@"SIG_VALTYPE_\s+(\d+)\s+(\w+)\s*:\s*([12])\s*;");

        public static Dbc ParseFromPath(string dbcPath)
        {
            return Parse(File.ReadAllText(dbcPath));
        }

        private static Dbc Parse(string text)
        {
            var messages = new List<Message>();
            Message current = null;

            foreach (string line in text.Split('\n'))
            {
                Match m = MessageLine.Match(line);
                if (m.Success)
                {
                    uint raw = uint.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    current = new Message
                    {
                        RawID = raw,
                        IsExtID = (raw & 0x80000000u) != 0,
                        ID = raw & 0x1FFFFFFFu,
                        Name = m.Groups[2].Value
                    };
                    messages.Add(current);
                    continue;
                }

                m = SignalLine.Match(line);
                if (m.Success && current != null)
                {
                    current.Signals.Add(new Signal
                    {
                        Name = m.Groups[1].Value,
                        StartBit = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                        Length = int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture),
                        ByteOrder = m.Groups[4].Value == "1" ? (byte)1 : (byte)0,
                        ValueType = m.Groups[5].Value == "-" ? DbcValueType.Signed : DbcValueType.Unsigned,
                        Factor = ParseNumber(m.Groups[6].Value),
                        Offset = ParseNumber(m.Groups[7].Value),
                        Unit = m.Groups[8].Value
                    });
                    continue;
                }

                // Any other statement ends the signal list of the current message; an SG_ line the
                // pattern does not take is skipped, as the library skips a signal it cannot parse.
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("SG_"))
                    current = null;
            }

            foreach (Match c in MessageComment.Matches(text))
            {
                uint raw = uint.Parse(c.Groups[1].Value, CultureInfo.InvariantCulture);
                string comment = c.Groups[2].Value.Replace("\\\"", "\"").Replace("\r\n", "\n");
                foreach (var msg in messages.Where(x => x.RawID == raw))
                    msg.Comment = comment;
            }

            foreach (Match v in ValueTypeLine.Matches(text))
            {
                uint raw = uint.Parse(v.Groups[1].Value, CultureInfo.InvariantCulture);
                var type = v.Groups[3].Value == "1" ? DbcValueType.IEEEFloat : DbcValueType.IEEEDouble;
                foreach (var sig in messages.Where(x => x.RawID == raw).SelectMany(x => x.Signals).Where(s => s.Name == v.Groups[2].Value))
                    sig.ValueType = type;
            }

            return new Dbc(messages);
        }

        private static double ParseNumber(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
