/*
 * Declares an empty MonoBehaviour in the Halloween debug menu namespace.
 */
using TMPro;
using UnityEngine;

namespace ChaseGame
{
  namespace DebugMenu
	{
    namespace Halloween
    {
      public class EventDebugModule : MonoBehaviour
      {

      }
    }
  }
}
