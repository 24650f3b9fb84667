/*
 * Mission window states; NONE is 0, so an unset value reads NONE.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace ChaseGame.Mission
{
  public enum WINDOW_STATE
  {
    NONE,
    CLOSE,
    MOVING,
    OPEN
  }
}
