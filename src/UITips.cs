/*
 * Tracks whether the tips window is open; finalizing marks it closed.
 */
using UnityEngine;

public class UITips : MonoBehaviour
{
    public bool IsOpenWindow { get; private set; }

    public void OnWindowOpen(bool open) => IsOpenWindow = open;
    public void TipsFinalize() => IsOpenWindow = false;
}
