/*
 * Forwards BGM button presses to OnBGMClicked only while available. JukeboxFinalize closes the
 * window and drops the callback, but keeps IsAvailable.
 */
using System;
using UnityEngine;

public class UIJukebox : MonoBehaviour
{
    public bool IsOpenWindow { get; private set; }
    public bool IsAvailable { get; private set; }
    public Action<int> OnBGMClicked { get; set; }

    public void OnWindowOpen(bool open) => IsOpenWindow = open;
    public void SetBGMAvailable(bool available) => IsAvailable = available;

    public void OnBGMButton(int bgm)
    {
        if (IsAvailable) OnBGMClicked?.Invoke(bgm);
    }

    public void JukeboxFinalize()
    {
        IsOpenWindow = false;
        OnBGMClicked = null;
    }
}
