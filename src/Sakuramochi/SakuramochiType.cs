/*
 * Sakuramochi kind; NONE is 0, so an unset value reads NONE.
 */
using UnityEngine;

namespace Sakuramochi
{
  public enum SakuramochiType
  {
    NONE,
    FIRST,
    SECOND,
  }
}
