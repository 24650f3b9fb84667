/// <summary>
/// Omen states; Normal is 0 and None is -1, so a default value reads Normal, not None.
/// </summary>
public enum KurehaIssenOmenState
{
  Normal = 0,
  PlayerInRange = 1,
  JustBeforeEffect = 2,
  Finish = 3,
  None = -1,
}
