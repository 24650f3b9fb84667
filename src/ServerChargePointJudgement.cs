using System.Linq;
using UnityEngine;

// The server hears the stage's charge points: a player's body entering, staying at or leaving a point goes to the key power
// charge of that player's use case, and the point shows whether it is charging.
public class ServerChargePointJudgement : IChargePointJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerChargePointJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        foreach (var point in stores.ChargePointStore.ChargePoints)
        {
            var p = point;
            p.OnEnter = (id, c) => unit(c)?.SyncUseCase?.KeyPowerCharge?.ServerEnter(p);
            p.OnStay = (id, c) =>
            {
                var u = unit(c);
                u?.SyncUseCase?.KeyPowerCharge?.ServerStay(p, Time.deltaTime);
                if (u != null) p.Charging(stores.PlayerKeyPowerStore.IsCharging(u.EntryNumber));
            };
            p.OnLeave = (id, c) =>
            {
                var u = unit(c);
                u?.SyncUseCase?.KeyPowerCharge?.ServerLeave(p);
                if (u != null) p.Charging(false);
            };
        }
    }

    private IBattlePlayerUnit unit(Collider c) => stores.BattlePlayerUnitRoot?.BattlePlayerUnits?.FirstOrDefault(u => u != null && u.CurrentCollider == c);

    // A runner charging at a charge point adds key power to the team's master key.
    public void Charge(BattleTeamDefs.EntryTeam team, int power) => (stores.MasterKeyStore as MasterKeyStore)?.Charge(team, power);
}
