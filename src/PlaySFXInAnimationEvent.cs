/*
 * Relays animation-event calls by title to UJKAudio; StopFadeLabel passes 0.5 to StopLabel where
 * StopLabel passes -1.0.
 */
using UnityEngine;

public class PlaySFXInAnimationEvent : MonoBehaviour
{
    #region SE

    private void PlaySfx(string title)
    {
        UJKAudio.PlaySfx(title);
    }

    private void StopLabel(string title)
    {
        UJKAudio.StopLabel(title, -1.0f);
    }
    private void StopFadeLabel(string title)
    {
        UJKAudio.StopLabel(title, 0.5f);
    }

    private void PlayVox(string title)
    {
        UJKAudio.PlayVox(title);
    }

    #endregion
}
