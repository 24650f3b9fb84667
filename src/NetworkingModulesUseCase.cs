using System;
using System.IO;

public class NetworkingModulesUseCase : IInputNetworkingModules
{
    private const int TableSize = 64;

    private readonly NetworkingModulesPresenterEvent presenter;
    private readonly NetworkingModulesDataAccess dataAccess;

    private readonly EntityUserCommandTable[] myCommands = new EntityUserCommandTable[TableSize];
    private readonly ClientUserCommandData nextCommand = new ClientUserCommandData();
    private int commandSequence = -1;
    private bool commandWritten;

    private readonly ClientUserCommandPacket[][] serverCommands = new ClientUserCommandPacket[NetworkingModulesDataAccess.MaxEntry][];
    private readonly int[] serverHeads = new int[NetworkingModulesDataAccess.MaxEntry];
    private readonly int[] lastRecvSequence = new int[NetworkingModulesDataAccess.MaxEntry];

    private readonly WorldSnapshotData nextSnapshot = new WorldSnapshotData();
    private readonly EntityRecvedSnapshot recvedSnapshot = new EntityRecvedSnapshot();
    private int snapshotSequence = -1;
    private bool snapshotWritten;
    private bool snapshotRecved;

    public NetworkingModulesUseCase(NetworkingModulesPresenterEvent presenterEvent, NetworkingModulesDataAccess da)
    {
        presenter = presenterEvent;
        dataAccess = da;
        for (int i = 0; i < TableSize; i++) myCommands[i] = new EntityUserCommandTable();
        for (int e = 0; e < serverCommands.Length; e++)
        {
            serverCommands[e] = new ClientUserCommandPacket[TableSize];
            for (int i = 0; i < TableSize; i++) serverCommands[e][i] = new ClientUserCommandPacket();
            lastRecvSequence[e] = -1;
        }
    }

    private bool hasLocalServer => dataAccess.IsHost || dataAccess.IsServer || dataAccess.IsSingle;
    private bool hasLocalClient => dataAccess.MyEntryNumber >= 0;

    // Starts the in-process session: the local player takes entry 0 and the server runs here too.
    public void Start(NetworkingModulesDataAccess.Mode mode)
    {
        dataAccess.SetMode(mode, mode == NetworkingModulesDataAccess.Mode.Server ? -1 : 0);
        if (mode == NetworkingModulesDataAccess.Mode.Server) { presenter.OnServerStarted?.Invoke(); return; }
        dataAccess.Connect(0);
        if (mode == NetworkingModulesDataAccess.Mode.Single) presenter.OnSingleStarted?.Invoke();
        else if (mode == NetworkingModulesDataAccess.Mode.Host) presenter.OnHostStarted?.Invoke();
        else presenter.OnClientStarted?.Invoke();
        presenter.OnClientConnected?.Invoke(0UL, 0);
    }

    public int GetMyEntryNumber() => dataAccess.MyEntryNumber;

    public bool IsAsClientConnecting(out int entryNumber)
    {
        entryNumber = dataAccess.MyEntryNumber;
        return dataAccess.IsClient && dataAccess.IsConnectClient(entryNumber);
    }

    public void GetClientCommandNextData(out ClientUserCommandData ccData)
    {
        ccData = hasLocalClient ? nextCommand : null;
        commandWritten = ccData != null;
    }

    public void ClientFrameUpdate()
    {
        if (!commandWritten) return;
        commandWritten = false;
        commandSequence++;
        var packet = myCommands[commandSequence % TableSize].CommandPacket;
        packet.CommandSequenceNumber = commandSequence;
        nextCommand.CopyTo(packet.CommandData);
        if (hasLocalServer) serverRecvCommand(dataAccess.MyEntryNumber, commandSequence, nextCommand);
    }

    private void serverRecvCommand(int entryNumber, int sequence, ClientUserCommandData data)
    {
        int head = sequence % TableSize;
        var packet = serverCommands[entryNumber][head];
        packet.CommandSequenceNumber = sequence;
        data.CopyTo(packet.CommandData);
        serverHeads[entryNumber] = head;
        lastRecvSequence[entryNumber] = sequence;
    }

    public void ClientsCommandApply(Action<int, ClientUserCommandPacket[], int> apply)
    {
        for (int e = 0; e < serverCommands.Length; e++)
        {
            if (dataAccess.IsConnectClient(e) && lastRecvSequence[e] >= 0)
            {
                apply(e, serverCommands[e], serverHeads[e]);
            }
        }
    }

    public void GetWorldSnapshotNextData(out WorldSnapshotData wsData)
    {
        wsData = nextSnapshot;
        snapshotWritten = true;
    }

    public void ServerFrameUpdate()
    {
        if (!snapshotWritten) return;
        snapshotWritten = false;
        snapshotSequence++;
        if (!hasLocalClient) return;
        var packet = recvedSnapshot.Packet;
        packet.SnapshotSequenceNumber = snapshotSequence;
        packet.LastCommandSequenceNumber = lastRecvSequence[dataAccess.MyEntryNumber];
        nextSnapshot.CopyTo(packet.LastData);
        recvedSnapshot.LatencyTickTime = 0;
        recvedSnapshot.RecvLength = nextSnapshot.Bytes.Length + nextSnapshot.Ushorts.Length * 2 + nextSnapshot.Ints.Length * 4
            + nextSnapshot.ULongs.Length * 8 + nextSnapshot.Floats.Length * 4 + nextSnapshot.Vec3s.Length * 12;
        snapshotRecved = true;
        presenter.WorldSnapshotPacketView?.Invoke(recvedSnapshot);
    }

    public void WorldSnapshotSimulate(Action<int, EntityRecvedSnapshot, EntityUserCommandTable[], int> simulate)
    {
        if (!snapshotRecved) return;
        simulate(NetworkingModulesDataAccess.MaxEntry, recvedSnapshot, myCommands, Math.Max(commandSequence, 0) % TableSize);
    }

    public void ClientSendStream(Stream stream)
    {
        if (hasLocalServer && hasLocalClient) presenter.ServerRecvStream(dataAccess.MyEntryNumber, stream);
    }

    public void ServerSendAllClientsStream(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        if (!hasLocalClient) return;
        stream.Seek(0, SeekOrigin.Begin);
        presenter.OnClientRecvStream?.Invoke(command, stream);
    }
}
