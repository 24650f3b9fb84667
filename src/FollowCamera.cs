/*
 * Connects the hub's follow-camera events and the scene's camera settings to a camera component.
 * Settings are copied into the camera on enable and then kept in step through change events.
 * CameraStart sets the followed player, builds the camera with a fresh input object and hooks that
 * player's danger notifications. Each LateUpdate publishes the camera's forward vector and
 * transform back through the hub and places the audio listener at the player with the camera's
 * rotation.
 */
using System;
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    [SerializeField]
    private NetworkingEventHub FEventHub;

    [SerializeField]
    private CameraHVBase FMainCamera;

    private AudioListener audioListener;
    private IBattlePlayerUnit targetPlayer;

    private IClientDanger clientDanger;
    private FollowCameraEvent followCameraEvent;

    /// <summary>
    /// Set by a look-forward request and consumed by the next LateUpdate, so several requests
    /// within one frame produce a single reset.
    /// </summary>
    private bool resetedForword = false;

    private CameraSpeedSetting cameraSpeedSetting;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        followCameraEvent = FEventHub.FollowCameraEventHub;
        followCameraEvent.CameraStart += OnStartCamera;
        followCameraEvent.LookCharacterForward += lookCharacterForward;
        followCameraEvent.ZoomOut += OnClientDanger;

        // Settings are optional: when no CameraSpeedSetting exists in the scene, the camera keeps
        // its own values and no change events are hooked.
        cameraSpeedSetting = FindObjectOfType<CameraSpeedSetting>();
        if (cameraSpeedSetting)
        {
            cameraSpeedSetting.ChangeSpeed += new System.Action<int>(OnCameraSpeedChange);
            cameraSpeedSetting.ChangeReverseVertical += new System.Action<bool>(OnReverseVerticalChange);
            cameraSpeedSetting.ChangeReverseHorizontal += new System.Action<bool>(OnReverseHorizontalChange);
            cameraSpeedSetting.ChangeEnableAutoCamera += new System.Action<bool>(OnEnableAutoCameraChange);

            FMainCamera.CameraSpeedLevel = cameraSpeedSetting.Speed;
            FMainCamera.IsInversedVertical = cameraSpeedSetting.ReverseVertical;
            FMainCamera.IsInversedHorizontal = cameraSpeedSetting.ReverseHorizontal;
            FMainCamera.IsActiveAutoAssist = cameraSpeedSetting.EnableAutoCamera;
        }
    }
    private void OnDisable()
    {
        if (followCameraEvent != null)
        {
            followCameraEvent.CameraStart -= OnStartCamera;
            followCameraEvent.LookCharacterForward -= lookCharacterForward;
            followCameraEvent.ZoomOut -= OnClientDanger;
            followCameraEvent = null;
        }

        if (clientDanger != null)
        {
            clientDanger.OnClientDanger -= OnClientDanger;
            clientDanger = null;
        }
        if (cameraSpeedSetting != null)
        {
            // A new delegate built from the same instance method compares equal to the one added
            // in OnEnable, so this removal detaches that handler.
            cameraSpeedSetting.ChangeSpeed -= new System.Action<int>(OnCameraSpeedChange);
            cameraSpeedSetting.ChangeReverseVertical -= new System.Action<bool>(OnReverseVerticalChange);
            cameraSpeedSetting.ChangeReverseHorizontal -= new System.Action<bool>(OnReverseHorizontalChange);
            cameraSpeedSetting.ChangeEnableAutoCamera -= new System.Action<bool>(OnEnableAutoCameraChange);
            cameraSpeedSetting = null;
        }
    }

    private void LateUpdate()
    {
        // On a frame with a pending reset, the camera turns to face the character's forward and
        // the forward vector is not published; the transform is published every frame either way.
        if (resetedForword)
        {
            resetedForword = false;
            FMainCamera.LookCharacterForward();
        }
        else
        {
            followCameraEvent.Forword?.Invoke(FMainCamera.Forword);
        }
        followCameraEvent.UpdateTransform?.Invoke(FMainCamera.transform);

        if (audioListener != null)
        {
            // With no target, or a destroyed target object, the listener falls back to the world
            // origin, since default for Vector3 is zero.
            Vector3 at = (targetPlayer != null && targetPlayer.GameObject != null) ? targetPlayer.GameObject.transform.position : default;
            audioListener.transform.SetPositionAndRotation(at, FMainCamera.transform.rotation);
        }
    }


    /// <summary>
    /// Handles both the hub's ZoomOut event and the danger status passed in at camera start.
    /// </summary>
    private void OnClientDanger(bool danger)
    {
        FMainCamera.Danger(danger);
    }
    private void OnStartCamera(IBattlePlayerUnit player, IClientDanger clientStatus)
    {
        IChaseBattleCameraInput cc = new ChaseBattleCameraInput();

        FMainCamera.TargetPlayer = player;
        FMainCamera.Build(cc);

        clientDanger = clientStatus;
        clientDanger.OnClientDanger += OnClientDanger;

        // If no listener is found, a listener kept from an earlier start stays in use.
        AudioListener al = FindObjectOfType<AudioListener>();
        if (al)
        {
            audioListener = al;
        }

        targetPlayer = player;
    }

    private void OnEnableAutoCameraChange(bool isEnable)
    {
        if (FMainCamera)
        {
            FMainCamera.IsActiveAutoAssist = isEnable;
        }
    }
    private void OnReverseVerticalChange(bool isInversed)
    {
        if (FMainCamera)
        {
            FMainCamera.IsInversedVertical = isInversed;
        }
    }
    private void OnReverseHorizontalChange(bool isInversed)
    {
        if (FMainCamera)
        {
            FMainCamera.IsInversedHorizontal = isInversed;
        }
    }
    private void OnCameraSpeedChange(int speed)
    {
        if (FMainCamera)
        {
            FMainCamera.CameraSpeedLevel = speed;
        }
    }

    private void lookCharacterForward()
    {
        resetedForword = true;
    }
}
