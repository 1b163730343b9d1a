using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Support;
using EVLAZA.UI;
using EVLAZA.UI.Controllers;
using EVLAZA.UI.Helpers;

namespace EVLAZA
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Set up global exception handling
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            
            // Only receives exceptions on the UI thread because the mode above is CatchException;
            // the app keeps running after the message box.
            Application.ThreadException += (sender, e) =>
            {
                AppLogger.LogError(e.Exception, "Unhandled UI thread exception");
                MessageBox.Show(
                    $"An unexpected error occurred:\n\n{e.Exception.Message}\n\nThe error has been logged. Please check the logs or submit a bug report.",
                    "ApexPDM - Unexpected Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            };

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                if (e.ExceptionObject is Exception ex)
                {
                    AppLogger.LogError(ex, $"Unhandled AppDomain exception (IsTerminating={e.IsTerminating})");
                }
                else
                {
                    AppLogger.LogError($"Unhandled AppDomain exception (non-Exception object): {e.ExceptionObject}");
                }
                
                // Flush logs before potential crash
                AppLogger.Shutdown();
            };

            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                AppLogger.LogError(e.Exception, "Unobserved Task exception");
                // Marking the exception observed keeps it from escalating to the process-level
                // handler.
                e.SetObserved();
            };

            // Modern Application configuration
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // These settings must be applied before any window is created, which is why they
            // precede the splash screen and forms.
            // Application.SetHighDpiMode(HighDpiMode.PerMonitorV2): not in net48 nor Mono, which has no per-monitor DPI.

            FormPositionHelper.Install();

            // Ensure our singleton is initialized at the very first opportunity
            // before any Application.Run or message loop hooks fire.
            PDMApplicationCoordinator.Instance.CreateApex24PinList();

            // Headless mode is currently disabled
            const bool launchInHeadlessMode = false;

            // Show splash screen on startup
            UI.SplashForm.ShowIfNeeded();

            // Kick off the update check concurrently with ApexDBC and firmware sync so
            // the process does not add network latency to the main form opening.
            // MainForm.Shown handles notifying the user if an update is found.
            UpdateCoordinator? updateCoordinator = null;
            Task<UpdateCoordinator.UpdateCheckResult>? updateCheckTask = null;
            if (Properties.Settings.Default.UpdateAutoCheck)
            {
                updateCoordinator = new UpdateCoordinator(
                    getVersion: HelperClasses.ChangeLogEntry.GetSoftwareVersion,
                    manifestUrl: Properties.Settings.Default.StartupUpdateManifestUrl);
                updateCheckTask = updateCoordinator.CheckForUpdatesAsync(CancellationToken.None);
            }

            // Load the companion DBC library.
            HelperClasses.DbcLibrary.Initialize();

            // Sync hub firmware cache in the background — best-effort, never blocks startup.
            _ = Task.Run(async () =>
            {
                // The task is discarded, so an exception escaping here would only reach
                // UnobservedTaskException; catching keeps firmware sync failures to a warning.
                try
                {
                    var fw = new FirmwareUpdateCoordinator();
                    await fw.SyncFirmwareCacheAsync(null, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    AppLogger.LogWarning($"Firmware sync failed: {ex.Message}");
                }
            });

            // Wire up headless / GUI launch mode
            MainForm mainForm = new MainForm(launchInHeadlessMode);

            // Notify the user asynchronously once the main form is ready and the check finishes.
            if (updateCheckTask != null)
            {
                // The handler awaits the task started before the start hub, so by the time the
                // form shows the check has usually finished; any exception from the check or the
                // notification surfaces here and is only logged.
                mainForm.Shown += async (s, e) =>
                {
                    try
                    {
                        var result = await updateCheckTask;
                        await updateCoordinator!.NotifyAndRunUpdateAsync(mainForm, result);
                    }
                    catch (Exception ex)
                    {
                        AppLogger.LogWarning($"Auto-update check failed: {ex.Message}");
                    }
                };
            }
            
            // Setup and launch start hub
            frmStartHub startForm = mainForm.CreateStartHubForm();
            // The controller is not kept in a variable; it stays reachable only through whatever
            // the form and scan model hold.
            new PortScanController(startForm, PDMApplicationCoordinator.Instance.CommService.PortScanModel);
            startForm.ShowDialog();
            
            // The start hub runs modally before the message loop, so its choice is stored on the
            // coordinator for MainForm to read once Application.Run starts it.
            PDMApplicationCoordinator.Instance.StartHubAction = startForm.ChosenAction;
            PDMApplicationCoordinator.Instance.StartHubPath = startForm.SelectedPath;

            // Registered after the start hub closes, so the flush on exit covers only the main
            // message loop.
            Application.ApplicationExit += (s, e) =>
            {
                AppLogger.Shutdown();
            };

            Application.Run(mainForm);
        }
    }
}
