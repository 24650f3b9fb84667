/// <summary>
/// Camera with a target unit and a player-control switch, built from a camera input source.
/// </summary>
public interface ICameraHVBase
{
    IBattlePlayerUnit TargetPlayer { get; set; }
    bool IsControllableByPlayer { get; set; }
    void Build(IChaseBattleCameraInput input);
}
