/*
 * State held while the application waits for the device to confirm it is blank. It accepts only
 * two events: a blank confirmation moves on to sending the complete file, and a dropped connection
 * moves to auto-reconnect. Any other event throws ArgumentOutOfRangeException, so callers must
 * route only these two events here. Enter and Exit only log.
 */
using EVLAZA.Core.StateMachine;
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Core.StateMachine
{
    public class AwaitingBlankConfirmation : IPDMState
    {
        public static AwaitingBlankConfirmation Instance { get; } = new();

        private AwaitingBlankConfirmation() { }

        public void Enter()
        {
            AppLogger.LogInformation("🔧 Entered AwaitingBlankConfirmation state.");
        }

        public void Exit()
        {
            AppLogger.LogInformation("➡️ Exiting AwaitingBlankConfirmation state");
        }


        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.ConnectionDropped:
                    AppLogger.LogInformation("🔌 Connection dropped while waiting for blank confirmation.");
                    coordinator.ChangeState(AutoReconnectState.Instance);
                    break;

                case PDMStateEvent.BlankConfirmationReceived:
                    {
                        AppLogger.LogInformation("📂 Unit has been confirmed as blank. Move on to Send");
                        coordinator.ChangeState(SendingCompleteFileState.Instance);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(evt), evt,
                        $"⚠️ AwaitingBlankConfirmation: ignored event {evt}");
            }
        }
    }
}
