using System;
using System.Collections.Generic;
using System.Linq;

namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// A single sensor definition loaded from a SensorDatabase JSON file.
    /// </summary>
    public class SensorDefinition
    {
        public string Category { get; set; }
        public string Name { get; set; }
        public string PartNumber { get; set; }
        public TransferFunction TransferFunction { get; set; }

        public SensorDefinition()
        {
        }

        /// <summary>
        /// Null name or part number becomes empty; the parameterless constructor used for JSON
        /// skips this normalisation.
        /// </summary>
        public SensorDefinition(string category, string name, string partNumber, TransferFunction tf)
        {
            Category = NormalizeCategoryPath(category);
            Name = name ?? string.Empty;
            PartNumber = partNumber ?? string.Empty;
            TransferFunction = tf;
        }

        /// <summary>
        /// Normalize a category path: split on '/', '\' or '>', trim each segment,
        /// remove empty segments, fall back to "Uncategorized" if nothing remains.
        /// </summary>
        public static string NormalizeCategoryPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return "Uncategorized";
            }
            var segments = path
                .Replace("\\", "/")
                .Replace(">", "/")
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .ToArray();

            return segments.Length == 0 ? "Uncategorized" : string.Join("/", segments);
        }
    }

    /// <summary>
    /// Result of importing a single sensor database file.
    /// </summary>
    public class SensorImportResult
    {
        public int ImportedCount { get; set; }
        public int ReplacedCount { get; set; }
        public int SkippedCount { get; set; }
        public int RenamedCount { get; set; }
        public List<string> Messages { get; } = new List<string>();
    }
}
