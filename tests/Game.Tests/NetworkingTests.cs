using System;
using ChaseGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class NetworkingTests
{
    /// <summary>
    /// Reset runs before the loads so master and system data land in fresh engine state rather than
    /// being cleared afterwards.
    /// </summary>
    public NetworkingTests()
    {
        Engine.Reset();
        MasterDataManager.LoadMasterData();
        SystemDataManager.Instance.GetSystemData(null);
    }

    /// <summary>
    /// Polls done before each step and stops as soon as it holds, then checks done once more after
    /// the loop, so a condition met on the final step still passes. It sleeps 1 ms when i is 0, 8,
    /// 16 and so on, which lets wall-clock-based code advance; with frames 60 that is at most 60
    /// steps and 8 sleeps.
    /// </summary>
    static bool RunUntil(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Engine.Step();
            if (i % 8 == 0) System.Threading.Thread.Sleep(1);
        }
        return done();
    }

    // The NetworkingMLAPI sub-scene runs the game master in single play through the sub-phases into the lobby, and the
    // snapshot the server side sends reaches the client side carrying the phase.
    [Fact]
    public void SinglePlayRunsThePhasesIntoTheLobbyAndSendsSnapshots()
    {
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        // The presenter appearing is taken as the sign that the additive scene has finished
        // loading.
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectMatchMakeModePresenter>() != null, 60));
        var hub = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>();
        EntityRecvedSnapshot last = null;
        // The handler is subscribed before play starts so no snapshot is missed; last only ever
        // holds the most recent one.
        hub.NetworkingModulesPresenterEventHub.WorldSnapshotPacketView += s => last = s;
        var stores = hub.GameMasterDataAccessEventHub.GameMainDataStores;
        Assert.Equal(GameMainPhaseDefine.Phase.PREREAD, stores.PhaseStore.Phase);

        MatchingTests.Touch("SinglePlayButton");
        Assert.True(RunUntil(() => stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Lobby, 600));
        Assert.True(hub.NetworkingModulesDataAccess.IsSingle);

        // One entity is reused for every poll, and each read overwrites its WorldSnapshot.
        var read = new NetworkingGameMasterWorldSnapshotEntity();
        Assert.True(RunUntil(() =>
        {
            if (last == null) return false;
            // A snapshot sent during an earlier phase decodes to a different hash, so the poll
            // returns false and keeps stepping until a snapshot from the lobby phase arrives.
            read.WorldSnapshotBufferRead(last.Packet.LastData);
            return read.WorldSnapshot.PhaseHash == stores.PhaseStore.PhaseHash;
        }, 600));
        // If both hashes were zero, the equality above would hold trivially, so this assertion
        // rules that out.
        Assert.NotEqual(0, stores.PhaseStore.PhaseHash);
    }

    // The snapshot written by the server side reads back to the same state, and writing that again gives the same bits.
    [Fact]
    public void SnapshotWrittenAndReadBackIsTheSame()
    {
        var server = new NetworkingGameMasterWorldSnapshotEntity();
        var ws = server.WorldSnapshot;
        // StringToHash turns the state path into an int, which is what the snapshot carries.
        ws.PhaseHash = Animator.StringToHash("Base Layer.Game");
        ws.TimeRemain = 123;
        ws.MasterKey.SetNetValue(BattleTeamDefs.EntryTeam.B, 4567);
        var p = ws.Players[2];
        p.Team = BattleTeamDefs.EntryTeam.B;
        p.Role = GameConstants.Role.chaser;
        p.Downed = true;
        p.KillerEntryNumber = -1;   // no killer: must not spill into the flags after it
        p.Position = new Vector3(1.5f, -2f, 30.25f);
        // An empty buffer that the write fills and the client read consumes, so both sides go
        // through the same typed arrays.
        var data = new WorldSnapshotData();
        server.WorldSnapshotBufferWrite(data);

        var client = new NetworkingGameMasterWorldSnapshotEntity();
        client.WorldSnapshotBufferRead(data);
        var rs = client.WorldSnapshot;
        Assert.Equal(ws.PhaseHash, rs.PhaseHash);
        Assert.Equal(123, rs.TimeRemain);
        Assert.Equal(4567, rs.MasterKey.GetNetValue(BattleTeamDefs.EntryTeam.B));
        var rp = rs.Players[2];
        Assert.Equal(BattleTeamDefs.EntryTeam.B, rp.Team);
        Assert.Equal(GameConstants.Role.chaser, rp.Role);
        Assert.True(rp.Downed);
        Assert.False(rp.Invincible);
        Assert.False(rp.EnableCharge);
        Assert.Equal(p.Position, rp.Position);

        // Writing again from the decoded state and comparing every typed array element by element
        // shows the format loses nothing; any field dropped or mis-ordered by the read would show
        // up here.
        var again = new WorldSnapshotData();
        client.WorldSnapshotBufferWrite(again);
        Assert.Equal(data.Bytes, again.Bytes);
        Assert.Equal(data.Ints, again.Ints);
        Assert.Equal(data.Ushorts, again.Ushorts);
        Assert.Equal(data.ULongs, again.ULongs);
        Assert.Equal(data.Vec3s, again.Vec3s);
    }

    // A client's table of commands as the server holds it.
    class CommandTable : IInputNetworkingModules
    {
        /// <summary>
        /// A ring of 8 packets indexed by seq % 8, so seq 12 lands in slot 4 and seq 6 in slot 6. A
        /// later sequence in the same slot replaces the earlier one.
        /// </summary>
        public readonly ClientUserCommandPacket[] Packets = new ClientUserCommandPacket[8];
        /// <summary>
        /// Holds a sequence number, not a slot; ClientsCommandApply hands the callback Head % 8 as
        /// the head index.
        /// </summary>
        public int Head;
        public CommandTable() { for (int i = 0; i < Packets.Length; i++) Packets[i] = new ClientUserCommandPacket(); }
        public void Put(int seq, byte buttons, float h)
        {
            var e = new NetworkingGameMasterClientCommandEntity { ButtonMask = buttons, LeverH = h };
            var packet = Packets[seq % Packets.Length];
            packet.CommandSequenceNumber = seq;
            e.ClientCommandBufferWrite(packet.CommandData);
        }
        public int GetMyEntryNumber() => -1;
        public bool IsAsClientConnecting(out int entryNumber) { entryNumber = -1; return false; }
        public void GetClientCommandNextData(out ClientUserCommandData ccData) => ccData = null;
        public void ClientFrameUpdate() { }
        public void WorldSnapshotSimulate(Action<int, EntityRecvedSnapshot, EntityUserCommandTable[], int> simulate) { }
        /// <summary>
        /// Always reports the commands as coming from entry 1.
        /// </summary>
        public void ClientsCommandApply(Action<int, ClientUserCommandPacket[], int> apply) => apply(1, Packets, Head % Packets.Length);
        public void GetWorldSnapshotNextData(out WorldSnapshotData wsData) => wsData = null;
        public void ServerFrameUpdate() { }
    }

    // Commands that arrive out of order take effect by sequence number: the buttons of every command since the last applied
    // are OR-ed, the lever keeps the value of the latest, and a lost command adds nothing.
    [Fact]
    public void ClientCommandsApplyBySequenceNumber()
    {
        var gm = new NetworkingGameMasterUseCase(null, null);
        var server = new GameMasterWorldSnapshot(gm, null);
        var applied = new ClientCommandApplyEvent();
        byte buttons = 0; float h = 0;
        // Records the buttons and lever of the input passed for the step and ignores a null input.
        applied.OnPlayerInputFixedUpdate = (entry, input) => { if (input != null) { buttons = input.ButtonMask(); h = input.H; } };
        var table = new CommandTable();
        table.Put(2, 0x01, 0f);
        table.Head = 2;
        // Nothing has been applied yet, so command 2 alone yields 0x01.
        server.OnServerInputFixedUpdate(table, applied, -1);
        Assert.Equal(0x01, buttons);

        table.Put(6, 0x08, -1f);
        table.Put(3, 0x02, 1f);
        table.Put(5, 0x10, 0f);
        table.Put(12, 0x20, 0.5f);  // overwrites the slot of 4: command 4 is lost
        table.Put(6, 0x08, -1f);
        table.Head = 6;
        // After sequence 2, the server walks 3, 4, 5 and 6. Slot 4 holds sequence 12, not 4, so it
        // adds nothing. The buttons OR to 0x02 | 0x10 | 0x08 = 0x1A, and the lever takes -1 from
        // command 6, the latest.
        server.OnServerInputFixedUpdate(table, applied, -1);
        Assert.Equal(0x02 | 0x10 | 0x08, buttons);
        Assert.Equal(-1f, h);
    }

    // Host and client over the loopback transport at the address the setting names: the client's command reaches the host
    // under its entry, and the host's snapshot reaches the client with the last command the host applied.
    [Fact]
    public void HostAndClientExchangeACommandAndASnapshot()
    {
        // Each side gets its own presenter and a DataAccess component on a fresh GameObject; the
        // out parameters let the test reach them afterwards.
        NetworkingModulesUseCase Make(out NetworkingModulesPresenterEvent presenter, out NetworkingModulesDataAccess modules)
        {
            presenter = new NetworkingModulesPresenterEvent();
            return new NetworkingModulesUseCase(presenter, modules = new GameObject("net").AddComponent<NetworkingModulesDataAccess>());
        }
        var host = Make(out var hostEvents, out var hostModules);
        var client = Make(out _, out var clientModules);
        host.Start(NetworkingModulesDataAccess.Mode.Host, NetworkingsCommandLineArgs.ServerAddress);
        client.Start(NetworkingModulesDataAccess.Mode.Client, NetworkingsCommandLineArgs.ServerAddress);
        int connected = -1;
        // The first client to join gets entry 1, which the later disconnect check also relies on.
        Assert.Equal(1, client.GetMyEntryNumber());
        Assert.True(client.IsAsClientConnecting(out connected));

        // The client fills the first byte of its next command buffer in place, and
        // ClientFrameUpdate then sends it.
        client.GetClientCommandNextData(out var command);
        command.Bytes[0] = 0x05;
        client.ClientFrameUpdate();
        int fromEntry = -1; byte sent = 0;
        // The host's callback keeps only entry 1 and reads the packet at the head index it is
        // given.
        host.ClientsCommandApply((entry, packets, head) => { if (entry == 1) { fromEntry = entry; sent = packets[head].CommandData.Bytes[0]; } });
        Assert.Equal((1, (byte)0x05), (fromEntry, sent));

        host.GetWorldSnapshotNextData(out var snapshot);
        // The value is written into the host's next snapshot buffer and then sent by
        // ServerFrameUpdate.
        snapshot.Ints[1] = 77;
        host.ServerFrameUpdate();
        int time = 0, lastCommand = -1;
        client.WorldSnapshotSimulate((count, recved, commands, head) => { time = recved.Packet.LastData.Ints[1]; lastCommand = recved.Packet.LastCommandSequenceNumber; });
        // The snapshot carries 0 as the last applied command, which is the sequence number of the
        // single command the client sent.
        Assert.Equal((77, 0), (time, lastCommand));

        // The host lets the client go: its entry is reported for the CPU to take, and the client plays on alone.
        int left = -1;
        // The handler has to be set before DisconnectClient or the report is missed.
        hostEvents.OnClientDisconnected = (id, entry) => left = entry;
        hostModules.DisconnectClient(1);
        Assert.Equal(1, left);
        Assert.True(clientModules.IsSingle);
        // After the host lets it go, the client keeps entry 1 while running as single play.
        Assert.Equal(1, client.GetMyEntryNumber());
        host.Shutdown();
    }

    // The operator's debug commands act only where the server runs: before a mode starts nothing changes, in single play the
    // score is set.
    [Fact]
    public void DebugCommandsActOnlyWhereTheServerRuns()
    {
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectMatchMakeModePresenter>() != null, 60));
        var hub = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>();
        var keys = hub.GameMasterDataAccessEventHub.GameMainDataStores.MasterKeyStore;
        hub.GameMasterController.DebugScore(5, 7);
        // Before any mode has started, DebugScore leaves team B's master key power at 0.
        Assert.Equal(0, keys.ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam.B));

        MatchingTests.Touch("SinglePlayButton");
        // Waiting only for single play to begin, not for the lobby, is enough for the server side
        // to accept the command.
        Assert.True(RunUntil(() => hub.NetworkingModulesDataAccess.IsSingle, 60));
        hub.GameMasterController.DebugScore(5, 7);
        Assert.Equal(7, keys.ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam.B));
    }

    /// <summary>
    /// Counts ServerFrameUpdate calls and hands out the same snapshot buffer every time.
    /// </summary>
    class Sink : IInputNetworkingModules
    {
        readonly WorldSnapshotData data = new WorldSnapshotData();
        public int Sent;
        public int GetMyEntryNumber() => -1;
        public bool IsAsClientConnecting(out int entryNumber) { entryNumber = -1; return false; }
        public void GetClientCommandNextData(out ClientUserCommandData ccData) => ccData = null;
        public void ClientFrameUpdate() { }
        public void WorldSnapshotSimulate(Action<int, EntityRecvedSnapshot, EntityUserCommandTable[], int> simulate) { }
        public void ClientsCommandApply(Action<int, ClientUserCommandPacket[], int> apply) { }
        public void GetWorldSnapshotNextData(out WorldSnapshotData wsData) => wsData = data;
        public void ServerFrameUpdate() => Sent++;
    }

    // The server sends a world snapshot at most every 50 ms.
    [Fact]
    public void SnapshotsAreSentAtMostEvery50ms()
    {
        // Unlike the command test above, this use case gets a real presenter and data access.
        var gm = new NetworkingGameMasterUseCase(new GameMasterPresenterEventSO(), new GameObject("gm").AddComponent<GameMasterDataAccess>());
        var server = new GameMasterWorldSnapshot(gm, null);
        var sink = new Sink();
        server.OnServerSnapshotUpdate(sink);
        server.OnServerSnapshotUpdate(sink);
        // Two calls back to back produce one send, because the second falls inside the 50 ms
        // window.
        Assert.Equal(1, sink.Sent);
        System.Threading.Thread.Sleep(60);
        // After a 60 ms sleep, more than 50 ms has passed, so this call sends again.
        server.OnServerSnapshotUpdate(sink);
        Assert.Equal(2, sink.Sent);
    }

    // The client's own commands, and the server's latest snapshot as it arrived.
    class ClientSide : Sink, IInputNetworkingModules
    {
        /// <summary>
        /// Head here is a slot index set by Sent, not a sequence number as in CommandTable.
        /// </summary>
        public readonly EntityUserCommandTable[] Commands = new EntityUserCommandTable[8];
        public readonly EntityRecvedSnapshot Snapshot = new EntityRecvedSnapshot();
        public int Head;
        public ClientSide() { for (int i = 0; i < Commands.Length; i++) Commands[i] = new EntityUserCommandTable(); }
        public void Sent(int seq, byte buttons)
        {
            var packet = Commands[seq % Commands.Length].CommandPacket;
            packet.CommandSequenceNumber = seq;
            new NetworkingGameMasterClientCommandEntity { ButtonMask = buttons }.ClientCommandBufferWrite(packet.CommandData);
            Head = seq % Commands.Length;
        }
        /// <summary>
        /// Listing IInputNetworkingModules again on ClientSide makes interface calls map to these
        /// new members instead of Sink's versions.
        /// </summary>
        public new int GetMyEntryNumber() => 1;
        /// <summary>
        /// Passes 6 as the count, along with the received snapshot, the command ring and the head
        /// slot.
        /// </summary>
        public new void WorldSnapshotSimulate(Action<int, EntityRecvedSnapshot, EntityUserCommandTable[], int> simulate) => simulate(6, Snapshot, Commands, Head);
    }

    // The client rebuilds its input from the latest snapshot plus the commands sent since: each command once, the one the last
    // frame merged not again.
    [Fact]
    public void ClientReplaysEachCommandSinceTheSnapshotOnce()
    {
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        // Waits for the controller's use case to exist, since GameMasterClientCommand is built
        // from it.
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<NetworkingEventHub>()?.GameMasterController.UseCase != null, 60));
        var hub = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>();
        var client = new GameMasterClientCommand(hub.GameMasterController.UseCase, hub);
        var applied = new ClientCommandApplyEvent();
        byte mine = 0;
        applied.OnPlayerInputFixedUpdate = (entry, input) => { if (entry == 1) mine = input?.ButtonMask() ?? 0; };
        var side = new ClientSide();
        // Called once before any command has been sent.
        client.OnClientUpdate(side, applied);
        side.Sent(1, 0x01);
        side.Sent(2, 0x02);
        side.Snapshot.Packet.SnapshotSequenceNumber = 1;
        side.Snapshot.Packet.LastCommandSequenceNumber = 2;
        // The snapshot acknowledges command 2, and commands 1 and 2 are merged, giving 0x01 | 0x02
        // = 0x03.
        client.OnClientInputFixedUpdate(side, applied);
        Assert.Equal(0x03, mine);

        side.Sent(3, 0x04);
        client.OnClientInputFixedUpdate(side, applied);
        // The result is 0x04 rather than 0x07, so commands 1 and 2, already merged by the previous
        // frame, are not applied again.
        Assert.Equal(0x04, mine);
    }
}
