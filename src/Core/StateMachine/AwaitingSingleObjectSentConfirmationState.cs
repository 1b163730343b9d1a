/*
 * A singleton state handler that logs on Enter and Exit and turns events into coordinator
 * transitions: a dropped connection goes to AutoReconnectState, a user choice to go offline goes
 * to WorkingOfflineState, a confirmed add or edit goes to WorkingOnlineState, and any other event
 * throws. Exit also stops and releases the optional timeout timer.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using EVLAZA.Core;

namespace EVLAZA.Core.StateMachine
{
    public class AwaitingSingleObjectSentConfirmationState : IPDMState
    {
        public static AwaitingSingleObjectSentConfirmationState Instance { get; } = new AwaitingSingleObjectSentConfirmationState();
        private System.Timers.Timer? _timeoutTimer;

        private AwaitingSingleObjectSentConfirmationState() { }

        public void Enter()
        {
            AppLogger.LogInformation("🔁 Entered WaitingConfirmation state");
        }

        public void Exit()
        {
            AppLogger.LogInformation("➡️ Exiting WaitingConfirmation state");
            // The null-conditional calls do nothing when no timer exists, and clearing the field
            // means this shared instance holds no disposed timer on its next use.
            _timeoutTimer?.Stop();
            _timeoutTimer?.Dispose();
            _timeoutTimer = null;
        }

        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.ConnectionDropped:
                    coordinator.ChangeState(AutoReconnectState.Instance);
                    AppLogger.LogInformation("🛑 Warning: Add object request timed out.");
                    break;
                case PDMStateEvent.UserChosenToGoOffline:
                    coordinator.ChangeState(WorkingOfflineState.Instance);
                    AppLogger.LogInformation("🛑 Warning: Add object request timed out and user said go offline.");
                    break;
                case PDMStateEvent.ObjectAddEditConfirmed:
                    coordinator.ChangeState(WorkingOnlineState.Instance);
                    break;
                default:
                    // No transition happens before the throw, so the state stays as it was.
                    throw new InvalidOperationException($"Unexpected event {evt} in WaitingConfirmation state.");
            }
        }
    }
}
