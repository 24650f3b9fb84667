/*
 * Static facade that forwards input and output calls to IOBehaviour.Main. Every forwarding call
 * except IsCancelTrigger goes through Main, so callers should wait until Instance.startupStatus
 * reports Ready, which happens once Main is non-null.
 */
using UnityEngine;

public static class UJKIO
{
    public enum StartupStatus
    {
        Booting,
        Ready,
    }

    public class State
    {
        /// <summary>
        /// Recomputed on every read, so it becomes Ready as soon as Main is assigned.
        /// </summary>
        public StartupStatus startupStatus => IOBehaviour.Main != null ? StartupStatus.Ready : StartupStatus.Booting;
    }

    public static State Instance { get; } = new State();

    public static IOBehaviour GetMainBehaviour() => IOBehaviour.Main;

    public static bool GetBoolean(BooleanInputType type) => IOBehaviour.Main.GetBoolean(type);
    public static bool IsTrigger(BooleanInputType type) => IOBehaviour.Main.IsTrigger(type);
    public static bool IsDecideTrigger() => IsTrigger(BooleanInputType.Decision);
    public static bool IsDecidePress() => GetBoolean(BooleanInputType.Decision);
    /// <summary>
    /// Cancel is read straight from the Escape key through Unity's Input rather than through Main,
    /// so it does not depend on Main being set.
    /// </summary>
    public static bool IsCancelTrigger() => Input.GetKeyDown(KeyCode.Escape);
    public static int GetInt(IntInputType type) => IOBehaviour.Main.GetInt(type);
    public static Vector2 GetVector2(Vector2InputType type) => IOBehaviour.Main.GetVector2(type);
    public static CardUid GetCardUid() => IOBehaviour.Main.GetCardUid();
    public static void SetBoolean(BooleanOutputType type, bool val) => IOBehaviour.Main.SetBoolean(type, val);
    public static void SetInt(IntOutputType type, int value) => IOBehaviour.Main.SetInt(type, value);
    public static void MoveGimmick(short x, short y) => IOBehaviour.Main.MoveGimmick(x, y);
    public static string GetDeviceInfo(DeviceType type) => IOBehaviour.Main.GetDeviceInfo(type);
}
