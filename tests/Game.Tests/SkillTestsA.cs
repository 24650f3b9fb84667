using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Skills, first half: Kagiko's fan, Jouka's slash, Ailes Maudites' areas, Botan's ghost and Chiamo's wings, each
// pressed on the cabinet by the client in a battle on the project's stage, as BattleTests sets the battle up.
public partial class BattleTests
{
    // Kagiko's AoE (character 1's own skill): the client's runner, its gauge full, meets a CPU chaser coming for it and
    // presses the skill button facing it; the fan is broadcast and raised on every peer ahead of the runner, its boxes rise
    // row by row from the road and the chaser walking into them is downed before it reaches the runner, credited to the
    // user; a press right after, with the gauge empty, is refused; after its life the fan is gone.
    [Fact]
    public void KagikoAoEFanDownsChaserAhead()
    {
        var m = StartBattle(chara: 1, runFirst: true);
        int downedBy = -1, played = 0;
        var chaser = MeetChaser(m, 3f);
        m.Stores.BattleTeamStore.OnDown += (killer, t, _) => { if (t == chaser.EntryNumber) downedBy = killer; };
        m.Stores.SkillDataStore.OnPlaySkill += (e, id) => played++;
        var at = m.Me.Rigidbody.position;
        Press(BooleanInputType.SkillButton);
        RunUntil(() => downedBy >= 0 || m.Me.TeamMember.IsDown, 60);
        var fan = Assert.Single(Object.FindObjectsOfType<KagikoAoE>(), a => a.ActivatePlayerEntryNumber == 0 && a.LeftTime > 0);
        Assert.True((fan.transform.position - at).magnitude < 0.2f);
        Assert.Equal(0, downedBy);
        Assert.False(m.Me.TeamMember.IsDown);
        Press(BooleanInputType.SkillButton);
        Engine.Run(3);
        Assert.Equal(1, played);
        Engine.Run(100);
        Assert.Equal(0f, fan.LeftTime);
        Assert.DoesNotContain(fan.GetComponentsInChildren<KagikoAoESingleCollider>(), b => b.transform.Find("hitBoxCollider").gameObject.activeSelf);
    }

