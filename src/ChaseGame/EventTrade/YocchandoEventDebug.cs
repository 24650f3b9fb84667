/*
 * An empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;

namespace ChaseGame.EventTrade
{
	public class YocchandoEventDebug : MonoBehaviour
	{
	}
}
