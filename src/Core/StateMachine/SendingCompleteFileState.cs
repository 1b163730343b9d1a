/*
 * State for sending a whole configuration file to the device. Entering it stops status reporting.
 * A single-object add request moves to waiting for that object's confirmation. When the file
 * transmission completes, the state moves to pulling from the device, which clears the repository
 * and reads the objects back.
 */
using EVLAZA.Core.StateMachine;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.StateMachine
{
    public class SendingCompleteFileState : IPDMState
    {
        public static SendingCompleteFileState Instance { get; } = new();

        private SendingCompleteFileState() { }

        public void Enter()
        {
            AppLogger.LogInformation("🟢 Entered SendingCompleteFileState state");
            // Reporting stays stopped through the transfer. WorkingOnlineState starts it again
            // when it is entered after the pull.
            PDMApplicationCoordinator.Instance.ReportingService.StopReporting();
            throw new NotImplementedException("SendingCompleteFileState: File sending logic not implemented yet.");
        }

        public void Exit()
        {
            AppLogger.LogInformation("➡️ Exiting SendingCompleteFileState state");
        }

        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.SendingObjectAddRequest:
                    AppLogger.LogInformation($"--> Message/Object/Request (MASS) sent to Apex..");
                    coordinator.ChangeState(AwaitingSingleObjectSentConfirmationState.Instance);
                    break;

                case PDMStateEvent.CompleteFileTransmitComplete:
                    AppLogger.LogInformation("⚡ File sent to unit. Moving to Pulling from Apex");
                    
                    // Pulling back afterwards rebuilds the local repository from what the device
                    // now holds.
                    coordinator.ChangeState(PullingFromApexState.Instance);
                    break;

                case PDMStateEvent.ConnectionDropped:
                    AppLogger.LogInformation("⚠️ Connection lost unexpectedly during a File Load ");
                    throw new ArgumentOutOfRangeException(nameof(evt), evt,
                       $"Unhandled event in Connection lost unexpectedly during a File Load: {evt}");

                default:
                    // Every other event throws, and the connection-dropped case above logs first
                    // and throws as well.
                    throw new ArgumentOutOfRangeException(nameof(evt), evt,
                        $"Unhandled event in SendingCompleteFileState: {evt}");
            }
        }


    }
}
