/*
 * Runs one play session over an in-process loopback, where the host or server and each client are
 * separate instances of this class linked through NetworkingLoopback. Each client frame, the
 * caller fills the command buffer from GetClientCommandNextData and then calls ClientFrameUpdate.
 * That records the command in the client's own ring of 64 and copies it into the server's
 * per-entry ring, either locally or on the remote instance. Each server frame, the caller fills
 * the snapshot from GetWorldSnapshotNextData and then calls ServerFrameUpdate. That numbers the
 * snapshot and copies it, with the last command sequence received from each entry, into every
 * connected client. Streams travel the same way, and the disconnect handlers drop a client back
 * into single play.
 */
using System;
using System.IO;

public class NetworkingModulesUseCase : IInputNetworkingModules
{
    /// <summary>
    /// Ring size for both the client's and the server's command rings: sequence 130 lands in slot
    /// 130 % 64 = 2, overwriting sequence 66.
    /// </summary>
    private const int TableSize = 64;

    private readonly NetworkingModulesPresenterEvent presenter;
    private readonly NetworkingModulesDataAccess dataAccess;

    /// <summary>
    /// The commands this client has sent, kept by sequence slot so WorldSnapshotSimulate can hand
    /// them back with the newest slot.
    /// </summary>
    private readonly EntityUserCommandTable[] myCommands = new EntityUserCommandTable[TableSize];
    private readonly ClientUserCommandData nextCommand = new ClientUserCommandData();
    /// <summary>
    /// Starts at -1 so the first command sent is sequence 0.
    /// </summary>
    private int commandSequence = -1;
    /// <summary>
    /// Set only when a caller has taken the command buffer, so ClientFrameUpdate sends nothing on
    /// frames where no command was written.
    /// </summary>
    private bool commandWritten;

    /// <summary>
    /// Server side: one 64-slot ring per entry, filled by serverRecvCommand.
    /// </summary>
    private readonly ClientUserCommandPacket[][] serverCommands = new ClientUserCommandPacket[NetworkingModulesDataAccess.MaxEntry][];
    /// <summary>
    /// Slot of the newest command received from each entry, passed to ClientsCommandApply callers.
    /// </summary>
    private readonly int[] serverHeads = new int[NetworkingModulesDataAccess.MaxEntry];
    /// <summary>
    /// Stays -1 until an entry sends its first command; that keeps the entry out of
    /// ClientsCommandApply and is echoed to the client in each snapshot as the last command the
    /// server has.
    /// </summary>
    private readonly int[] lastRecvSequence = new int[NetworkingModulesDataAccess.MaxEntry];

    private readonly WorldSnapshotData nextSnapshot = new WorldSnapshotData();
    private readonly EntityRecvedSnapshot recvedSnapshot = new EntityRecvedSnapshot();
    private int snapshotSequence = 0; // the first snapshot is 1: a client starts having seen 0
    /// <summary>
    /// Set when a caller took the snapshot buffer; ServerFrameUpdate sends only then.
    /// </summary>
    private bool snapshotWritten;
    /// <summary>
    /// Stays false until the first snapshot arrives, so WorldSnapshotSimulate does nothing before
    /// that.
    /// </summary>
    private bool snapshotRecved;

    // Over the loopback transport: the host a client joined, and the clients that joined this host by entry number.
    private NetworkingModulesUseCase remoteServer;
    private readonly NetworkingModulesUseCase[] remoteClients = new NetworkingModulesUseCase[NetworkingModulesDataAccess.MaxEntry];

    public NetworkingModulesUseCase(NetworkingModulesPresenterEvent presenterEvent, NetworkingModulesDataAccess da)
    {
        presenter = presenterEvent;
        dataAccess = da;
        // All ring slots are allocated up front; later updates copy into these objects rather than
        // replacing them.
        for (int i = 0; i < TableSize; i++) myCommands[i] = new EntityUserCommandTable();
        for (int e = 0; e < serverCommands.Length; e++)
        {
            serverCommands[e] = new ClientUserCommandPacket[TableSize];
            for (int i = 0; i < TableSize; i++) serverCommands[e][i] = new ClientUserCommandPacket();
            // Every entry starts with no command received.
            lastRecvSequence[e] = -1;
        }
        dataAccess.OnDisconnected += disconnected;
        dataAccess.OnLeftServer += leftServer;
    }

    // The server lets a client go: its player is handed to the CPU here, and the client plays on without the server.
    private void disconnected(int entryNumber)
    {
        // The entry number doubles as the ulong client id passed to the presenter.
        presenter.OnClientDisconnected?.Invoke((ulong)entryNumber, entryNumber);
        var client = remoteClients[entryNumber];
        remoteClients[entryNumber] = null;
        // The client is dropped to single play only while its server is still this instance.
        if (client?.remoteServer == this) client.leftServer();
    }

