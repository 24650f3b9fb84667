/*
 * A MonoBehaviour with no fields, methods or behavior of its own.
 */
using UnityEngine;

namespace ChaseGame.EventTrade
{
    public class EventDebug : MonoBehaviour
    {
    }
}
