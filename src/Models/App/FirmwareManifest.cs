/*
 * Plain data shapes for System.Text.Json: a firmware manifest lists releases tagged with product
 * and model names, and an update manifest adds a minimum version beside its own releases. The
 * attributes bind each property to its camelCase JSON key.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EVLAZA.Models.App
{
    public class FirmwareManifest
    {
        /// <summary>
        /// List properties start empty, so a document that omits the key yields an empty list
        /// rather than null.
        /// </summary>
        [JsonPropertyName("releases")]
        public List<FirmwareRelease> Releases { get; set; } = new();
    }

    public class FirmwareRelease
    {
        [JsonPropertyName("version")]
        public string Version { get; set; }

        /// <summary>
        /// The date is parsed by the System.Text.Json DateTime reader, which expects an ISO 8601
        /// string.
        /// </summary>
        [JsonPropertyName("date")]
        public DateTime Date { get; set; }

        [JsonPropertyName("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonPropertyName("productName")]
        public string ProductName { get; set; }

        [JsonPropertyName("modelName")]
        public string ModelName { get; set; }

        [JsonPropertyName("releaseNotes")]
        public List<string> ReleaseNotes { get; set; } = new();

        [JsonPropertyName("isBeta")]
        public bool IsBeta { get; set; }
    }

    public class UpdateManifest
    {
        [JsonPropertyName("minimumVersion")]
        public string MinimumVersion { get; set; }

        [JsonPropertyName("releases")]
        public List<UpdateRelease> Releases { get; set; } = new();
    }

    public class UpdateRelease
    {
        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("date")]
        public DateTime Date { get; set; }

        [JsonPropertyName("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonPropertyName("releaseNotes")]
        public List<string> ReleaseNotes { get; set; } = new();

        [JsonPropertyName("isBeta")]
        public bool IsBeta { get; set; }
    }
}
