/*
 * Checks an update manifest, picks a release to offer, and downloads and optionally runs the
 * chosen installer. CheckForUpdatesAsync only does network work and returns an UpdateCheckResult.
 * RunInteractiveUpdateAsync and NotifyAndRunUpdateAsync both feed that result into UpdateForm, and
 * a confirmed selection goes on to DownloadAndLaunchAsync. Each check and download creates its own
 * UpdateHttpService, seeded with the current version from the getVersion delegate.
 */
using System.Diagnostics;
using EVLAZA.Models.App;
using EVLAZA.UI;

namespace EVLAZA.Support;

/// <summary>
/// Orchestrates the full update check → select → download → launch flow.
/// All network/IO work runs on a background thread; UI dialogs run on the UI thread.
/// </summary>
public sealed class UpdateCoordinator
{
    /// <summary>
    /// Used when a caller passes no manifest URL to the constructor.
    /// </summary>
    private const string DefaultManifestUrl = "https://updates.example/pdm/manifest.json";

    private readonly string _manifestUrl;
    private readonly Func<string> _getVersion;

    /// <param name="getVersion">Returns the running application version string.</param>
    /// <param name="manifestUrl">URL of the update manifest JSON.</param>
    public UpdateCoordinator(Func<string> getVersion, string manifestUrl = DefaultManifestUrl)
    {
        // A null delegate fails at construction, not later during a check.
        _getVersion = getVersion ?? throw new ArgumentNullException(nameof(getVersion));
        _manifestUrl = manifestUrl;
    }

    /// <summary>
    /// Performs a silent background version check. Does not show any UI.
    /// Returns the available releases ordered by version, newest first.
    /// </summary>
    public async Task<UpdateCheckResult> CheckForUpdatesAsync(CancellationToken ct = default)
    {
        // Read fresh on every call, so each check and download uses the version current at that
        // moment.
        var currentVer = _getVersion();
        AppLogger.LogInformation($"Update: checking for updates. Current version: {currentVer}", nameof(CheckForUpdatesAsync));

        // Returned as-is on the early exit below, with UpdateAvailable false and an empty
        // AvailableReleases, so callers treat an unparseable version like "no update".
        var result = new UpdateCheckResult { CurrentVersion = currentVer };

        // Don't check if version is unknown/unparseable
        if (string.Equals(currentVer, "Unknown", StringComparison.OrdinalIgnoreCase)
            || !Version.TryParse(currentVer, out var currentVersion))
        {
            AppLogger.LogWarning("Update: cannot determine current version, skipping check.", nameof(CheckForUpdatesAsync));
            return result;
        }

        var service = new UpdateHttpService(currentVer);
        // HTTP, timeout and JSON errors are not caught here; they propagate to the caller.
        var manifest = await service.FetchManifestAsync(_manifestUrl, ct).ConfigureAwait(false);
        result.Manifest = manifest;

        // A null Releases list becomes empty, and entries whose version fails Version.TryParse are
        // dropped. Sorting compares System.Version values numerically, so 1.10 sorts above 1.9.
        var releases = manifest.Releases?
            .Where(r => Version.TryParse(r.Version, out _))
            .OrderByDescending(r => Version.Parse(r.Version))
            .ToList() ?? [];

        result.AvailableReleases = releases;

        // Find the best release for notification: prefer stable, fall back to first available
        var primary = releases.FirstOrDefault(r => !r.IsBeta)
                      ?? releases.FirstOrDefault();

        result.LatestRelease = primary;

        // Version.Parse cannot throw here because every release left in the list passed TryParse.
        // Example: releases 2.0 (beta) and 1.5, current 1.4. Sorted, the list is [2.0 beta, 1.5],
        // primary is 1.5, and because 1.5 > 1.4 UpdateAvailable becomes true.
        if (primary != null && Version.Parse(primary.Version) > currentVersion)
        {
            result.UpdateAvailable = true;
            AppLogger.LogInformation($"Update: new version available: {primary.Version}", nameof(CheckForUpdatesAsync));
        }
        else
        {
            AppLogger.LogInformation("Update: application is up to date.", nameof(CheckForUpdatesAsync));
        }

        return result;
    }

