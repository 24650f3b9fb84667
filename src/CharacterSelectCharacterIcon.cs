/*
 * Shows one character icon on the select screen. The background colour follows the display state,
 * the sprite is set as given, and the limited-release badge animation either loops or idles.
 */
using ChaseGame.System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// キャラ選択画面のキャラアイコンスクリプト
/// </summary>
public class CharacterSelectCharacterIcon : MonoBehaviour
{

    [SerializeField] private Animator LimitedIconAnimator;
    [SerializeField] private Image CharacterImage;
    [SerializeField] private Image backgroundImage;
    readonly Color32 hitoBackColor = new Color32(112, 192, 253, 255);
    readonly Color32 oniBackColor = new Color32(255, 62, 159, 255);

    void Awake()
    {
    }

    public void Set(Sprite sprite, CharaDispState displayState, bool displayLimitedReleaseIcon)
    {
        // Only CharaDispState.Hito gets the hito colour; every other state falls back to the oni
        // colour.
        if (displayState == CharaDispState.Hito)
        {
            backgroundImage.color = hitoBackColor;
        }
        else
        {
            backgroundImage.color = oniBackColor;
        }

        CharacterImage.sprite = sprite;
        if (displayLimitedReleaseIcon)
        {
            // The opposite trigger is cleared each time so a stale trigger from an earlier call
            // cannot flip the badge back.
            LimitedIconAnimator.ResetTrigger("idle");
            LimitedIconAnimator.SetTrigger("loop");
        }
        else
        {
            LimitedIconAnimator.ResetTrigger("loop");
            LimitedIconAnimator.SetTrigger("idle");
        }
    }
}
