using System.Collections.Generic;

// Attacks reported this step: one direct hit (LastTarget by LastKiller) and skill hits (TargetList by SkillKiller).
// The downs are taken once: reading LastKiller and TargetList hands the hits over and clears them.
public class ServerAttackJudgement : IAttackJudgement
{
    private readonly IGameMainDataStores stores;
    private readonly List<IBattlePlayerUnit> targets = new List<IBattlePlayerUnit>();
    private IBattlePlayerUnit lastKiller;
    private bool noDamage;

    public ServerAttackJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public BattlePlayerUnit LastTarget { get; private set; }
    public IBattlePlayerUnit SkillKiller { get; private set; }

    public IBattlePlayerUnit LastKiller
    {
        get
        {
            var killer = lastKiller;
            LastTarget = null;
            lastKiller = null;
            return killer;
        }
    }

    public List<IBattlePlayerUnit> TargetList
    {
        get
        {
            var list = new List<IBattlePlayerUnit>(targets);
            targets.Clear();
            return list;
        }
    }

    public void ChangeNoDamageMode(bool value) => noDamage = value;

    // A chaser's attack downs a runner of the other team that is not already down.
    public void ServerAttack(IBattlePlayerUnit killer, BattlePlayerUnit target)
    {
        if (noDamage || !canDown(killer, target)) return;
        lastKiller = killer;
        LastTarget = target;
    }

    public void ServerSkillHit(IBattlePlayerUnit killer, IBattlePlayerUnit target)
    {
        if (noDamage || !canDown(killer, target) || targets.Contains(target)) return;
        SkillKiller = killer;
        targets.Add(target);
    }

    private bool canDown(IBattlePlayerUnit killer, IBattlePlayerUnit target)
    {
        if (killer == null || target == null) return false;
        var k = killer.TeamMember; var t = target.TeamMember;
        var invincible = stores.InvincibleTimeStore as InvincibleTimeStore;
        return k.Team != t.Team && !t.IsDown && !(invincible?.ServerGetEnabled(target.EntryNumber) ?? false);
    }
}
