/*
 * Login bonus rarity; Normal is 0 and so is the default.
 */
namespace ChaseGame
{
  public enum LoginBonusRarity
  {
    Normal,
    Special,
  }
}
