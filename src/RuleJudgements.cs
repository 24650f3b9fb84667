/*
 * Gathers one judgement object per game rule behind its interface, so callers reach every rule
 * through one place and the code that sets a property chooses that rule's implementation.
 */
using System;

// The rule set of a battle. Client-side rules exist from the start; the server's judgements are set when this side becomes the server.
public class RuleJudgements : IRuleJudgements
{
    /// <summary>
    /// Only dash gauge, client danger, both speed-rate rules and win/lose are built here; every
    /// other property stays null until it is assigned.
    /// </summary>
    public RuleJudgements(IGameMainDataStores iGMDS)
    {
        DashGauge = new DashGaugeJudgement(iGMDS);
        ClientDanger = new ClientDangerJudgement(iGMDS);
        SpeedrateMultiplayUpJudgement = new SpeedrateMultiplayUpJudgement();
        SpeedrateNonMultiplayUpJudgement = new SpeedrateNonMultiplayUpJudgement();
        WinLoseTeamJudgement = new WinLoseTeamJudgement(iGMDS);
    }

    /// <summary>
    /// Only stored here; this class never invokes it.
    /// </summary>
    public Action ChangedToServer { get; set; }
    public IGameMainPhaseJudge Phase { get; set; }
    public IAttackJudgement Attack { get; set; }
    public IStunJudgement Stun { get; set; }
    public IRespawnJudgement Respawn { get; set; }
    public IRoleJudgement Role { get; set; }
    public IChargePointJudgement ChargePoint { get; set; }
    public ICheckPointJudgement CheckPoint { get; set; }
    public IShutterJudgement Shutter { get; set; }
    public ISkillJudgement SkillJudgement { get; set; }
    public IAbilityJudgement AbilityJudgement { get; set; }
    public IPlayerKeyPowerRuleJudgement PlayerKeyPowerRuleJudgement { get; set; }
    public IEscapeJudgement EscapeJudgement { get; set; }
    public IItemJudgement ItemJudgement { get; set; }
    public IBreakableObjectJudgement BreakableObject { get; set; }
    public IAssistKillJudgement AssistKillJudgement { get; set; }
    public IDashGauge DashGauge { get; set; }
    public IClientDanger ClientDanger { get; set; }
    public ISpeedrateMultiplayUpJudgement SpeedrateMultiplayUpJudgement { get; set; }
    public ISpeedrateNonMultiplayUpJudgement SpeedrateNonMultiplayUpJudgement { get; set; }
    public IWinLoseTeamJudgement WinLoseTeamJudgement { get; set; }
}
