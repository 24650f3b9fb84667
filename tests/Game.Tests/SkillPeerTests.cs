using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Skills on a client peer: Ailes Maudites, Botan's ghost and Chiamo's wings, used on the host, reach a client through
// the world snapshot the host sends (the skill sync) and the client's stores show them following the caster.
public partial class BattleTests
{
    static readonly int[] PeerSkills = { (int)CharacterConst.SkillID.AilesMaudites, (int)CharacterConst.SkillID.BotanEquipGhost, (int)CharacterConst.SkillID.ChiamoHeavenWings };

    // The entry-0 object of each of the three pools, null where none is out for entry 0.
    static int[] ActiveFor0() => new[]
    {
        Object.FindObjectsOfType<AilesMauditesHitCollider>().Count(a => a.ActivatePlayerEntryNumber == 0),
        Object.FindObjectsOfType<BotanEquipGhostEffect>().Count(a => a.ActivatePlayerEntryNumber == 0),
        Object.FindObjectsOfType<ChiamoHeavenWingsEffectArea>().Count(a => a.ActivatePlayerEntryNumber == 0),
    };

    [Fact]
    public void AreaSkillsUsedOnTheHostShowOnTheClientFollowingTheCaster()
    {
        // The host: entry 0 presses each skill in turn on the cabinet once its gauge is full; the snapshots the host sends
        // after each use (to its own local client too) are kept; the host shows one object for each use.
        var host = StartMatch(NetworkingModulesDataAccess.Mode.Host, new[] { 0 });
        int played = 0;
        host.Stores.SkillDataStore.OnPlaySkill += (e, id) => played++;
        WorldSnapshotData lastSent = null, useSent = null;
        int marked = int.MaxValue;
        // The first snapshot sent after a use carries it.
        host.Hub.NetworkingModulesPresenterEventHub.WorldSnapshotPacketView += s =>
        {
            s.Packet.LastData.CopyTo(lastSent = new WorldSnapshotData());
            if (useSent == null && played >= marked) useSent = lastSent;
        };
        WorldSnapshotData Sent()
        {
            lastSent = null;
            RunUntil(() => lastSent != null, 120);
            return lastSent;
        }
        var sent = PeerSkills.Select((id, i) =>
        {
            host.Stores.SkillDataStore.SetSkill(0, id, 1, 2, 1);
            WaitForFullGauge(host);
            marked = played + 1;
            useSent = null;
            Press(BooleanInputType.SkillButton);
            RunUntil(() => useSent != null, 120);
            var use = (use: useSent, after: Sent());
            Engine.Run(4);
            Assert.Equal(1, ActiveFor0()[i]);
            return use;
        }).ToArray();
        host.NetUseCase.Shutdown();

        // The client: its own battle on the same stage, joined to a host over the loopback transport, that delivers
        // those snapshots.
        Engine.Reset();
        var server = new NetworkingModulesUseCase(new NetworkingModulesPresenterEvent(), new GameObject("server").AddComponent<NetworkingModulesDataAccess>());
        server.Start(NetworkingModulesDataAccess.Mode.Host, NetworkingsCommandLineArgs.ServerAddress);
        var client = StartMatch(NetworkingModulesDataAccess.Mode.Client, new[] { 0, 1 });
        Assert.True(client.NetDA.IsClient);
        Lobby(client, new[] { 0, 1 }, GameConstants.Role.Oni);
        client.GameMasterUseCase.ClientPlayerEntryNumber(1);
        Assert.False(client.Stores.IsServer);
        Assert.Null(client.Stores.RuleJudgements.SkillJudgement);
        var caster = client.Stores.BattlePlayerUnitRoot.BattlePlayerUnits[0];
        void Deliver(WorldSnapshotData data)
        {
            server.GetWorldSnapshotNextData(out var next);
            data.CopyTo(next);
            server.ServerFrameUpdate();
            Engine.Run(4);
        }
        // The host's snapshots flow from the join on (the client passes over the first one, numbered like its start).
        Deliver(sent[0].after);
        Deliver(sent[0].after);
        Assert.Equal(new[] { 0, 0, 0 }, ActiveFor0());
        for (int i = 0; i < PeerSkills.Length; i++)
        {
            client.Stores.SkillDataStore.SetSkill(0, PeerSkills[i], 1, 2, 1);
            Deliver(sent[i].use);
            Deliver(sent[i].after);
            Assert.Equal(Enumerable.Range(0, 3).Select(k => k <= i ? 1 : 0), ActiveFor0());
        }
        var area = Object.FindObjectsOfType<AilesMauditesHitCollider>().Single(a => a.ActivatePlayerEntryNumber == 0);
        var ghost = Object.FindObjectsOfType<BotanEquipGhostEffect>().Single(a => a.ActivatePlayerEntryNumber == 0);
        caster.Rigidbody.position = new Vector3(3, 0, 40);
        Engine.Run(1);
        Assert.Equal(caster.Rigidbody.position, area.transform.position);
        Assert.Equal(caster.Rigidbody.position, ghost.transform.position);

        // What the area reaches is judged on the server: the client's area reaches the runner and downs nobody there.
        bool reached = false;
        area.OnTriggerEnterPlayer += (_, col) => reached |= col.GetComponentInParent<BattlePlayerUnit>()?.EntryNumber == 1;
        client.Stores.BattlePlayerUnitRoot.BattlePlayerUnits[1].Rigidbody.position = caster.Rigidbody.position + Vector3.forward;
        Engine.Run(3);
        Assert.True(reached);
        Assert.False(client.Stores.BattleTeamStore.Member(1).IsDown);

        // The client takes its areas in again on the same follow time as the host.
        RunUntil(() => ActiveFor0().Sum() == 0, 60 * 6);
        Assert.Equal(new[] { 0, 0, 0 }, ActiveFor0());
        server.Shutdown();
    }
}
