/*
 * Toggles between the two item variants. Init hides and disables the button when the starting type
 * is FIRST or NONE; otherwise it shows the SECOND sprite. A click plays a sound, flips the tracked
 * type and sprite, then raises m_ItemChangeButtonAction. Subscribers therefore run after the local
 * state has changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 交換アイテムを切り替えるボタンのクラス
/// </summary>
public class SakuramochiItemChangeButton : MonoBehaviour
{
    /// <summary>
    /// ボタン
    /// </summary>
    [SerializeField]
    private Button m_ItemChangeButton;
    /// <summary>
    /// ボタンのイメージ
    /// </summary>
    [SerializeField]
    private Image m_ButtonImage;
    [SerializeField]
    private Image m_ShadowButtonImage;
   /// <summary>
   /// これに代入して表示画像を切り替える
   /// </summary>
    [SerializeField]
    private Sprite m_FirstSprite;
    [SerializeField]
    private Sprite m_SecondSprite;

    /// <summary>
    /// 押されたときに発火するアクション
    /// </summary>
    public event Action m_ItemChangeButtonAction;
    private Sakuramochi.SakuramochiType m_SakuramochiType;

    /// <summary>
    /// 最初の画像とか
    /// </summary>
    public void Init(Sakuramochi.SakuramochiType type)
    {
        // Starting on FIRST or NONE makes the button invisible and non-interactive, so swaps are
        // possible only when the event starts on SECOND.
        if (type == Sakuramochi.SakuramochiType.FIRST || type==Sakuramochi.SakuramochiType.NONE)
        {
            m_ButtonImage.enabled = false;
            m_ShadowButtonImage.enabled = false;
            m_ItemChangeButton.interactable = false;
        }
        else
        {
            m_ButtonImage.sprite = m_SecondSprite;
        }
        m_SakuramochiType = type;
        // The listener is added on every Init call.
        m_ItemChangeButton.onClick.AddListener(PushItemChangeButton);
    }

    /// <summary>
    /// Called when the event ends so no swap can start during the exit sequence.
    /// </summary>
    public void StopButtonInteract()
    {
        m_ItemChangeButton.interactable = false;
    }

    /// <summary>
    /// ボタンを押されたときの処理
    /// </summary>
    private void PushItemChangeButton()
    {
        OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        // The image and tracked type change before subscribers are notified.
        ChangeButtonImg();
        m_ItemChangeButtonAction?.Invoke();
    }

    /// <summary>
    /// ボタンのイメージを変更する
    /// </summary>
    private void ChangeButtonImg()
    {
        // A NONE type matches no case, so the sprite and tracked type stay unchanged.
        switch (m_SakuramochiType)
        {
            case Sakuramochi.SakuramochiType.FIRST:
                m_ButtonImage.sprite = m_SecondSprite;
                m_SakuramochiType = Sakuramochi.SakuramochiType.SECOND;
                break;
            case Sakuramochi.SakuramochiType.SECOND:
                m_ButtonImage.sprite = m_FirstSprite;
                m_SakuramochiType = Sakuramochi.SakuramochiType.FIRST;
                break;
        }
    }
}
