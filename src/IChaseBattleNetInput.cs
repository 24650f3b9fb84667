/// <summary>
/// Input refreshed from a networked player input together with the current phase.
/// </summary>
public interface IChaseBattleNetInput : IChaseBattleInput
{
    void netInputUpdate(NetworkingPlayerInput pInput, GameMainPhaseDefine.Phase phase);
}
