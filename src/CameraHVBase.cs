/*
 * Yaw and pitch are kept in degrees. LateUpdate adds stick input while player control is on, then
 * apply sets the rotation and places the camera behind and above the target's rigidbody. Look and
 * LookCharacterForward set yaw directly from a horizontal direction. Build must supply the input
 * before the stick has any effect. The danger and auto-assist flags are only stored.
 */
using UnityEngine;

// Third-person camera: horizontal (yaw) and vertical (pitch) turns around the target player.
public class CameraHVBase : MonoBehaviour, ICameraHVBase
{
    [SerializeField] private float distance = 4f;
    [SerializeField] private float height = 1.5f;
    [SerializeField] private float baseTurnSpeed = 90f;

    private IChaseBattleCameraInput cameraInput;
    private float yaw;
    private float pitch = 10f;

    public IBattlePlayerUnit TargetPlayer { get; set; }
    public bool IsControllableByPlayer { get; set; } = true;
    public int CameraSpeedLevel { get; set; } = 5;
    public bool IsInversedVertical { get; set; }
    public bool IsInversedHorizontal { get; set; }
    public bool IsActiveAutoAssist { get; set; }
    public bool IsDanger { get; private set; }
    public Vector3 Forword => transform.forward;

    public void Build(IChaseBattleCameraInput input) => cameraInput = input;

    public void Danger(bool danger) => IsDanger = danger;

    public void Look(Vector3 direction)
    {
        direction.y = 0f;
        // A vertical or zero direction leaves yaw unchanged, because its heading is undefined.
        if (direction.sqrMagnitude < float.Epsilon) return;
        // E.g. direction (1,0,0) gives yaw 90 and (0,0,1) gives 0.
        yaw = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        apply();
    }

    public void LookCharacterForward()
    {
        if (TargetPlayer?.Rigidbody != null) Look(TargetPlayer.Rigidbody.transform.forward);
    }

    void LateUpdate()
    {
        if (IsControllableByPlayer && cameraInput != null)
        {
            // Level 5 turns at baseTurnSpeed, 90 degrees a second; level 10 gives 180 and level 0
            // stops turning.
            float speed = baseTurnSpeed * CameraSpeedLevel / 5f * Time.deltaTime;
            yaw += cameraInput.GetHorizontal() * speed * (IsInversedHorizontal ? -1f : 1f);
            // Positive vertical input lowers pitch, tilting the view up unless inverted; pitch
            // stays within -30..60.
            pitch = Mathf.Clamp(pitch - cameraInput.GetVertical() * speed * (IsInversedVertical ? -1f : 1f), -30f, 60f);
        }
        // Runs even without control, so the camera keeps following the target.
        apply();
    }

    private void apply()
    {
        transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
        if (TargetPlayer?.Rigidbody != null)
        {
            // E.g. target at the origin with yaw and pitch 0 puts the camera at (0, 1.5, -4).
            transform.position = TargetPlayer.Rigidbody.position + Vector3.up * height - transform.forward * distance;
        }
    }
}
