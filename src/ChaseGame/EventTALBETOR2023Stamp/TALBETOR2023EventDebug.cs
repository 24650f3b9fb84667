/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

namespace ChaseGame.EventTALBETOR2023Stamp
{
    public class TALBETOR2023EventDebug : MonoBehaviour
    {
    }
}
