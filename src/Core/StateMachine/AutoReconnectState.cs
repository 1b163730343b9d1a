using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Enumerations;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.StateMachine
{
    /// <summary>
    /// Singleton state entered after a dropped link. It waits up to 15 seconds for the connection
    /// to return, then offers to go offline.
    /// </summary>
    public class AutoReconnectState : IPDMState
    {
        public static AutoReconnectState Instance { get; } = new();
        private System.Timers.Timer? _timeoutTimer;

        private AutoReconnectState() { }

        public void Enter()
        {
            AppLogger.LogInformation("🔧 Entered AutoReconnectState state.");

            // AutoReset is false, so the timeout fires at most once per entry. A new timer is
            // created on every Enter.
            // A timer left by an earlier entry would prompt on its own, so it goes first.
            _timeoutTimer?.Dispose();
            _timeoutTimer = new System.Timers.Timer(15000); // 15 seconds
            _timeoutTimer.AutoReset = false;
            var timer = _timeoutTimer;
            // Elapsed runs on a thread-pool thread, so the prompt is marshalled to the first open
            // form with BeginInvoke rather than shown directly.
            _timeoutTimer.Elapsed += (s, e) =>
            {
                _timeoutTimer?.Stop();

                AppLogger.LogInformation("⚠️ Auto-reconnect timed out after 15 seconds.");

                // Show prompt on UI thread
                var form = System.Windows.Forms.Application.OpenForms[0];

                form?.BeginInvoke(() =>
                {
                    var result = System.Windows.Forms.MessageBox.Show(
                        "Failed to reconnect to the device.\n\nWould you like to go offline?",
                        "Reconnection Timeout",
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Warning
                    );

                    // Choosing No leaves the state as it is, so a later ConnectionEstablished can
                    // still move on to pulling objects.
                    if (result == System.Windows.Forms.DialogResult.Yes && _timeoutTimer == timer)
                    {
                        AppLogger.LogInformation("🛑 User chose to go offline after reconnect timeout.");
                        PDMApplicationCoordinator.Instance.HandleStateEvent(PDMStateEvent.UserChosenToGoOffline);
                    }
                });
            };
            _timeoutTimer.Start();
        }

        /// <summary>
        /// Stopping and disposing here keeps the timeout from firing once the state has been left.
        /// </summary>
        public void Exit()
        {
            // ✅ Clean up timer if still running
            _timeoutTimer?.Stop();
            _timeoutTimer?.Dispose();
            // Clearing the field turns the ?. calls in a late Elapsed handler into no-ops.
            _timeoutTimer = null;
            AppLogger.LogInformation("➡️ Exiting AutoReconnectState state");
        }

        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.ConnectionEstablished:
                    AppLogger.LogInformation("🔄 Connection established — Pull rom Apex");
                    coordinator.ChangeState(PullingFromApexState.Instance);
                    break;

                case PDMStateEvent.UserChosenToGoOffline:
                    AppLogger.LogInformation("🔄 User chose to go offline — transitioning to WorkingOfflineState");
                    // As from WorkingOnline: the channel stops retrying, so a PDM that answers later is not
                    // connected behind the offline state.
                    coordinator.DisconnectDevice();
                    coordinator.ChangeState(WorkingOfflineState.Instance);
                    break;

                // Any other event is treated as an error rather than ignored.
                default:
                    throw new InvalidOperationException($"Unexpected event {evt} in AutoReconnectState.");
            }
        }
    }
}
