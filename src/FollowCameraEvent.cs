/*
 * Holds settable delegates that carry camera start, forward direction, transform, look-forward and
 * zoom requests between components.
 */
using System;
using UnityEngine;

public class FollowCameraEvent
{
    public Action<IBattlePlayerUnit, IClientDanger> CameraStart { get; set; }
    public Action<Vector3> Forword { get; set; }
    public Action<Transform> UpdateTransform { get; set; }
    public Action LookCharacterForward { get; set; }
    public Action<bool> ZoomOut { get; set; }
}
