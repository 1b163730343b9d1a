/*
 * State for editing the configuration locally with no device connected. The simulation service
 * runs only while this state is current. Choosing to go online moves to attempting a connection.
 * Loading a file or choosing offline again leaves the state unchanged, and any other event throws
 * ArgumentOutOfRangeException.
 */
using EVLAZA.Comms;
using System.Windows.Forms;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.StateMachine
{
    public class WorkingOfflineState : IPDMState
    {
        public static WorkingOfflineState Instance { get; } = new();

        private WorkingOfflineState() { }

        public void Enter()
        {
            AppLogger.LogInformation("🔧 Entered WORKING_OFFLINE state — editing config locally.");
        }
        public void Exit()
        {
            AppLogger.LogInformation("➡️ Exiting WORKING_OFFLINE state");
        }


        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;


            switch (evt)
            {
                case PDMStateEvent.UserChosenToGoOnline:
                    AppLogger.LogInformation("🔌 User requested to go online → attempting connection");
                    coordinator.ChangeState(AttemptingConnectionState.Instance);
                    break;

                case PDMStateEvent.UserLoadedFileRequest:
                    AppLogger.LogInformation("📂 Loading another file while offline — remain in WorkingOffline");
                    // No transition takes place, so Exit and Enter are not called for the file
                    // load.
                    break;

                case PDMStateEvent.UserChosenToGoOffline:
                    AppLogger.LogInformation("🔌 Offline Hit Again - we are offline tho!");
                    break;
               
                default:
                    throw new ArgumentOutOfRangeException(nameof(evt), evt,
                        $"⚠️ WorkingOfflineState: ignored event {evt}");
            }

        }
    }
}