    // Jouka's slash: released at once it cuts its smallest fan ahead of the user, broadcast to every peer; the clusters'
    // hit boxes down the runner in reach, credited to the user, and the slash is free again after its cut.
    [Fact]
    public void JoukaSlashDownsRunnerAhead()
    {
        var m = StartSkillBattle((int)CharacterConst.SkillID.JoukaSlash, 2f);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, t, _) => { if (t == 1) downedBy = killer; };
        var at = m.Me.Rigidbody.position;
        Press(BooleanInputType.SkillButton);
        Engine.Run(3);
        var slash = Assert.Single(Object.FindObjectsOfType<JoukaSlash>(), s => s.ActivatePlayerEntryNumber == 0);
        Assert.True((slash.transform.position - at).magnitude < 0.1f);
        RunUntil(() => downedBy >= 0, 30);
        Assert.Equal(0, downedBy);
        Engine.Run(40);
        Assert.Equal(-1, slash.ActivatePlayerEntryNumber);
        Assert.Equal(-1, slash.activeSkillId);
    }

    // Ailes Maudites: its area follows the user, who walks on toward the runner standing ahead; the runner entering the
    // area is downed, credited to the user; after its time the area is gone.
    [Fact]
    public void AilesMauditesAreaFollowsUserAndDownsRunner()
    {
        var m = StartSkillBattle((int)CharacterConst.SkillID.AilesMaudites, 10f);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, t, _) => { if (t == 1) downedBy = killer; };
        Press(BooleanInputType.SkillButton);
        Engine.Run(3);
        var area = Assert.Single(Object.FindObjectsOfType<AilesMauditesHitCollider>(), a => a.ActivatePlayerEntryNumber == 0);
        Stick(Vector3.forward);
        Engine.Run(30);
        Assert.True((area.transform.position - m.Me.Rigidbody.position).magnitude < 0.2f);
        Assert.Equal(-1, downedBy);
        RunUntil(() => downedBy >= 0, 60);
        Stick(Vector3.zero);
        Assert.Equal(0, downedBy);
        Assert.True((m.Units[1].Rigidbody.position - m.Me.Rigidbody.position).magnitude > BattlePlayerUnitRoot.CatchDistance);
        RunUntil(() => area.ActivatePlayerEntryNumber < 0, 60 * 6);
        Assert.False(area.transform.Find("hitCollider").gameObject.activeSelf);
    }

    // Botan's ghost: it follows its user, who walks on toward the runner standing ahead; the runner touching it is stunned
    // for the skill's effect time, its character in its Stun state; after its time the ghost no longer reaches anyone.
    [Fact]
    public void BotanGhostStunsRunnerTouchingIt()
    {
        var m = StartSkillBattle((int)CharacterConst.SkillID.BotanEquipGhost, 10f);
        var stun = (ServerStunJudgement)m.Stores.RuleJudgements.Stun;
        var runner = m.Units[1].Player.StateBehaviour;
        Press(BooleanInputType.SkillButton);
        Engine.Run(3);
        var ghost = Assert.Single(Object.FindObjectsOfType<BotanEquipGhostEffect>(), a => a.ActivatePlayerEntryNumber == 0);
        Stick(Vector3.forward);
        Engine.Run(30);
        Assert.True((ghost.transform.position - m.Me.Rigidbody.position).magnitude < 0.2f);
        Assert.Equal(0f, stun.StunTimeLeft(1));
        RunUntil(() => stun.StunTimeLeft(1) > 0f, 60);
        Stick(Vector3.zero);
        Assert.InRange(stun.StunTimeLeft(1), 0.9f, 1f);
        Assert.Equal(PlayerCharaStateKey.STATE_HASH_STUN, runner.CurrentHash);
        RunUntil(() => stun.StunTimeLeft(1) == 0f, 70);
        Engine.Run(2);
        Assert.NotEqual(PlayerCharaStateKey.STATE_HASH_STUN, runner.CurrentHash);
        RunUntil(() => ghost.ActivatePlayerEntryNumber < 0, 60 * 6);
        Assert.False(ghost.transform.Find("hitCollider").gameObject.activeSelf);
    }

    // Chiamo's heaven wings: the area lands on the user and drains the dash gauge of the other team's players in it;
    // after the skill's effect time (3 s at level 1) it closes, reporting the players still inside as gone.
    [Fact]
    public void ChiamoWingsDrainRunnersDashGaugeThenClose()
    {
        var m = StartSkillBattle((int)CharacterConst.SkillID.ChiamoHeavenWings, 1.2f);
        var dash = m.Stores.RuleJudgements.DashGauge;
        Assert.Equal(100, dash.GaugeRate(1));
        int exited = -1;
        foreach (var a in ((ChiamoHeavenWingsDataStore)m.Stores.SyncStageObjects.ChiamoHeavenWingsDataStore).ChiamoHeavenWingsEffects)
            a.OnTriggerExitPlayer += (_, col) => exited = col.GetComponentInParent<BattlePlayerUnit>().EntryNumber;
        var at = m.Me.Rigidbody.position;
        Press(BooleanInputType.SkillButton);
        Engine.Run(3);
        var area = Assert.Single(Object.FindObjectsOfType<ChiamoHeavenWingsEffectArea>(), a => a.ActivatePlayerEntryNumber == 0);
        Assert.True((area.transform.position - at).magnitude < 0.1f);
        Assert.InRange(dash.GaugeRate(1), 0, 5);
        Assert.Equal(100, dash.GaugeRate(0));

        Engine.Run(165);
        Assert.Equal(0, area.ActivatePlayerEntryNumber);
        RunUntil(() => area.ActivatePlayerEntryNumber < 0, 30);
        Assert.False(area.transform.Find("hitCollider").gameObject.activeSelf);
        Assert.Equal(1, exited);
    }
}
