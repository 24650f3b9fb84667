/*
 * A component with no members, usable only as a marker on an object.
 */
using UnityEngine;

public class RespawnPointList : MonoBehaviour
{
}
