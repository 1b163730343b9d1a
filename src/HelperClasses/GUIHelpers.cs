/*
 * Parses hexadecimal CAN identifiers typed by the user, and holds changelog records from which the
 * software version is read. CANIDParser strips an optional prefix, limits length and range, and
 * reports failure through its return value. GetSoftwareVersion loads Resources/changelog.json
 * beside the executable, deserialises it into ChangeLogEntry items and takes the version with the
 * newest date.
 */
using System.Drawing.Design;
using System.Globalization;

namespace EVLAZA.HelperClasses
{
    /// <summary>
    /// Shared parsing for HEX-only CAN ID text boxes.
    /// </summary>
    public static class CANIDParser
    {
        /// <summary>CAN 2.0B maximum arbitration ID (29-bit).</summary>
        public const int MaxCANID = 0x1FFFFFFF;

        /// <summary>
        /// Parses a HEX-only CAN ID from hex digits (1–8) with optional 0x or &amp;H prefix.
        /// </summary>
        public static bool TryParse(string input, out int canId)
        {
            canId = 0;
            if (string.IsNullOrWhiteSpace(input)) return false;

            string normalized = input.Trim();
            if (normalized.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ||
                normalized.StartsWith("&H", StringComparison.OrdinalIgnoreCase))
                normalized = normalized.Substring(2);

            // Eight hex digits fit a uint, and the empty check catches input that was only a
            // prefix, such as "0x".
            if (normalized.Length == 0 || normalized.Length > 8)
                return false;

            if (!uint.TryParse(normalized, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
                return false;

            // Eight digits can reach 0xFFFFFFFF, so values above the 29-bit limit, for example
            // 0x20000000, are rejected here.
            if (value > MaxCANID)
                return false;

            canId = (int)value;
            return true;
        }
    }

    public class ChangeItem
    {
        public string Text { get; set; }
        public bool Highlight { get; set; }

    }

    public class ChangeLogEntry
    {
        public DateTime Date { get; set; }
        public string Version { get; set; }
        public List<ChangeItem> Changes { get; set; }

        public static string GetSoftwareVersion()
        {
            try
            {
                string jsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "changelog.json");
                if (!File.Exists(jsonPath)) return "Unknown";

                string json = File.ReadAllText(jsonPath);
                List<ChangeLogEntry> entries = System.Text.Json.JsonSerializer.Deserialize<List<ChangeLogEntry>>(json);

                // The newest Date wins whatever the file order. A null list, an empty list or a
                // null Version all fall back to "Unknown".
                return entries?.OrderByDescending(e => e.Date).FirstOrDefault()?.Version ?? "Unknown";
            }
            catch
            {
                return "Unknown";
            }
        }


    }
}
