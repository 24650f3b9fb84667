namespace ChaseGame.EventTrade.Christmas2312
{
    using UnityEngine;

    /// <summary>
    /// クリスマスのデバッグ用のなにか
    /// </summary>
    public class EventDebug : MonoBehaviour
    {

    }
}
