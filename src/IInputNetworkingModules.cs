/*
 * Networking from the game's side: it reports the local entry number and client connection state,
 * and returns the next client command or world snapshot through out parameters. It has separate
 * client and server frame updates. The two callback-taking methods receive the caller's simulate
 * or apply logic instead of returning data.
 */
using System;

public interface IInputNetworkingModules
{
    int GetMyEntryNumber();
    bool IsAsClientConnecting(out int entryNumber);
    void GetClientCommandNextData(out ClientUserCommandData ccData);
    void ClientFrameUpdate();
    void WorldSnapshotSimulate(Action<int, EntityRecvedSnapshot, EntityUserCommandTable[], int> simulate);
    void ClientsCommandApply(Action<int, ClientUserCommandPacket[], int> apply);
    void GetWorldSnapshotNextData(out WorldSnapshotData wsData);
    void ServerFrameUpdate();
}
