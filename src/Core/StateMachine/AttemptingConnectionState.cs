using EVLAZA.Comms;
using EVLAZA.Support;
using System;
using System.Timers;
using System.Windows.Forms;

namespace EVLAZA.Core.StateMachine
{
    /// <summary>
    /// Singleton state that tries to connect to the default port. It also runs a one-shot 15 s
    /// timeout that asks the user whether to go offline.
    /// </summary>
    public class AttemptingConnectionState : IPDMState
    {
        public static AttemptingConnectionState Instance { get; } = new AttemptingConnectionState();

        private System.Timers.Timer? _timeoutTimer;

        private AttemptingConnectionState() { }

        public void Enter()
        {
            var app = PDMApplicationCoordinator.Instance;
            var commService = app.CommService;
            AppLogger.LogInformation("🔁 Entered ATTEMPT CONNECTION state — port " + commService.ProtocolService.GetDefault());

            // Connect to configured port
            commService.ProtocolService.SetSelectedDevice(commService.ProtocolService.GetDefault());

            // Start 15-second timeout timer
            // A timer left by an earlier entry would prompt on its own, so it goes first.
            _timeoutTimer?.Dispose();
            _timeoutTimer = new System.Timers.Timer(15000); // 15 seconds
            // One-shot. After a "No" no further prompt appears until the state is entered again.
            _timeoutTimer.AutoReset = false;
            _timeoutTimer.Elapsed += (s, e) =>
            {
                // Runs on a pool thread. The dialog is marshalled to the first open form, because
                // WinForms UI must run on its own thread.
                _timeoutTimer?.Stop();
                AppLogger.LogInformation("⚠️ Connection attempt timed out after 15 seconds.");

                // show message box on main thread
                Application.OpenForms[0]?.BeginInvoke(new Action(() =>
                {
                    if (System.Windows.Forms.MessageBox.Show(
                        "No response received from the device.\n\nWould you like to go offline?",
                        "Connection Timeout",
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                    {
                        AppLogger.LogInformation("🛑 User chose to go offline after connection timeout.");
                        // The event is handled by the current state when the user answers. If the
                        // connection succeeded meanwhile, this no longer reaches this state.
                        app.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
                    }
                    // If No, stay in AttemptingConnectionState (just let it continue or user can manually do actions)
                }));
            };
            _timeoutTimer.Start();
        }


        public void Exit()
        {
            // Stop and clean up timer
            _timeoutTimer?.Stop();
            _timeoutTimer?.Dispose();
            _timeoutTimer = null;

            var app = PDMApplicationCoordinator.Instance;
            // The repository and the reporting list are cleared on every exit, so the next state
            // starts from empty.
            app.Repository.Clear();
            app.ReportingService.ClearObjects();


            AppLogger.LogInformation("➡️ Exiting AttemptingConnection state");
        }

        public void HandleEvent(PDMStateEvent evt)
        {
            var app = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.ConnectionEstablished:
                    {
                        var info = app.Repository.DeviceInfo;

                        // Only enforce minimum firmware when both sides have a parseable version.
                        // DeviceInfo is null if the handshake failed to produce a model — leave that case
                        // to the timeout/retry path rather than blocking here.
                        if (info != null && FirmwareUpdateCoordinator.IsDeviceFirmwareBelowMinimum(info.FWVersion))
                        {
                            AppLogger.LogInformation($"⛔ Device firmware {info.FWVersion} is below minimum {"1.0-RC5"} — skipping module fetch and prompting for firmware update.");
                            app.RaiseFirmwareBelowMinimum(info);
                            // The app still goes online but skips the module pull, so the user can
                            // update the firmware.
                            app.ChangeState(WorkingOnlineState.Instance);
                            break;
                        }

                        AppLogger.LogInformation("✅ Connection establish — transitioning to Hash Check");
                        app.ChangeState(PullingFromApexState.Instance);
                        break;
                    }


                case PDMStateEvent.UserChosenToGoOffline:
                    AppLogger.LogInformation("🛑 User canceled connection attempting — transitioning to WorkingOfflineState");
                    // As from WorkingOnline: the channel stops retrying, so a PDM that answers later is not
                    // connected behind the offline state.
                    app.DisconnectDevice();
                    app.ChangeState(WorkingOfflineState.Instance);
                    break;

                default:
                    // Any other event in this state is a programming error and throws.
                    throw new InvalidOperationException($"Unexpected event {evt} in AttemptingConnectionState.");
            }
        }
    }
}
