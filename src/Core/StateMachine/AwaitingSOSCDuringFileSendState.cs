/*
 * A singleton state handler that turns events into coordinator transitions: a dropped connection
 * goes to AutoReconnectState, a confirmed add or edit goes to SendingCompleteFileState, and any
 * other event throws; Enter and Exit do nothing.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using EVLAZA.Core;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace EVLAZA.Core.StateMachine
{
    public class AwaitingSOSCDuringFileSendState : IPDMState
    {
        /// <summary>
        /// The constructor is private, so this shared instance is the only one.
        /// </summary>
        public static AwaitingSOSCDuringFileSendState Instance { get; } = new AwaitingSOSCDuringFileSendState();
        private System.Timers.Timer? _timeoutTimer;

        private AwaitingSOSCDuringFileSendState() { }

        public void Enter()
        {
           
        }

        public void Exit()
        {
            
        }

        public void HandleEvent(PDMStateEvent evt)
        {
            var coordinator = PDMApplicationCoordinator.Instance;

            switch (evt)
            {
                case PDMStateEvent.ConnectionDropped:
                    coordinator.ChangeState(AutoReconnectState.Instance);
                    break;
                case PDMStateEvent.ObjectAddEditConfirmed:
                    coordinator.ChangeState(SendingCompleteFileState.Instance);
                    break;
                default:
                    // ChangeState is not called on this path, so the coordinator keeps its current
                    // state and the exception goes back to the caller of HandleEvent.
                    throw new InvalidOperationException($"Unexpected event {evt} in WaitingConfirmation state.");
            }
        }
    }
}
