/*
 * Gathers a battle's twenty rule judgements behind settable properties: phase, attack, stun,
 * respawn, role, charge and check points, shutter, skill, ability, key power, escape, item,
 * breakable objects, assist kill, dash gauge, danger, two speed rates, and win/lose. Any of them
 * can be replaced through its setter. ChangedToServer is a separate parameterless callback.
 */
using System;

public interface IRuleJudgements
{
    Action ChangedToServer { get; set; }
    IGameMainPhaseJudge Phase { get; set; }
    IAttackJudgement Attack { get; set; }
    IStunJudgement Stun { get; set; }
    IRespawnJudgement Respawn { get; set; }
    IRoleJudgement Role { get; set; }
    IChargePointJudgement ChargePoint { get; set; }
    ICheckPointJudgement CheckPoint { get; set; }
    IShutterJudgement Shutter { get; set; }
    ISkillJudgement SkillJudgement { get; set; }
    IAbilityJudgement AbilityJudgement { get; set; }
    IPlayerKeyPowerRuleJudgement PlayerKeyPowerRuleJudgement { get; set; }
    IEscapeJudgement EscapeJudgement { get; set; }
    IItemJudgement ItemJudgement { get; set; }
    IBreakableObjectJudgement BreakableObject { get; set; }
    IAssistKillJudgement AssistKillJudgement { get; set; }
    IDashGauge DashGauge { get; set; }
    IClientDanger ClientDanger { get; set; }
    ISpeedrateMultiplayUpJudgement SpeedrateMultiplayUpJudgement { get; set; }
    ISpeedrateNonMultiplayUpJudgement SpeedrateNonMultiplayUpJudgement { get; set; }
    IWinLoseTeamJudgement WinLoseTeamJudgement { get; set; }
}