    // A client without its server plays on alone: the server's part runs here from now on, the others as CPUs.
    private void leftServer()
    {
        var server = remoteServer;
        // Cleared before DisconnectClient, so if that call leads back into disconnected on the
        // server, the check there no longer matches this client and leftServer does not run twice.
        remoteServer = null;
        int me = dataAccess.MyEntryNumber;
        server?.dataAccess.DisconnectClient(me);
        // The client keeps its own entry number in single mode, so its player stays in the same
        // slot.
        dataAccess.SetMode(NetworkingModulesDataAccess.Mode.Single, me);
        presenter.OnSingleChanged?.Invoke();
    }

    /// <summary>
    /// True when this process runs the server's part, whether as host, headless server or single
    /// play.
    /// </summary>
    private bool hasLocalServer => dataAccess.IsHost || dataAccess.IsServer || dataAccess.IsSingle;
    /// <summary>
    /// A headless server has entry -1 (set in Start), so it has no local player.
    /// </summary>
    private bool hasLocalClient => dataAccess.MyEntryNumber >= 0;

    // Starts the session: single play keeps server and client in this process; a host (with its player at entry 0) or a
    // headless server listens at the address; a client joins the host listening there and takes the entry it is given.
    public void Start(NetworkingModulesDataAccess.Mode mode, string address = null)
    {
        if (mode == NetworkingModulesDataAccess.Mode.Client)
        {
            remoteServer = NetworkingLoopback.Find(address);
            // -1 comes back when nothing listens at the address or accept refuses the client.
            int entry = remoteServer?.accept(this) ?? -1;
            // A refused or failed join is reported to the presenter in the same way as a server
            // that has gone away.
            if (entry < 0) { remoteServer = null; presenter.OnServerShutdown?.Invoke(); return; }
            dataAccess.SetMode(mode, entry);
            dataAccess.Connect(entry);
            presenter.OnClientStarted?.Invoke();
            presenter.OnClientConnected?.Invoke((ulong)entry, entry);
            return;
        }
        // Single play never listens, so no client can find it.
        if (mode != NetworkingModulesDataAccess.Mode.Single) NetworkingLoopback.Listen(address, this);
        // A headless server takes entry -1 so hasLocalClient is false; host and single play put
        // their own player at entry 0.
        dataAccess.SetMode(mode, mode == NetworkingModulesDataAccess.Mode.Server ? -1 : 0);
        if (mode == NetworkingModulesDataAccess.Mode.Server) { presenter.OnServerStarted?.Invoke(); return; }
        dataAccess.Connect(0);
        if (mode == NetworkingModulesDataAccess.Mode.Single) presenter.OnSingleStarted?.Invoke();
        else presenter.OnHostStarted?.Invoke();
        presenter.OnClientConnected?.Invoke(0UL, 0);
    }

    // A client joins: it takes the first free entry (none while the lobby is closed or full).
    private int accept(NetworkingModulesUseCase client)
    {
        // The lobby counts as closed once its approval time has run out.
        if (dataAccess.ApprovalRemainSec() <= 0) return -1;
        for (int e = 0; e < remoteClients.Length; e++)
        {
            // Skips entries already taken and the host's own entry; with the host at 0 and a
            // client at 1, the next client gets 2.
            if (dataAccess.IsEntry(e) || e == dataAccess.MyEntryNumber) continue;
            remoteClients[e] = client;
            dataAccess.Connect(e);
            presenter.OnClientConnected?.Invoke((ulong)e, e);
            return e;
        }
        return -1;
    }

    // The session ends: a client leaves its server; a host's or server's clients learn that the server is gone.
    public void Shutdown()
    {
        // Unregistered first so no client can find this instance while it is being torn down.
        NetworkingLoopback.Close(this);
        var server = remoteServer;
        remoteServer = null;
        server?.dataAccess.DisconnectClient(dataAccess.MyEntryNumber);
        for (int e = 0; e < remoteClients.Length; e++)
        {
            var client = remoteClients[e];
            remoteClients[e] = null;
            // Clients that have already left or moved to another server are not told anything.
            if (client?.remoteServer != this) continue;
            // Cleared so the client's later frames send nothing to this instance.
            client.remoteServer = null;
            client.presenter.OnServerShutdown?.Invoke();
        }
    }

    public int GetMyEntryNumber() => dataAccess.MyEntryNumber;

    public bool IsAsClientConnecting(out int entryNumber)
    {
        entryNumber = dataAccess.MyEntryNumber;
        // True only in client mode while the data access still lists this entry as connected.
        return dataAccess.IsClient && dataAccess.IsConnectClient(entryNumber);
    }

    public void GetClientCommandNextData(out ClientUserCommandData ccData)
    {
        // Hands out the shared buffer, which the caller fills before ClientFrameUpdate; a headless
        // server gets null and nothing is sent.
        ccData = hasLocalClient ? nextCommand : null;
        commandWritten = ccData != null;
    }

    public void ClientFrameUpdate()
    {
        if (!commandWritten) return;
        commandWritten = false;
        // Sequences only advance on frames that actually wrote a command.
        commandSequence++;
        var packet = myCommands[commandSequence % TableSize].CommandPacket;
        packet.CommandSequenceNumber = commandSequence;
        // Copied so the recorded command does not change when the caller rewrites the shared
        // buffer next frame.
        nextCommand.CopyTo(packet.CommandData);
        // The server copies the data into its own ring, so passing the shared buffer here is
        // enough.
        if (hasLocalServer) serverRecvCommand(dataAccess.MyEntryNumber, commandSequence, nextCommand);
        else remoteServer?.serverRecvCommand(dataAccess.MyEntryNumber, commandSequence, nextCommand);
    }

