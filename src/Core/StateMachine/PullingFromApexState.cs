/*
 * State that refreshes the local object repository from the connected device. On entry it clears
 * the repository and asks for the module entity list through the protocol service. It then waits
 * for RemoteObjectsCollected, which moves to online working. Any other event throws.
 */
using EVLAZA.Comms;
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Enumerations;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.PDMObjects;
using EVLAZA.Comms.Messages.Enumerations.Type;

namespace EVLAZA.Core.StateMachine
{
    public class PullingFromApexState : IPDMState
    {
        public static PullingFromApexState Instance { get; } = new();

        private PullingFromApexState() { }

        public void Enter()
        {
            AppLogger.LogInformation("🔄 Entered PullingFromApexState — requesting object list...");

            var coordinator = PDMApplicationCoordinator.Instance;
            // The repository is emptied before the request goes out, so replies fill an empty
            // repository instead of merging with the old objects.
            coordinator.Repository.Clear();

            var comm = coordinator.CommService;

            // Without a protocol service nothing is sent. The state stays here, since only
            // RemoteObjectsCollected leaves it.
            if (comm.ProtocolService != null)
            {
                var listRequest = new GetDataEntityListRequest(ObjectType.Module);
                comm.ProtocolService.SendMessageFrame(listRequest);
            }
            else
            {
                AppLogger.LogInformation("❌ ProtocolService is null — cannot request entity list.");
            }
        }

        public void Exit()
        {
            AppLogger.LogInformation("➡️ Exiting PullingFromApexState state");
        }

        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.RemoteObjectsCollected:
                    AppLogger.LogInformation("🔄 Remote objects collected — transitioning to WorkingOnlineState");
                    coordinator.ChangeState(WorkingOnlineState.Instance);
                    break;

                default:
                    throw new InvalidOperationException($"Unexpected event {evt} in PullingFromApexState.");
            }
        }
    }
}
