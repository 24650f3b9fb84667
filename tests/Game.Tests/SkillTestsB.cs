using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public partial class BattleTests
{
    // The second half of the skills: Kureha's issen, Miroku's thunderbolt, Miyomi's chokurei and the sakura mochi,
    // each pressed on the cabinet by the client in a battle on the project's stage (the battle's helpers above).
    public class SkillTestsB
    {
        public SkillTestsB() => Engine.Reset();

        static float Stun(Match m, int entry) => ((ServerStunJudgement)m.Stores.RuleJudgements.Stun).StunTimeLeft(entry);

        // Kureha: the skill shows the omen over the user; the button let go, the unit fires and the slash, broadcast by
        // the server, runs 25 m ahead in 0.5 s: its blade downs the runner 10 m ahead, credited to the user, its edge
        // stuns it for the skill's effect time (2 s at level 1); then slash and omen end.
        [Fact]
        public void KurehaIssenSlashDownsRunnerAhead()
        {
            var m = StartSkillBattle((int)CharacterConst.SkillID.KurehaIssen, 10f);
            int downedBy = -1;
            m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == 1) downedBy = killer; };
            var omen = UnityEngine.Object.FindObjectsOfType<KurehaIseenOmenManager>();
            Assert.DoesNotContain(omen, x => x.IsActive);
            var state = m.Me.Player.StateBehaviour;
            int fired = 0;
            state.OnChangeState += (_, next) => { if (next == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006FIRE) fired++; };

            Press(BooleanInputType.SkillButton);
            RunUntil(() => omen.Any(x => x.IsActive), 5);
            var aiming = Assert.Single(omen, x => x.IsActive);
            Assert.Equal(0, aiming.ActPlayerEntryNumber);
            RunUntil(() => fired > 0, 5);
            Assert.Equal(1, fired);
            var slash = Assert.Single(UnityEngine.Object.FindObjectsOfType<KurehaIssenEffectHitBox>(), x => x.name.StartsWith("hitBox") && x.gameObject.activeInHierarchy);
            RunUntil(() => downedBy >= 0, 30);
            Assert.Equal(0, downedBy);
            Assert.InRange(Stun(m, 1), 1.5f, 2.01f);
            Assert.True((slash.transform.position - m.Me.Rigidbody.position).z > 9f);
            Engine.Run(30);
            Assert.False(slash.gameObject.activeInHierarchy);
            Assert.False(aiming.IsActive);
        }

        // Miroku: four strikes fall 10, 20, 30 and 40 m ahead on the ground, 0.2 s apart; after the 1.25 s omen the first
        // lightning stuns the runner 10 m ahead for 3 s and its field slows it until the field ends 10 s after the strike.
        [Fact]
        public void MirokuThunderboltStunsAndSlowsRunnerAhead()
        {
            var m = StartSkillBattle((int)GameConstants.SkillType.QIN_MIROKULIGHTNING, 10f);
            var speed = m.Units[1].SpeedRate;
            var at = m.Me.Rigidbody.position;

            Press(BooleanInputType.SkillButton);
            Engine.Run(50);
            var used = UnityEngine.Object.FindObjectsOfType<MirokuThunderbolt>().Where(x => x.ActivatePlayerEntryNumber == 0).OrderBy(x => x.transform.position.z).ToArray();
            Assert.Equal(new[] { 10f, 20f, 30f, 40f }, used.Select(x => Mathf.Round(x.transform.position.z - at.z)));
            Assert.All(used, x => Assert.Equal(0f, x.transform.position.y, 3));
            Assert.Equal(0f, Stun(m, 1));

            RunUntil(() => Stun(m, 1) > 0f, 60);
            Assert.InRange(Stun(m, 1), 2.9f, 3.01f);
            Engine.Run(2);
            Assert.Equal(0.85f, speed.Value, 3);
            Engine.Run(60 * 9);
            Assert.Equal(0.85f, speed.Value, 3);
            RunUntil(() => speed.Value == 1f, 60 * 2, paced: false);
            Assert.Equal(1f, speed.Value);
            Assert.Equal(-1, used[0].ActivatePlayerEntryNumber);
        }

        // Miyomi: the client's chaser presses the skill button once its gauge is full; a circle appears on each runner still
        // up and chases it; after 3 s the runners inside are held for the skill's effect time (5 s at level 1), their
        // characters in the Stun state, and the circles are gone; the user's own team is left alone.
        [Fact]
        public void MiyomiChokureiCirclesHoldRunnersAfterThreeSeconds()
        {
            var m = StartSkillBattle((int)GameConstants.SkillType.MiyomiChokurei, 5f);
            MiyomiChokureiChaseObject[] circles() => UnityEngine.Object.FindObjectsOfType<MiyomiChokureiChaseObject>();
            Assert.Empty(circles());

            Press(BooleanInputType.SkillButton);
            RunUntil(() => circles().Length > 0, 5);
            Assert.Equal(3, circles().Length);
            Engine.Run(150);
            Assert.Equal(0f, Stun(m, 1) + Stun(m, 3) + Stun(m, 5));

            RunUntil(() => Stun(m, 1) + Stun(m, 3) + Stun(m, 5) > 0f, 60);
            var held = new[] { 1, 3, 5 }.Where(e => Stun(m, e) > 0f).ToArray();
            Assert.NotEmpty(held);
            Assert.All(held, e => Assert.InRange(Stun(m, e), 4.9f, 5.01f));
            Assert.All(held, e => Assert.Equal(PlayerCharaStateKey.STATE_HASH_STUN, m.Units[e].Player.StateBehaviour.CurrentHash));
            Assert.All(new[] { 0, 2, 4 }, e => Assert.Equal(0f, Stun(m, e)));
            Engine.Run(60);
            Assert.Empty(circles());
        }

        // Sakura mochi: thrown ahead at 15 m/s by the server's broadcast, it stops on the runner 5 m ahead and stuns it
        // for 1 s; the slot is freed a second later.
        [Fact]
        public void SakuraMochiStopsOnRunnerAndStunsIt()
        {
            var m = StartSkillBattle((int)GameConstants.SkillType.TsubakiInvite, 5f);
            var at = m.Me.Rigidbody.position;

            Press(BooleanInputType.SkillButton);
            ThrowSakuraMochi mochi() => UnityEngine.Object.FindObjectsOfType<ThrowSakuraMochi>().SingleOrDefault(x => x.ActivatePlayerEntryNumber == 0);
            RunUntil(() => mochi() != null, 5);
            var thrown = mochi();
            Assert.Equal(0f, Stun(m, 1));
            RunUntil(() => Stun(m, 1) > 0f, 40);
            Assert.InRange(Stun(m, 1), 0.9f, 1.01f);
            Engine.Run(2);
            float z = thrown.transform.position.z - at.z;
            Assert.InRange(z, 4f, 5.5f);
            Engine.Run(10);
            Assert.Equal(z, thrown.transform.position.z - at.z);
            Engine.Run(60);
            Assert.False(thrown.gameObject.activeSelf);
            Assert.Equal(-1, thrown.ActivatePlayerEntryNumber);
        }
    }

    // The tower rules beside the key-per-tick and key-notification ones: each distinct path a rule id takes.
    public class TowerRuleTestsB
    {
        public TowerRuleTestsB() => Engine.Reset();

        // Floor 203: 23 caps the client's team key at half, which 54 (race mode) then fills; 54 also keeps two
        // players in play, counting in entry order, and puts the client's later friends out with their CPUs stopped;
        // 50 gives the runners (the other team) one down; 51 speeds the friends up; 52 sets the tower clock; 9 reports once
        // the time left is below its rate; 10 forbids the friends' skills: the client's full gauge plays nothing (on floor
        // 205, without it, the same press plays the skill).
        // Floor 204 (six players standing): 53 sets the client's key to half, and 3 adds 0.02 to it each second; 49
        // halves a human friend's key loss on a stun and 40 refills its dash gauge by half when it gets up (not the
        // other team's); 29 doubles the friends' key pickups, not their losses; 47
        // turns the stage's effect areas off for the friends only. No input of the client's cabinet stuns the client, gives a
        // standing seat key or reports an area entry, so these stay calls of the rules' own judgements.
        // Floor 205 (six players standing, the client's team running): 1 sets the other team's key; 6 leaves the client's
        // team one down; 5 reports when the roles are next ready after the client's team filled its key: the client fills
        // it at the fast charge point, then runs into a standing chaser.
        [Fact]
        public void TowerRulesApplyTheirEffects()
        {
            var m = Floor(203, new[] { 0 });
            var s = m.Stores;
            var units = s.BattlePlayerUnitRoot.BattlePlayerUnits;
            Assert.Equal(500, s.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA));
            Assert.Equal(2, s.SakasamaDataStore.JoinPlayer);
            Assert.Equal(new[] { false, false, true, false, true, false }, units.Select(u => u.IsOutSide));
            Assert.False(s.SyncStageObjects.CpuManager.CpuAgents[2].CpuAgentBrain.IsEnable);
            Assert.True(s.SyncStageObjects.CpuManager.CpuAgents[3].CpuAgentBrain.IsEnable);
            Assert.Equal(1, s.BattleTeamStore.DownRemain);
            Assert.Equal(1.5f, units[0].SpeedRate.Value);
            Assert.Equal(1f, units[1].SpeedRate.Value);
            Assert.InRange(s.BattleTimerStore.TimeLeft, 55, 60);
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, s.SakasamaDataStore.GetRuleStatus(6));
            RunUntil(() => s.BattleTimerStore.TimeLeft < 55, 60 * 5, paced: false);
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.RESULTED, s.SakasamaDataStore.GetRuleStatus(6));
            int played = 0;
            s.SkillDataStore.OnPlaySkill += (e, id) => played += e == 0 ? 1 : 0;
            WaitForFullGauge(m);
            Press(BooleanInputType.SkillButton);
            Engine.Run(2);
            Assert.Equal(0, played);

            Engine.Reset();
            m = Floor(204, Enumerable.Range(0, 6).ToArray());
            s = m.Stores;
            var keys = s.MasterKeyStore;
            int own() => keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
            int time = s.BattleTimerStore.TimeLeft;
            Assert.Equal(500 + (180 - time) * 20, own());
            RunUntil(() => s.BattleTimerStore.TimeLeft == time - 1, 90);
            Assert.Equal(500 + (181 - time) * 20, own());
            RunUntil(() => s.BattleTimerStore.TimeLeft == 180 - 16, 60 * 20, paced: false);
            Assert.Equal(820, own());
            Assert.Equal(0, keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB));

            var stun = (ServerStunJudgement)s.RuleJudgements.Stun;
            var key = (PlayerKeyPowerStore)s.PlayerKeyPowerStore;
            key.ServerAddKeyPower(0, 300);
            key.ServerAddKeyPower(2, 300);
            key.ServerAddKeyPower(1, 300);
            Assert.Equal(new[] { 600, 300, 600 }, new[] { 0, 1, 2 }.Select(key.ServerGetKeyPower));
            stun.Stun(1, 0, 0.1f);
            stun.Stun(0, 1, 0.1f);
            Assert.Equal(550, key.ServerGetKeyPower(0));
            Assert.Equal(200, key.ServerGetKeyPower(1));
            var dash = s.RuleJudgements.DashGauge;
            Engine.Run(12);
            dash.ServerConsumeDashGauge(0, 60f);
            dash.ServerConsumeDashGauge(1, 60f);
            int before = dash.GaugeRate(0);
            stun.Stun(1, 0, 0.1f);
            stun.Stun(0, 1, 0.1f);
            Engine.Run(12);
            Assert.InRange(dash.GaugeRate(0), before + 50, before + 60);
            Assert.InRange(dash.GaugeRate(1), before, before + 10);

            var area = Assert.Single(UnityEngine.Object.FindObjectsOfType<StageEffectArea>());
            var areas = (StageEffectAreaDataStore)s.StageEffectAreaDataStore;
            areas.ServerEnter(0, area);
            areas.ServerEnter(1, area);
            Assert.Equal(-1, areas.EnteredArea(0));
            Assert.Equal(area.Id, areas.EnteredArea(1));

            Engine.Reset();
            m = Floor(205, Enumerable.Range(0, 6).ToArray(), GameConstants.Role.Hito);
            s = m.Stores;
            Assert.Equal(400, s.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB));
            Assert.Equal(1, s.BattleTeamStore.DownRemain);
            var point = Point(m, ChargePoint.ChargeSpeed.Fast);
            SteerTo(m, () => point.position, 0.1f, 60 * 20);
            RunUntil(() => s.MasterKeyStore.IsFull(BattleTeamDefs.EntryTeam.TeamA), 60 * 60, paced: false);
            played = 0;
            s.SkillDataStore.OnPlaySkill += (e, id) => played += e == 0 ? 1 : 0;
            Press(BooleanInputType.SkillButton);
            Engine.Run(2);
            Assert.Equal(1, played);
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, s.SakasamaDataStore.GetRuleStatus(1));
            SteerTo(m, () => m.Me.TeamMember.IsDown ? m.Me.Rigidbody.position : m.Units[1].Rigidbody.position, 0.5f, 60 * 20);
            Assert.Equal(0, s.BattleTeamStore.DownRemain);
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.RESULTED, s.SakasamaDataStore.GetRuleStatus(1));

            // Floor 206, the client's team running (six players, only the client moving), at the stage's fast charge point:
            // 41 keeps a human friend from charging below 0.05 x 1000 key, 46 doubles the friends' charge time, 42 keeps a stun
            // from cancelling its charging. A runner's key comes only from charging, and no input stuns the client: the key
            // it needs and the stun stay calls of the rules' own judgements.
            Engine.Reset();
            m = Floor(206, Enumerable.Range(0, 6).ToArray(), GameConstants.Role.Hito);
            point = Point(m, ChargePoint.ChargeSpeed.Fast);
            s = m.Stores;
            keys = s.MasterKeyStore;
            key = (PlayerKeyPowerStore)s.PlayerKeyPowerStore;
            SteerTo(m, () => point.position, 0.1f, 60 * 20);
            Engine.Run(30);
            Assert.False(key.IsCharging(0));
            Assert.Equal(0, own());
            key.ServerAddKeyPower(0, 50);
            SteerTo(m, () => point.position + new Vector3(0, 0, 3), 0.1f, 60 * 5);
            SteerTo(m, () => point.position, 0.1f, 60 * 5);
            Engine.Run(2);
            s.RuleJudgements.Stun.Stun(1, 0, 0.1f);
            int charged = own();
            float t0 = Time.time;
            RunUntil(() => Time.time - t0 >= 1f, 120, paced: false);
            Assert.True(key.IsCharging(0));
            Assert.InRange(own() - charged, 8, 11);
        }
    }
}
