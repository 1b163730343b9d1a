/*
 * Drives the bug-report workflow. RunAsync shows BugReportForm, builds the bundle with
 * BugReportBundleBuilder using the delegates given at construction, then uploads the ZIP with
 * BugReportHttpSender. If the upload reports failure or throws, the user can save a copy of the
 * ZIP to a chosen folder. That copy is then revealed in Explorer and a pre-filled mailto message
 * is opened. A wait cursor is shown on the owner while building and while sending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MelneTor.Support
{
    public sealed class BugReportCoordinator
    {
        private readonly Settings _settings;
        private readonly Func<IReadOnlyList<string>> _getKnownLogFiles;
        private readonly Func<Form?> _getScreenshotForm;
        /// <summary>
        /// Handed to the builder as its save callback, so it runs only when the user chose to
        /// include the project.
        /// </summary>
        private readonly Func<string> _forceSaveCurrentProjectAndReturnPath;
        private readonly Func<string> _getAppVersion;

        /// <summary>
        /// Every argument is required; a null throws ArgumentNullException here rather than later
        /// in RunAsync.
        /// </summary>
        public BugReportCoordinator(
            Settings settings,
            Func<string> forceSaveCurrentProjectAndReturnPath,
            Func<IReadOnlyList<string>> getKnownLogFiles,
            Func<Form?> getScreenshotForm,
            Func<string> getAppVersion)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _forceSaveCurrentProjectAndReturnPath = forceSaveCurrentProjectAndReturnPath ?? throw new ArgumentNullException(nameof(forceSaveCurrentProjectAndReturnPath));
            _getKnownLogFiles = getKnownLogFiles ?? throw new ArgumentNullException(nameof(getKnownLogFiles));
            _getScreenshotForm = getScreenshotForm ?? throw new ArgumentNullException(nameof(getScreenshotForm));
            _getAppVersion = getAppVersion ?? throw new ArgumentNullException(nameof(getAppVersion));
        }

        /// <summary>
        /// Cancelling the dialog returns before anything is saved or built. Build runs
        /// synchronously on the calling thread, and only the upload is awaited. The log list and
        /// the screenshot form are read once per run, right after the dialog closes.
        /// </summary>
        public async Task RunAsync(IWin32Window owner)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));

            using var dlg = new BugReportForm();
            if (dlg.ShowDialog(owner) != DialogResult.OK)
                return;

            BugReportBundleBuilder.BuildResult build;

            try
            {
                SetBusy(owner, true);

                var builder = new BugReportBundleBuilder();
                build = builder.Build(new BugReportBundleBuilder.BuildOptions
                {
                    UserReport = dlg.Result,
                    IncludeProjectFile = dlg.Result.IncludeProjectFile,
                    IncludeScreenshot = dlg.Result.IncludeScreenshot,
                    IncludeLogs = dlg.Result.IncludeLogs,

                    ScreenshotSourceForm = _getScreenshotForm(),
                    LogFilePaths = _getKnownLogFiles(),
                    SaveCurrentProjectAndGetPath = _forceSaveCurrentProjectAndReturnPath
                });
            }
            catch (Exception ex)
            {
                SetBusy(owner, false);
                // A build failure ends the run; no upload or manual-save prompt follows.
                MessageBox.Show(owner, "Failed to create bug report bundle:\n\n" + ex.Message, "Bug Report",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                SetBusy(owner, false);
            }

            bool sendSucceeded = false;
            string? ticketId = null;
            string? failureReason = null;

            try
            {
                SetBusy(owner, true);

                // A new sender is created per run from the current Settings values, so changed
                // settings apply to the next report.
                var sender = new BugReportHttpSender(_settings.EndpointUrl, _settings.ApiKey);

                var r = await sender.SendAsync(
                    zipPath: build.ZipPath,
                    userReport: dlg.Result,
                    appVersion: _getAppVersion(),
                    progress: null);

                if (r.Success)
                {
                    sendSucceeded = true;
                    ticketId = r.TicketId;

                    MessageBox.Show(owner, "Bug report sent successfully.\n\nTicket: " + (ticketId ?? "n/a"),
                        "Bug Report", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // On a non-success result the reason shows the numeric and named status
                    // followed by the response text, e.g. "HTTP 500 InternalServerError" and then
                    // the body.
                    failureReason = $"HTTP {(int)r.StatusCode} {r.StatusCode}\n\n{r.ResponseText}";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from sending are not rethrown; they lead into the same manual-save
                // path as a failed response.
                failureReason = ex.Message;
            }
            finally
            {
                SetBusy(owner, false);
            }

            if (!sendSucceeded)
            {
                // Reached both after a non-success response and after an exception.
                PromptManualSaveAndEmail(owner, build.ZipPath, ticketId, dlg.Result.Summary, dlg.Result.Severity, failureReason);
            }
        }

        /// <summary>
        /// Each step stops quietly if the user declines, cancels the folder picker or the copy
        /// fails. The mail client opens only after the file has been saved and revealed.
        /// </summary>
        private void PromptManualSaveAndEmail(
            IWin32Window owner,
            string zipPath,
            string? ticketIdMaybe,
            string summary,
            string severity,
            string? failureReason)
        {
            string prompt =
                "Automatic bug report upload failed.\n\n" +
                (string.IsNullOrWhiteSpace(failureReason) ? "" : "Reason:\n" + failureReason + "\n\n") +
                "Would you like to choose where to save the bug report bundle so you can email it manually?";

            var choice = MessageBox.Show(owner, prompt, "Bug Report",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (choice != DialogResult.Yes) return;

            string? savedPath = PromptUserToSaveBugBundle(owner, zipPath);
            if (string.IsNullOrWhiteSpace(savedPath)) return;

            RevealFileInExplorer(savedPath);

            // E.g. severity High and summary "Crash on save" give "[BugReport][High] Crash on
            // save".
            string subject = $"[BugReport][{severity}] {summary}";
            string body =
                "Hi MelneTor Support,\r\n\r\n" +
                "Please find the attached bug report bundle ZIP.\r\n\r\n" +
                (string.IsNullOrWhiteSpace(ticketIdMaybe) ? "" : ("Ticket: " + ticketIdMaybe + "\r\n")) +
                "Summary:\r\n" + summary + "\r\n\r\n" +
                "Thanks,\r\n";

            OpenMailToForManualSend(_settings.SupportEmail, subject, body);
        }

        /// <summary>
        /// Copies the ZIP under its original name into the chosen folder, replacing a same-named
        /// file there. Returns the new path, or null on cancel or after showing a copy error.
        /// </summary>
        private string? PromptUserToSaveBugBundle(IWin32Window owner, string originalZipPath)
        {
            using var dlg = new FolderBrowserDialog
            {
                Description = _settings.ZipFileDialogTitle,
                // UseDescriptionForTitle = true (not in .NET Framework: the description shows above the folder tree)
            };

            if (dlg.ShowDialog(owner) != DialogResult.OK) return null;

            string fileName = Path.GetFileName(originalZipPath);
            string destinationPath = Path.Combine(dlg.SelectedPath, fileName);

            try
            {
                File.Copy(originalZipPath, destinationPath, overwrite: true);
                return destinationPath;
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, "Failed to copy bug report bundle:\n\n" + ex.Message, "Bug Report",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// The /select, switch opens the containing folder with the file highlighted. The quotes
        /// keep paths that contain spaces intact.
        /// </summary>
        private static void RevealFileInExplorer(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) return;

            var psi = new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = $"/select,\"{filePath}\"",
                UseShellExecute = true
            };

            Process.Start(psi);
        }

        /// <summary>
        /// EscapeDataString percent-encodes spaces as %20, as well as brackets and CR/LF, so the
        /// subject and the multi-line body survive inside the URI. With UseShellExecute, the shell
        /// passes the mailto URI to the registered mail handler. A mailto link cannot carry
        /// attachments, so the user attaches the revealed ZIP by hand.
        /// </summary>
        private static void OpenMailToForManualSend(string to, string subject, string body)
        {
            string uri =
                $"mailto:{Uri.EscapeDataString(to)}" +
                $"?subject={Uri.EscapeDataString(subject)}" +
                $"&body={Uri.EscapeDataString(body)}";

            var psi = new ProcessStartInfo
            {
                FileName = uri,
                UseShellExecute = true
            };

            Process.Start(psi);
        }

        /// <summary>
        /// Changes the cursor only when owner is a Control; other IWin32Window implementations are
        /// left unchanged.
        /// </summary>
        private static void SetBusy(IWin32Window owner, bool busy)
        {
            if (owner is Control c)
                c.Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }

        /// <summary>
        /// EndpointUrl is read from the application settings each time an instance is created, and
        /// ApiKey starts empty.
        /// </summary>
        public sealed class Settings
        {
            public string EndpointUrl { get; set; } = EVLAZA.Properties.Settings.Default.BugReportEndpointUrl;
            public string ApiKey { get; set; } = "";

            public string SupportEmail { get; set; } = "support@melnetor.example";

            // Keep these as app-specific UI strings; library stays generic.
            public string ZipFileDialogTitle { get; set; } = "Choose a folder to save the bug report bundle";

            // Save-project dialog parameters
            public string ProjectSaveDialogFilter { get; set; } = "ApexPDM Project Files (*.pdmproj)|*.pdmproj";
            public string ProjectSaveDialogTitle { get; set; } = "Save Project (required to attach to bug report)";
            public string ProjectSaveDefaultExt { get; set; } = "pdmproj";
        }
    }
}
