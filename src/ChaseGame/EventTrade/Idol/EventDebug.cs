/*
 * Empty MonoBehaviour component with no fields or methods of its own.
 */
using UnityEngine;

namespace ChaseGame.EventTrade.Idol
{
	public class EventDebug : MonoBehaviour
	{
	}
}
