/*
 * PlayEmote records the emote id and a deadline EmoteTime (2) seconds on. Update clears the emote
 * once that time passes and calls the finish callback once. An id of -1 means no emote is playing.
 */
using System;
using UnityEngine;

public class PlayerCharaEmote : MonoBehaviour
{
    public const float EmoteTime = 2f;

    Action m_OnFinish;
    float m_EndTime;

    public int playingEmoteId { get; private set; } = -1;

    public void PlayEmote(int emoteId, Action onFinish = null)
    {
        playingEmoteId = emoteId;
        m_OnFinish = onFinish;
        m_EndTime = Time.time + EmoteTime;
    }

    void Update()
    {
        if (playingEmoteId >= 0 && Time.time >= m_EndTime)
        {
            playingEmoteId = -1;
            // The callback and id are cleared before the call, so a PlayEmote inside the callback
            // keeps its own new emote and callback.
            var onFinish = m_OnFinish;
            m_OnFinish = null;
            onFinish?.Invoke();
        }
    }
}
