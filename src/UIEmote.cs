/*
 * Forwards emote button presses to OnEmoteClicked only while available. EmoteFinalize closes the
 * window and drops the callback, but leaves IsAvailable unchanged.
 */
using System;
using UnityEngine;

public class UIEmote : MonoBehaviour
{
    public bool IsOpenWindow { get; private set; }
    public bool IsAvailable { get; private set; }
    public Action<int> OnEmoteClicked { get; set; }

    public void OnWindowOpen(bool open) => IsOpenWindow = open;
    public void SetEmoteAvailable(bool available) => IsAvailable = available;

    public void OnEmoteButton(int idEmote)
    {
        if (IsAvailable) OnEmoteClicked?.Invoke(idEmote);
    }

    public void EmoteFinalize()
    {
        IsOpenWindow = false;
        OnEmoteClicked = null;
    }
}