    /// <summary>
    /// Manual menu item path: shows a wait state, checks for updates on a background thread, then shows
    /// either the update dialog or an informational message.
    /// </summary>
    public async Task RunInteractiveUpdateAsync(IWin32Window owner)
    {
        UpdateCheckResult result;
        try
        {
            SetBusy(owner, busy: true);
            // Without ConfigureAwait(false), this resumes on the caller's context, so the message
            // boxes below run on the UI thread when called from it.
            result = await CheckForUpdatesAsync();
        }
        catch (Exception ex)
        {
            // The cursor is restored before the warning box appears; the finally block resets it
            // again on every path.
            SetBusy(owner, busy: false);
            AppLogger.LogWarning($"Update check failed: {ex.Message}", nameof(RunInteractiveUpdateAsync));
            MessageBox.Show(owner,
                $"Failed to check for updates:\n\n{ex.Message}",
                "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        finally
        {
            SetBusy(owner, busy: false);
        }

        // Even when nothing is newer, the dialog still opens if any parsable release exists, so
        // the user can browse the listed releases.
        if (!result.UpdateAvailable && (result.AvailableReleases == null || result.AvailableReleases.Count == 0))
        {
            MessageBox.Show(owner,
                $"You are running version {result.CurrentVersion}.\n\nNo updates are available.",
                "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        await ShowUpdateDialogAndDownloadAsync(owner, result);
    }

    /// <summary>
    /// Called at startup after a successful background version check.
    /// Shows the update dialog if a new version is available.
    /// </summary>
    public async Task NotifyAndRunUpdateAsync(IWin32Window owner, UpdateCheckResult result)
    {
        // A null result or one without a newer release returns without any UI.
        if (result == null || !result.UpdateAvailable)
            return;

        // LatestRelease is non-null here, because UpdateAvailable is only set when a primary
        // release was found.
        var answer = MessageBox.Show(owner,
            $"A new version ({result.LatestRelease!.Version}) is available.\n" +
            $"You are running {result.CurrentVersion}.\n\nView available updates?",
            "Update Available",
            MessageBoxButtons.YesNo, MessageBoxIcon.Information);

        if (answer != DialogResult.Yes)
            return;

        await ShowUpdateDialogAndDownloadAsync(owner, result);
    }

    private async Task ShowUpdateDialogAndDownloadAsync(IWin32Window owner, UpdateCheckResult result)
    {
        using var form = new UpdateForm(result);
        // The property pattern both checks SelectedRelease for null and captures it, so a dialog
        // closed with OK but no selection does nothing.
        if (form.ShowDialog(owner) != DialogResult.OK || form.SelectedRelease is not { } release)
            return;

        await DownloadAndLaunchAsync(owner, release);
    }

    /// <summary>
    /// Downloads the selected release installer, saves path chosen by user.
    /// Uses an asynchronous progress dialog.
    /// </summary>
    public async Task DownloadAndLaunchAsync(IWin32Window owner, UpdateRelease release)
    {
        var fileName = $"ApexPDMSetup-v{release.Version}.exe";
        using var sfd = new SaveFileDialog
        {
            Title = "Save Installer",
            FileName = fileName,
            Filter = "Installer (*.exe)|*.exe",
            DefaultExt = "exe"
        };

        if (sfd.ShowDialog(owner) != DialogResult.OK)
            return;

        var savePath = sfd.FileName;
        using var cts = new CancellationTokenSource();

        using var progressForm = new Form
        {
            Text = "Downloading Update",
            FormBorderStyle = FormBorderStyle.FixedDialog,
            StartPosition = FormStartPosition.CenterParent,
            MinimizeBox = false,
            MaximizeBox = false,
            ControlBox = false
        };

        // Scales the dialog from the 96 DPI baseline. At 144 DPI the factor is 1.5, giving a
        // 675×240 form.
        var scaleFactor = progressForm.DeviceDpi / 96f;
        progressForm.Size = new Size((int)(450 * scaleFactor), (int)(160 * scaleFactor));
        var progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = (int)(28 * scaleFactor), Style = ProgressBarStyle.Continuous };
        var label = new Label { Text = "Downloading...", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        var btnCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, Height = (int)(32 * scaleFactor) };

        // Disabling the button stops repeated clicks. The token is passed to
        // DownloadInstallerAsync, which ends the read loop with OperationCanceledException.
        btnCancel.Click += (s, e) =>
        {
            btnCancel.Enabled = false;
            label.Text = "Cancelling...";
            cts.Cancel();
        };

        // The Fill label is added first so the two bottom-docked controls are laid out before it,
        // and the label takes the space left over.
        progressForm.Controls.Add(label);
        progressForm.Controls.Add(btnCancel);
        progressForm.Controls.Add(progressBar);
        // Pressing Escape triggers the same cancel handler as clicking the button.
        progressForm.CancelButton = btnCancel;

        // Show progress UI non-modally so our `await` can return and complete the job
        progressForm.Show(owner);

        try
        {
            var service = new UpdateHttpService(_getVersion());
            // Progress<T> is created on the UI thread, so its callback is posted back there and
            // may safely touch the controls.
            var progress = new Progress<(long Received, long Total)>(p =>
            {
                if (p.Total > 0)
                {
                    // The multiplication is done in long before dividing. Example: 5,242,880 of
                    // 20,971,520 bytes gives 25. Math.Min keeps the bar in range if more bytes
                    // arrive than Content-Length promised.
                    var pct = (int)(p.Received * 100 / p.Total);
                    progressBar.Value = Math.Min(pct, 100);
                    label.Text = $"Downloading... {p.Received / 1_048_576.0:F1} / {p.Total / 1_048_576.0:F1} MB";
                }
                else
                {
                    // Indeterminate-ish
                    progressBar.Style = ProgressBarStyle.Marquee;
                    // Total is -1 when the server sends no Content-Length, so only the received
                    // size can be shown.
                    label.Text = $"Downloading... {p.Received / 1_048_576.0:F1} MB";
                }
            });

            await service.DownloadInstallerAsync(release.DownloadUrl, savePath, progress, cts.Token);
        }
        catch (OperationCanceledException)
        {
            // A user cancel deletes the partial file and returns silently, with no error dialog.
            AppLogger.LogInformation("Update: download cancelled by user.", nameof(DownloadAndLaunchAsync));
            TryDeletePartialFile(savePath);
            return;
        }
        catch (Exception ex)
        {
            AppLogger.LogError($"Update download failed: {ex.Message}", nameof(DownloadAndLaunchAsync));
            TryDeletePartialFile(savePath);
            MessageBox.Show(owner,
                $"Download failed:\n\n{ex.Message}",
                "Download Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }
        finally
        {
            // Runs after either catch block finishes, so the progress window closes on success,
            // cancel and failure alike.
            progressForm.Close();
        }

        // Reached only after a completed download, since both catch blocks return.
        var launch = MessageBox.Show(owner,
            "Download complete. Would you like to run the installer now?\n\n" +
            "The application will close.",
            "Install Update",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        if (launch == DialogResult.Yes)
        {
            AppLogger.LogInformation($"Update: launching installer {savePath}", nameof(DownloadAndLaunchAsync));
            // UseShellExecute lets the shell start the saved .exe, and the application exits right
            // after so the installer can replace its files.
            Process.Start(new ProcessStartInfo { FileName = savePath, UseShellExecute = true });
            Application.Exit();
        }
    }

    // ── Helpers ──────────────────────────────────────────────────────────────

    private static void TryDeletePartialFile(string path)
    {
        // Any delete error is swallowed so cleanup never hides the original download outcome.
        try { if (File.Exists(path)) File.Delete(path); }
        catch { /* best effort */ }
    }

    private static void SetBusy(IWin32Window owner, bool busy)
    {
        // Owners that are not a Control get no cursor change.
        if (owner is Control control)
            control.Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
    }

    // ── Result DTO ───────────────────────────────────────────────────────────

    public class UpdateCheckResult
    {
        /// <summary>
        /// Set only when the preferred release is strictly newer than the running version.
        /// </summary>
        public bool UpdateAvailable { get; set; }
        public string CurrentVersion { get; set; }
        public UpdateRelease LatestRelease { get; set; }
        public UpdateManifest Manifest { get; set; }
        /// <summary>
        /// Starts empty so callers can read Count without a null check, even on the early-exit
        /// path.
        /// </summary>
        public List<UpdateRelease> AvailableReleases { get; set; } = [];
    }
}