    private void serverRecvCommand(int entryNumber, int sequence, ClientUserCommandData data)
    {
        // Sequence 70 goes to slot 6; the newest slot becomes the head.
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
            // Only connected entries that have sent at least one command are applied; the callback
            // gets the entry, its whole ring and the head slot.
            if (dataAccess.IsConnectClient(e) && lastRecvSequence[e] >= 0)
            {
                apply(e, serverCommands[e], serverHeads[e]);
            }
        }
    }

    public void GetWorldSnapshotNextData(out WorldSnapshotData wsData)
    {
        // The same object is returned every frame; ServerFrameUpdate sends whatever the caller
        // left in it.
        wsData = nextSnapshot;
        snapshotWritten = true;
    }

    public void ServerFrameUpdate()
    {
        if (!snapshotWritten) return;
        snapshotWritten = false;
        // The first sent snapshot is 1.
        snapshotSequence++;
        // The send time travels with the snapshot so the client can measure latency as a tick
        // difference.
        long sentTicks = DateTime.Now.Ticks;
        // The local player's snapshot carries the last command the server holds for its own entry.
        if (hasLocalClient) clientRecvSnapshot(snapshotSequence, lastRecvSequence[dataAccess.MyEntryNumber], nextSnapshot, sentTicks);
        for (int e = 0; e < remoteClients.Length; e++)
        {
            // Every client gets the same source object; clientRecvSnapshot copies it into the
            // client's own packet.
            if (remoteClients[e] != null && dataAccess.IsConnectClient(e)) remoteClients[e].clientRecvSnapshot(snapshotSequence, lastRecvSequence[e], nextSnapshot, sentTicks);
        }
    }

    private void clientRecvSnapshot(int sequence, int lastCommandSequence, WorldSnapshotData data, long sentTicks)
    {
        var packet = recvedSnapshot.Packet;
        packet.SnapshotSequenceNumber = sequence;
        packet.LastCommandSequenceNumber = lastCommandSequence;
        // Copied because the server reuses the source snapshot on its next frame.
        data.CopyTo(packet.LastData);
        recvedSnapshot.LatencyTickTime = DateTime.Now.Ticks - sentTicks;
        // The byte count is each array's length times its element size, with a Vec3 counted as
        // three 4-byte floats: 10 bytes, 2 ushorts and 3 Vec3s give 10 + 4 + 36 = 50.
        recvedSnapshot.RecvLength = data.Bytes.Length + data.Ushorts.Length * 2 + data.Ints.Length * 4
            + data.ULongs.Length * 8 + data.Floats.Length * 4 + data.Vec3s.Length * 12;
        snapshotRecved = true;
        presenter.WorldSnapshotPacketView?.Invoke(recvedSnapshot);
    }

    public void WorldSnapshotSimulate(Action<int, EntityRecvedSnapshot, EntityUserCommandTable[], int> simulate)
    {
        if (!snapshotRecved) return;
        // Math.Max keeps the slot at 0 while no command has been sent (sequence -1).
        simulate(NetworkingModulesDataAccess.MaxEntry, recvedSnapshot, myCommands, Math.Max(commandSequence, 0) % TableSize);
    }

    public void ClientSendStream(Stream stream)
    {
        // A host or single play passes the caller's stream to its own server side unchanged; a
        // remote client sends a copy.
        if (hasLocalServer && hasLocalClient) presenter.ServerRecvStream(dataAccess.MyEntryNumber, stream);
        else remoteServer?.presenter.ServerRecvStream(dataAccess.MyEntryNumber, copy(stream));
    }

    public void ServerSendAllClientsStream(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        if (hasLocalClient)
        {
            // Rewound so the local reader starts at the first byte.
            stream.Seek(0, SeekOrigin.Begin);
            presenter.OnClientRecvStream?.Invoke(command, stream);
        }
        for (int e = 0; e < remoteClients.Length; e++)
        {
            // Each remote client gets its own copy, so one reader's position never moves
            // another's.
            if (remoteClients[e] != null && dataAccess.IsConnectClient(e)) remoteClients[e].presenter.OnClientRecvStream?.Invoke(command, copy(stream));
        }
    }

    // What goes over the transport is the stream's bytes.
    private static Stream copy(Stream stream)
    {
        // An MLAPI NetworkBuffer is rebuilt from its bytes so the receiver gets the same buffer
        // type.
        if (stream is MLAPI.Serialization.NetworkBuffer bits) return new MLAPI.Serialization.NetworkBuffer(bits.ToArray());
        var bytes = new MemoryStream();
        stream.Seek(0, SeekOrigin.Begin);
        stream.CopyTo(bytes);
        // Rewound so the receiver reads from the start.
        bytes.Seek(0, SeekOrigin.Begin);
        return bytes;
    }
}
