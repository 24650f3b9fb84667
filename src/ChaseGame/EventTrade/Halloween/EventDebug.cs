/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using ChaseGame.EventTrade.Idol;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ChaseGame.EventTrade.Halloween
{
    public class EventDebug : MonoBehaviour
    {

    }
}
