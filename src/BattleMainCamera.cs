/*
 * Exposes a camera reference, assigned in the scene or by other code, for the battle view.
 */
using UnityEngine;

public class BattleMainCamera : MonoBehaviour
{
    public Camera mainCamera;
}
