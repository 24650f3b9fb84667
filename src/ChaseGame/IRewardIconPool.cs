/*
 * Maps a medal's data to a Sprite used as its icon.
 */
using UnityEngine;

namespace ChaseGame
{
  public interface IRewardIconPool
  {
    Sprite Get(MedalDataParam medal);
  }
}
