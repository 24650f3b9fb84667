using System.Linq;
using UnityEngine;

// The server hears the stage's charge points: a player's body entering, staying at or leaving a point goes to that
// player's key power charge, and the point shows whether it is charging.
public class ServerChargePointJudgement : IChargePointJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerChargePointJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        foreach (var point in stores.ChargePointStore.ChargePoints)
        {
            var p = point;
            p.OnEnter = (id, c) => unit(c)?.KeyPowerCharge?.ServerEnter(p);
            p.OnStay = (id, c) =>
            {
                var u = unit(c);
                u?.KeyPowerCharge?.ServerStay(p, Time.deltaTime);
                if (u != null) p.Charging(stores.PlayerKeyPowerStore.IsCharging(u.EntryNumber));
            };
            p.OnLeave = (id, c) =>
            {
                var u = unit(c);
                u?.KeyPowerCharge?.ServerLeave(p);
                if (u != null) p.Charging(false);
            };
        }
    }

    private IBattlePlayerUnit unit(Collider c) => stores.BattlePlayerUnitRoot?.BattlePlayerUnits?.FirstOrDefault(u => u != null && u.CurrentCollider == c);

    // A runner charging at a charge point adds key power to the team's master key.
    public void Charge(BattleTeamDefs.EntryTeam team, int power) => (stores.MasterKeyStore as MasterKeyStore)?.Charge(team, power);
}
