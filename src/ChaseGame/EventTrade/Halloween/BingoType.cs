/*
 * Lists eight bingo line kinds; LINE_0 and ROW_0 are extra names for VERTICAL_1 and HORIZONTAL_1.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace ChaseGame.EventTrade.Halloween
{
  public enum BingoType
  {
    VERTICAL_1,
    LINE_0 = VERTICAL_1,
    VERTICAL_2,
    VERTICAL_3,
    /// <summary>
    /// HORIZONTAL_1 and ROW_0 are both 3, so HORIZONTAL_2 is 4, and SLASH and BACKSLASH are 6 and
    /// 7.
    /// </summary>
    HORIZONTAL_1,
    ROW_0 = HORIZONTAL_1,
    HORIZONTAL_2,
    HORIZONTAL_3,
    SLASH,
    BACKSLASH,
  }
}
