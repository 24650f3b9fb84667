/*
 * Supplies camera-turn input by reading the two camera axes from Unity's Input Manager.
 */
using UnityEngine;

public class ChaseBattleCameraInput : IChaseBattleCameraInput
{
    public float GetHorizontal() => Input.GetAxis("CameraHorizontal");
    public float GetVertical() => Input.GetAxis("CameraVertical");
}
