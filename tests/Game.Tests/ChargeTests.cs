using ChaseGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public partial class BattleTests
{
    // Key power charging: a runner at one of the stage's charge points charges its team's master key over time.
    public class ChargeTests
    {
        public ChargeTests() => Engine.Reset();

        // The stage's charge point: a fast (0.05 s a point) 2 m trigger far from the start points and the chasers.
        internal static ChargePoint BuildChargePoint()
        {
            var go = new GameObject("ChargePoint");
            go.SetActive(false);
            go.transform.position = new Vector3(0, 0, -300);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * 2f;
            go.AddComponent<Animator>();
            var point = go.AddComponent<ChargePoint>();
            Set(point, "FChargeSpeed", ChargePoint.ChargeSpeed.Fast);
            go.SetActive(true);
            return point;
        }

        [Fact]
        public void RunnerAtChargePointChargesTeamKeyUntilItLeaves()
        {
            ChargePoint point = null;
            stageSkills = () => point = BuildChargePoint();
            var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0 }, null, GameConstants.Role.Hito);
            var keys = m.Stores.MasterKeyStore;
            int key() => keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
            var runner = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(0).Rigidbody;
            int start = key();

            runner.position = point.transform.position;
            float t0 = Time.time;
            RunUntil(() => Time.time - t0 >= 1f, 120, paced: false);
            Assert.InRange(key() - start, 15, 21);
            Assert.True(m.Stores.PlayerKeyPowerStore.IsCharging(0));
            Assert.True(point.IsCharging);
            Assert.Equal(key() - start, m.Stores.PlayerKeyPowerStore.ServerGetKeyPower(0));
            Assert.Equal(key() - start, ((ResultInfoStore)m.Stores.ResultInfoStore).ResultInfo.Players[0].ChargedKeyPower);

            runner.position = point.transform.position + new Vector3(0, 0, 10);
            Engine.Run(2);
            int left = key();
            Engine.Run(60);
            Assert.Equal(left, key());
            Assert.False(m.Stores.PlayerKeyPowerStore.IsCharging(0));
            Assert.False(point.IsCharging);

            // Back in, it charges again until a stun cancels the charging, though it stays.
            runner.position = point.transform.position;
            Engine.Run(10);
            Assert.True(m.Stores.PlayerKeyPowerStore.IsCharging(0));
            m.Stores.RuleJudgements.Stun.Stun(1, 0, 0.1f);
            left = key();
            Engine.Run(30);
            Assert.Equal(left, key());
            Assert.False(m.Stores.PlayerKeyPowerStore.IsCharging(0));
        }
    }
}
