/*
 * State for live editing with a connected device. Entering starts status reporting with an
 * argument of 50, and leaving stops it, so reporting runs only while this state is current.
 * Sending an add request moves to waiting for its confirmation. A dropped connection moves to
 * auto-reconnect, which allows 15 seconds before offering to go offline.
 */
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.StateMachine
{
    public class WorkingOnlineState : IPDMState
    {
        public static WorkingOnlineState Instance { get; } = new();

        private WorkingOnlineState() { }

        public void Enter()
        {
            AppLogger.LogInformation("🟢 Entered WORKING_ONLINE state — live editing with connected PDM.");
            PDMApplicationCoordinator.Instance.ReportingService.StartReporting(50);
        }

        public void Exit()
        {
            AppLogger.LogInformation("➡️ Exiting WORKING_ONLINE state");
            PDMApplicationCoordinator.Instance.ReportingService.StopReporting();
        }

        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.SendingObjectAddRequest:
                    AppLogger.LogInformation($"--> Message/Object/Request sent to Apex..");
                    coordinator.ChangeState(AwaitingSingleObjectSentConfirmationState.Instance);
                    break;

                case PDMStateEvent.UserChosenToGoOffline:
                    AppLogger.LogInformation("⚡ User chose to go offline — transitioning to WorkingOfflineState");
                    // Disconnecting before the change stops the channel from retrying, so a device
                    // that answers later does not connect behind the offline state.
                    coordinator.DisconnectDevice();
                    coordinator.ChangeState(WorkingOfflineState.Instance);
                    break;

                case PDMStateEvent.ConnectionDropped:
                    AppLogger.LogInformation("⚠️ Connection lost unexpectedly — transitioning to Auto Reconnect");
                    coordinator.ChangeState(AutoReconnectState.Instance);
                    break;

                // Both version events only log, and the state stays online.
                case PDMStateEvent.VersionApexNewer:
                    AppLogger.LogInformation("⚠️ User has loaded a file - The File is Older than the Apex FW.");
                    break;

                case PDMStateEvent.VersionsMatch:
                    AppLogger.LogInformation("⚠️ User has loaded a file - The File an the Apex FW match. Blank and move on");
                    break;

                // Any other event throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(evt), evt,
                        $"Unhandled event in WorkingOnlineState: {evt}");
            }

        }
    }
}
