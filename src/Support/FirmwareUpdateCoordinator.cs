using System.Text.Json;
using EVLAZA.Comms;
using EVLAZA.HelperClasses;
using EVLAZA.Models.App;
using EVLAZA.Util.Config;

namespace EVLAZA.Support
{
    /// <summary>
    /// Coordinates PDM firmware checking and caching against the public update
    /// manifest. Downloads are streamed to the local firmware cache, and stale
    /// releases are removed on each sync.
    /// </summary>
    public sealed class FirmwareUpdateCoordinator
    {
        // ── Firmware update ────────────────────────────────────────────────

        private static string ManifestUrl =>
            Properties.Settings.Default.FirmwareManifestUrl;

        /// <summary>
        /// File name for the last-fetched firmware manifest
        /// cached alongside the firmware images.
        /// </summary>
        private const string CachedManifestFileName = "firmware-manifest.json";

        /// <summary>
        /// Minimum compatible firmware version.  PDM-UI requires firmware at
        /// this version or later for interoperation.  If the connected device
        /// is older, the user should be prompted to update.
        /// </summary>
        public const string MinimumFirmwareVersion = "1.0-RC5";

        /// <summary>
        /// Compares the connected device's firmware version against the firmware
        /// manifest cached during the last software update check or firmware sync.
        /// Returns a result indicating whether an update is available and provides
        /// details about the release for re-flashing.
        /// </summary>
        public FirmwareCheckResult CheckDeviceFirmware(DeviceInformationModel deviceInfo)
        {
            var result = new FirmwareCheckResult { CurrentVersion = deviceInfo.FWVersion };

            string manifestPath = Path.Combine(Defaults.FIRMWARE_CACHE_FOLDER_PATH, CachedManifestFileName);
            if (!File.Exists(manifestPath))
            {
                AppLogger.LogDebug("Firmware check: no cached manifest found.");
                return result;
            }

            FirmwareManifest? manifest;
            try
            {
                string json = File.ReadAllText(manifestPath);
                manifest = JsonSerializer.Deserialize<FirmwareManifest>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (Exception ex)
            {
                AppLogger.LogWarning($"Firmware check: failed to read cached manifest: {ex.Message}");
                return result;
            }

            if (manifest?.Releases == null || manifest.Releases.Count == 0) return result;

            // Match releases to the connected device's product and model
            var matchingReleases = manifest.Releases
                .Where(r => string.Equals(r.ProductName, deviceInfo.ProductName, StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(r.ModelName, deviceInfo.ModelName, StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (matchingReleases.Count == 0) return result;

            // Parse the device's firmware version
            var currentParsed = ParseFirmwareVersion(deviceInfo.FWVersion);
            if (currentParsed == null)
            {
                AppLogger.LogWarning($"Firmware check: cannot parse device version '{deviceInfo.FWVersion}'");
                return result;
            }

            // Find releases strictly greater than the current version
            var newerParsed = matchingReleases
                .Select(r => (Release: r, Parsed: ParseFirmwareVersion(r.Version)))
                .Where(x => x.Parsed != null && CompareFirmwareVersions(x.Parsed, currentParsed) > 0)
                .Where(x => !string.IsNullOrEmpty(x.Release.DownloadUrl) && File.Exists(GetCachedFilePath(x.Release)))
                .OrderByDescending(x => x.Parsed, new FirmwareVersionComparer())
                .ToList();

            if (newerParsed.Count == 0) return result;

            var latest = newerParsed.First();
            result.UpdateAvailable = true;
            result.LatestRelease = latest.Release;
            result.CachedFilePath = GetCachedFilePath(latest.Release);
            result.IntermediateReleases = newerParsed.Select(c => c.Release).ToList();

            result.AggregatedChangelog = BuildAggregatedChangelog(result.IntermediateReleases);

            AppLogger.LogInformation($"Firmware check: update available from v{deviceInfo.FWVersion} to v{latest.Release.Version}");

            return result;
        }

        /// <summary>
        /// Fetches the latest manifest and returns releases whose firmware
        /// images are not yet present in the local cache. This is the set
        /// that would be downloaded by <see cref="SyncFirmwareCacheAsync"/>.
        /// </summary>
        public async Task<List<FirmwareRelease>> GetPendingDownloadsAsync(CancellationToken ct = default)
        {
            Directory.CreateDirectory(Defaults.FIRMWARE_CACHE_FOLDER_PATH);

            var service = new UpdateHttpService(ChangeLogEntry.GetSoftwareVersion());
            var manifest = await service.FetchJsonAsync<FirmwareManifest>(ManifestUrl, ct)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Cache the manifest JSON for offline firmware checks
            SaveManifestToCache(manifest);

            var pending = manifest.Releases?
                .Where(r => !string.IsNullOrEmpty(r.DownloadUrl) && !CachedFileExists(r))
                .ToList() ?? [];

            return pending;
        }

        /// <summary>
        /// Downloads new firmware images from the manifest that are not
        /// already present in the local cache.
        /// </summary>
        /// <param name="progress">
        /// Optional progress sink: <c>(fileName, bytesDownloaded, totalBytes)</c>.
        /// Only invoked for each download currently in progress.
        /// </param>
        public async Task<List<FirmwareRelease>> SyncFirmwareCacheAsync(
            IProgress<(string FileName, long BytesDownloaded, long TotalBytes)>? progress = null,
            CancellationToken ct = default)
        {
            Directory.CreateDirectory(Defaults.FIRMWARE_CACHE_FOLDER_PATH);

            var service = new UpdateHttpService(ChangeLogEntry.GetSoftwareVersion());
            var manifest = await service.FetchJsonAsync<FirmwareManifest>(ManifestUrl, ct)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Cache the manifest JSON for offline firmware checks
            SaveManifestToCache(manifest);

            var pending = manifest.Releases?
                .Where(r => !string.IsNullOrEmpty(r.DownloadUrl) && !CachedFileExists(r))
                .ToList() ?? [];

            if (pending.Count == 0)
            {
                AppLogger.LogInformation("Firmware sync: all firmware images are up to date.");
                return pending;
            }

            AppLogger.LogInformation($"Firmware sync: {pending.Count} new image(s) to download.");

            foreach (var release in pending)
            {
                string cachedPath = GetCachedFilePath(release);
                string? dir = Path.GetDirectoryName(cachedPath);
                if (dir != null)
                {
                    Directory.CreateDirectory(dir);
                }

                string fileName = Path.GetFileName(cachedPath);
                AppLogger.LogInformation($"Firmware sync: downloading {fileName} (v{release.Version})");

                var relativeProgress = progress != null
                    ? new Progress<(long BytesDownloaded, long TotalBytes)>(
                        p => progress.Report((fileName, p.BytesDownloaded, p.TotalBytes)))
                    : null;

                await service.DownloadInstallerAsync(
                    release.DownloadUrl!,
                    cachedPath + ".part",
                    relativeProgress,
                    ct).ConfigureAwait(continueOnCapturedContext: false);
                // The image takes its cached name only when whole, so a download that broke off is fetched again.
                File.Move(cachedPath + ".part", cachedPath);

                AppLogger.LogInformation($"Firmware sync: cached {fileName}");
            }

            // Remove cached files for releases no longer in the manifest
            CleanupRemovedReleases(manifest);

            return pending;
        }

        private static void CleanupRemovedReleases(FirmwareManifest manifest)
        {
            try
            {
                var knownPaths = manifest.Releases?
                    .Where(r => !string.IsNullOrEmpty(r.DownloadUrl))
                    .Select(r => Path.GetFullPath(GetCachedFilePath(r)))
                    .ToHashSet(StringComparer.OrdinalIgnoreCase) ?? [];

                foreach (var file in Directory.EnumerateFiles(
                    Defaults.FIRMWARE_CACHE_FOLDER_PATH, "*.mefw", SearchOption.AllDirectories))
                {
                    if (!knownPaths.Contains(Path.GetFullPath(file)))
                    {
                        File.Delete(file);
                        AppLogger.LogInformation($"Firmware sync: removed stale file {Path.GetFileName(file)}");
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.LogWarning($"Firmware sync: cleanup failed: {ex.Message}");
            }
        }

        private static bool CachedFileExists(FirmwareRelease release)
        {
            string path = GetCachedFilePath(release);
            return File.Exists(path);
        }

        internal static string GetCachedFilePath(FirmwareRelease release)
        {
            string fileName = GetFileNameFromUrl(release.DownloadUrl!);
            string productFolder = SanitizeFolderName(release.ProductName ?? "Unknown");
            string modelFolder = SanitizeFolderName(release.ModelName ?? "Unknown");
            return Path.Combine(Defaults.FIRMWARE_CACHE_FOLDER_PATH, productFolder, modelFolder, fileName);
        }

        /// <summary>
        /// Extracts the filename from a URL, stripping any query string or fragment.
        /// </summary>
        private static string GetFileNameFromUrl(string url)
        {
            var uri = new Uri(url);
            return Path.GetFileName(uri.LocalPath);
        }

        /// <summary>
        /// Removes characters that are invalid in Windows path names,
        /// replacing them with underscores.
        /// </summary>
        private static string SanitizeFolderName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        private static string BuildAggregatedChangelog(List<FirmwareRelease> releases)
        {
            var lines = new List<string>();
            foreach (var r in releases)
            {
                lines.Add($"v{r.Version} ({r.Date:yyyy-MM-dd}):");
                if (r.ReleaseNotes != null && r.ReleaseNotes.Count > 0)
                {
                    foreach (var note in r.ReleaseNotes)
                        lines.Add($"  • {note}");
                }
                lines.Add("");
            }
            return string.Join(Environment.NewLine, lines).TrimEnd();
        }

        /// <summary>
        /// Checks if the device's firmware version is below the minimum
        /// compatible version required by this software.
        /// </summary>
        public static bool IsDeviceFirmwareBelowMinimum(string? deviceFwVersion)
        {
            var deviceParsed = ParseFirmwareVersion(deviceFwVersion);
            var minParsed = ParseFirmwareVersion(MinimumFirmwareVersion);
            if (deviceParsed == null || minParsed == null) return false;
            return CompareFirmwareVersions(deviceParsed, minParsed) < 0;
        }

        /// <summary>
        /// Parses firmware version strings in formats like:
        ///   "1.1-RC8"                        → version 1.1.0, preRelease "RC8"
        ///   "1.1-RC8-5-g8f980bf"             → version 1.1.0, preRelease "RC8", 5 commits after tag
        /// </summary>
        internal static FirmwareVersionInfo? ParseFirmwareVersion(string? version)
        {
            if (string.IsNullOrWhiteSpace(version)) return null;

            // Match base version (e.g. 1.1 or 1.1.0)
            var match = System.Text.RegularExpressions.Regex.Match(
                version, @"^(\d+\.\d+(?:\.\d+)?)(?:-([A-Za-z]+\d*))?(?:-(\d+)-g[0-9a-fA-F]+)?$");

            if (!match.Success) return null;

            if (!Version.TryParse(match.Groups[1].Value, out var baseVer))
                return null;
            // A missing build part reads as 0, so "1.1" and "1.1.0" are the same release.
            baseVer = new Version(baseVer.Major, baseVer.Minor, Math.Max(baseVer.Build, 0));

            string? preRelease = match.Groups[2].Success ? match.Groups[2].Value : null;
            int commitCount = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0;

            return new FirmwareVersionInfo(baseVer, preRelease, commitCount);
        }

        /// <summary>
        /// Compares two parsed firmware versions. Returns positive if a &gt; b.
        /// Ordering: base version, then pre-release presence (stable > RC), then pre-release tag,
        /// then commit count.
        /// </summary>
        internal static int CompareFirmwareVersions(FirmwareVersionInfo a, FirmwareVersionInfo b)
        {
            return new FirmwareVersionComparer().Compare(a, b);
        }

        /// <summary>
        /// Persists the most recent firmware manifest to the cache folder
        /// so it can be read for offline firmware checks without a network request.
        /// </summary>
        private static void SaveManifestToCache(FirmwareManifest manifest)
        {
            try
            {
                string manifestPath = Path.Combine(Defaults.FIRMWARE_CACHE_FOLDER_PATH, CachedManifestFileName);
                string json = JsonSerializer.Serialize(manifest,
                    new JsonSerializerOptions { WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
                File.WriteAllText(manifestPath, json);
                AppLogger.LogDebug($"Firmware sync: manifest cached to {manifestPath}");
            }
            catch (Exception ex)
            {
                AppLogger.LogWarning($"Firmware sync: failed to cache manifest: {ex.Message}");
            }
        }

        public class FirmwareCheckResult
        {
            public bool UpdateAvailable { get; set; }
            public string? CurrentVersion { get; set; }
            public FirmwareRelease? LatestRelease { get; set; }
            public string? CachedFilePath { get; set; }
            public string? AggregatedChangelog { get; set; }
            /// <summary>
            /// All cached releases newer than the current version, latest first.
            /// Used for batched flash sequences.
            /// </summary>
            public List<FirmwareRelease> IntermediateReleases { get; set; } = new();
        }

        internal class FirmwareVersionInfo
        {
            public System.Version BaseVersion { get; }
            public string? PreRelease { get; }
            public int CommitCount { get; }

            public FirmwareVersionInfo(System.Version baseVersion, string? preRelease, int commitCount)
            {
                BaseVersion = baseVersion;
                PreRelease = preRelease;
                CommitCount = commitCount;
            }
        }

        internal class FirmwareVersionComparer : IComparer<FirmwareVersionInfo>
        {
            public int Compare(FirmwareVersionInfo? a, FirmwareVersionInfo? b)
            {
                int cmp = a!.BaseVersion.CompareTo(b!.BaseVersion);
                if (cmp != 0) return cmp;

                bool aHasPre = !string.IsNullOrEmpty(a.PreRelease);
                bool bHasPre = !string.IsNullOrEmpty(b.PreRelease);
                if (!aHasPre && bHasPre) return 1;
                if (aHasPre && !bHasPre) return -1;

                if (aHasPre && bHasPre)
                {
                    // The tag's letters compare as text and its number as a number, so RC10 > RC9.
                    char[] digits = "0123456789".ToCharArray();
                    string aTag = a.PreRelease!.TrimEnd(digits), bTag = b.PreRelease!.TrimEnd(digits);
                    cmp = string.Compare(aTag, bTag, StringComparison.OrdinalIgnoreCase);
                    if (cmp != 0) return cmp;
                    cmp = int.Parse("0" + a.PreRelease.Substring(aTag.Length)).CompareTo(int.Parse("0" + b.PreRelease.Substring(bTag.Length)));
                    if (cmp != 0) return cmp;
                }

                return a.CommitCount.CompareTo(b.CommitCount);
            }
        }
    }
}
