/*
 * Lists the events a PDM state machine reacts to: connection changes, object collection, file
 * transfer, going online or offline, version comparison and object edits. It also declares the
 * state contract of enter, exit and event handling.
 */
namespace EVLAZA.Core.StateMachine
{
    public enum PDMStateEvent
    {
        ConnectionEstablished,
        ConnectionDropped,
        RemoteObjectsCollected,

        CompleteFileTransmitComplete,
        UserLoadedFileRequest,

        UserChosenToGoOffline,
        UserChosenToGoOnline,
        VersionsMatch,

        VersionApexNewer,

        FileAdaptedOK,
        BlankConfirmationReceived,

        SendingObjectAddRequest,
        ObjectAddEditConfirmed,

    }

    public interface IPDMState
    {
        void Enter();
        void Exit();
        void HandleEvent(PDMStateEvent evt);

    }
}
