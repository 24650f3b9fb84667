/*
 * A component holding the result info that BattleStatusViewSupport assigns to it.
 */
using UnityEngine;

public class BattleStatusView : MonoBehaviour
{
    public IResultPlayerInfo ResultInfo { get; set; }
}
