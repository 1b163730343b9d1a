/*
 * Builds a bug-report ZIP. Build creates a fresh staging folder named from the UTC time and a
 * random token. It copies in the project file (after the caller's callback saves it), a PNG
 * screenshot of a form and any readable log files, then writes report.json describing the app, the
 * OS and the user's report. The staging folder is zipped into a sibling archive of the same name
 * and is left in place afterwards. A missing project file or an unreadable log is skipped, while
 * other failures propagate out of Build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Forms;

namespace MelneTor.Support
{
    public sealed class BugReportBundleBuilder
    {
        public sealed class BuildOptions
        {
            /// <summary>
            /// Required when IncludeProjectFile is true. Build uses the returned path as the
            /// project to copy; null or blank attaches nothing.
            /// </summary>
            public Func<string?>? SaveCurrentProjectAndGetPath { get; set; }
            /// <summary>
            /// Blank, missing or unreadable entries are skipped. Entries that share a file name
            /// overwrite each other in the logs folder.
            /// </summary>
            public IReadOnlyList<string> LogFilePaths { get; set; } = Array.Empty<string>();

            /// <summary>Where to create temporary staging + output zip.</summary>
            public string OutputRootFolder { get; set; } =
                Path.Combine(Path.GetTempPath(), "ME_BugReports");

            /// <summary>
            /// Null skips the screenshot even when IncludeScreenshot is true.
            /// </summary>
            public Form? ScreenshotSourceForm { get; set; }

            /// <summary>
            /// Must be set before Build; a null value makes Build throw ArgumentNullException.
            /// </summary>
            public BugReportData UserReport { get; set; } = null!;

            public bool IncludeProjectFile { get; set; } = true;
            public bool IncludeScreenshot { get; set; } = true;
            public bool IncludeLogs { get; set; } = true;
        }

        public sealed class BuildResult
        {
            public string ZipPath { get; set; } = "";
            public string WorkingFolder { get; set; } = "";

            /// <summary>
            /// Null when the project part was off or the returned path did not exist.
            /// </summary>
            public string? ProjectFileCopiedAs { get; set; }
            public string? ScreenshotCopiedAs { get; set; }
            public List<string> LogsCopied { get; set; } = new();
        }

        public BuildResult Build(BuildOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            if (options.UserReport == null) throw new ArgumentNullException(nameof(options.UserReport));

            Directory.CreateDirectory(options.OutputRootFolder);

            // The stamp has the form yyyyMMdd_HHmmss and the token is the first 8 hex digits of a
            // GUID. Two builds in the same second therefore still get distinct folders and zips.
            string stamp = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss");
            string token = Guid.NewGuid().ToString("N").Substring(0, 8);

            string stagingFolder = Path.Combine(options.OutputRootFolder, $"{stamp}_{token}");
            Directory.CreateDirectory(stagingFolder);

            var result = new BuildResult { WorkingFolder = stagingFolder };

            // --- Project file ---
            string? projectPathOnDisk = null;

            if (options.IncludeProjectFile)
            {
                if (options.SaveCurrentProjectAndGetPath == null)
                    throw new InvalidOperationException("SaveCurrentProjectAndGetPath must be provided when IncludeProjectFile is true.");

                projectPathOnDisk = options.SaveCurrentProjectAndGetPath();

                // A null, blank or missing path silently skips the copy, but the returned value is
                // still recorded in report.json as pathOrigin.
                if (!string.IsNullOrWhiteSpace(projectPathOnDisk) && File.Exists(projectPathOnDisk))
                {
                    string filesDest = Path.Combine(stagingFolder, Path.GetFileName(projectPathOnDisk));
                    File.Copy(projectPathOnDisk, filesDest, overwrite: true);
                    result.ProjectFileCopiedAs = filesDest;
                }
            }

            // --- Screenshot ---
            if (options.IncludeScreenshot && options.ScreenshotSourceForm != null)
            {
                string screenshotDest = Path.Combine(stagingFolder, "screenshot.png");
                // Unlike log copying, capture errors are not caught and abort Build.
                CaptureFormScreenshot(options.ScreenshotSourceForm, screenshotDest);
                result.ScreenshotCopiedAs = screenshotDest;
            }

            // --- Logs ---
            if (options.IncludeLogs && options.LogFilePaths != null)
            {
                string logsDest = Path.Combine(stagingFolder, "logs");
                Directory.CreateDirectory(logsDest);

                foreach (var logPath in options.LogFilePaths)
                {
                    try
                    {
                        if (string.IsNullOrWhiteSpace(logPath)) continue;
                        if (!File.Exists(logPath)) continue;

                        // Only the file name is kept. Two logs with the same name in different
                        // folders end up as one file (the later one wins), while both paths appear
                        // in LogsCopied.
                        string dest = Path.Combine(logsDest, Path.GetFileName(logPath));
                        File.Copy(logPath, dest, overwrite: true);
                        result.LogsCopied.Add(dest);
                    }
                    catch
                    {
                        // Skip unreadable/locked logs silently.
                    }
                }
            }

            // --- report.json ---
            string reportJsonPath = Path.Combine(stagingFolder, "report.json");
            var payload = BuildReportPayload(options.UserReport, projectPathOnDisk);

            File.WriteAllText(reportJsonPath,
                JsonSerializer.Serialize(payload, new JsonSerializerOptions { WriteIndented = true }));

            // --- Zip ---
            string zipPath = Path.Combine(options.OutputRootFolder, $"{stamp}_{token}.zip");
            // ZipFile.CreateFromDirectory throws if the archive already exists, hence the delete.
            // The zip sits beside the staging folder rather than inside it, so it does not include
            // itself.
            if (File.Exists(zipPath)) File.Delete(zipPath);

            // includeBaseDirectory: false puts report.json, screenshot.png, the project file and
            // the logs folder at the archive root.
            ZipFile.CreateFromDirectory(stagingFolder, zipPath, CompressionLevel.Optimal, includeBaseDirectory: false);

            result.ZipPath = zipPath;
            return result;
        }

        /// <summary>
        /// form.Bounds is in screen coordinates for a top-level form. CopyFromScreen grabs whatever
        /// pixels are on screen there, so overlapping windows appear in the image too.
        /// </summary>
        private static void CaptureFormScreenshot(Form form, string outputPath)
        {
            Rectangle r = form.Bounds;

            using var bmp = new Bitmap(r.Width, r.Height);
            using var g = Graphics.FromImage(bmp);

            // This captures what's on screen (form + children).
            g.CopyFromScreen(r.Location, Point.Empty, r.Size);

            bmp.Save(outputPath, ImageFormat.Png);
        }

        /// <summary>
        /// Returns an anonymous object that System.Text.Json serializes with property names exactly
        /// as written, nested into app, os, project and report sections. The version comes from the
        /// entry assembly, falling back to this assembly when there is none, and reads "unknown"
        /// when absent.
        /// </summary>
        private static object BuildReportPayload(BugReportData userReport, string? projectPath)
        {
            var asm = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

            string version = asm.GetName().Version?.ToString() ?? "unknown";

            string fileVersion = GetFileVersion(asm);

            return new
            {
                createdUtc = DateTime.UtcNow.ToString("O"),

                app = new
                {
                    version,
                    fileVersion,
                    processName = Process.GetCurrentProcess().ProcessName
                },

                os = new
                {
                    description = RuntimeInformation.OSDescription,
                    architecture = RuntimeInformation.OSArchitecture.ToString(),
                    framework = RuntimeInformation.FrameworkDescription,

                    machineName = Environment.MachineName,
                    userName = Environment.UserName
                },

                project = new
                {
                    pathOrigin = projectPath
                },

                report = new
                {
                    summary = userReport.Summary,
                    severity = userReport.Severity,
                    stepsToReproduce = userReport.StepsToReproduce,
                    expected = userReport.Expected,
                    actual = userReport.Actual,

                    contactName = userReport.ContactName,
                    contactEmail = userReport.ContactEmail,
                    contactPhone = userReport.ContactPhone,

                    includeProjectFile = userReport.IncludeProjectFile,
                    includeScreenshot = userReport.IncludeScreenshot,
                    includeLogs = userReport.IncludeLogs
                }
            };
        }

        /// <summary>
        /// Returns "unknown" on an empty or missing Location (Location is empty for single-file or
        /// in-memory assemblies), when the file has no version resource, or on any exception.
        /// </summary>
        private static string GetFileVersion(Assembly asm)
        {
            try
            {
                string loc = asm.Location;
                if (string.IsNullOrWhiteSpace(loc) || !File.Exists(loc)) return "unknown";
                return FileVersionInfo.GetVersionInfo(loc).FileVersion ?? "unknown";
            }
            catch
            {
                return "unknown";
            }
        }
    }
}
