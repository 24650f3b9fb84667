using System.Linq;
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

        // With six players standing, the client's runner steers onto the stage's fast charge point (0.05 s a point), steps
        // off it and back on.
        [Fact]
        public void RunnerAtChargePointChargesTeamKeyUntilItLeaves()
        {
            var m = StartMatch(NetworkingModulesDataAccess.Mode.Single, Enumerable.Range(0, 6).ToArray(), teamARole: GameConstants.Role.Hito);
            var keys = m.Stores.MasterKeyStore;
            int key() => keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
            var point = Point(m, ChargePoint.ChargeSpeed.Fast).GetComponent<ChargePoint>();
            Assert.Equal(0, key());

            SteerTo(m, () => point.transform.position, 0.1f, 60 * 20);
            int start = key();
            float t0 = Time.time;
            RunUntil(() => Time.time - t0 >= 1f, 120, paced: false);
            Assert.InRange(key() - start, 15, 21);
            Assert.True(m.Stores.PlayerKeyPowerStore.IsCharging(0));
            Assert.True(point.IsCharging);
            Assert.Equal(key(), m.Stores.PlayerKeyPowerStore.ServerGetKeyPower(0));
            Assert.Equal(key(), ((ResultInfoStore)m.Stores.ResultInfoStore).ResultInfo.Players[0].ChargedKeyPower);

            SteerTo(m, () => point.transform.position + new Vector3(2.5f, 0, 0), 0.1f, 60 * 5);
            Engine.Run(2);
            int left = key();
            Engine.Run(60);
            Assert.Equal(left, key());
            Assert.False(m.Stores.PlayerKeyPowerStore.IsCharging(0));
            Assert.False(point.IsCharging);

            // Back in, it charges again until a stun cancels the charging, though it stays.
            SteerTo(m, () => point.transform.position, 0.1f, 60 * 5);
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
