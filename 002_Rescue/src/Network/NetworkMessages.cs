/*
 * Enumerates network message kinds, from lobby and connection events through simulation control to
 * object, character, trigger, fire and squad-order updates. Values are implicit and count from 0
 * in declaration order, so inserting or reordering members changes the numbers behind existing
 * names.
 */
namespace Rescue.Network {
    public enum NetworkMessages {
        ServerInfo,
        WelcomeMessage,
        ServerUserList,
        ScenarioInformation,
        NewPlayerConnectedToServer,
        ConnectedClientsInfo,
        ChangeRoleOfPlayer,
        ChatMessage,
        WhisperMessage,
        StartSimulation,
        EndOfSimulation,
        PauseSimulation,
        ResumeSimulation,
        CreateObject,
        DestroyObject,
        ChangeObjectProperties,
        ChangeCharacterState,
        ChangeItemCount,
        CreateTrigger,
        DisposeTrigger,
        ServerFull,
        ClientConnectionLost,
        PlayerName,
        ChangeObjectState2,
        ChangeObjectState,
        DisconnectFromServer,
        ChangePosition,
        ChangePosition2,
        ChangeState,
        GiveOrder,
        Pause,
        Resume,
        Ready,
        AddFire,
        SquadOrder,
        SquadOrder2
    }
}
