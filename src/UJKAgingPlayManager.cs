/*
 * Publishes component state globally: enabling any instance sets the static EnableAging to true,
 * and disabling one sets it to false.
 */
using UnityEngine;

public class UJKAgingPlayManager : MonoBehaviour
{
    public static bool isShortMode;
    public static bool EnableAging { get; private set; }

    void OnEnable()
    {
        EnableAging = true;
    }

    void OnDisable()
    {
        EnableAging = false;
    }
}
