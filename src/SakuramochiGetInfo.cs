/*
 * Announces items granted at the start of the event. Init sets the FIRST or other-variant sprite,
 * shows the fixed grant of 18 in full-width digits, and adds 18 to the save count right away.
 * StartAnim only plays the reveal animation and sound, then waits for it to finish.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

/// <summary>
/// 桜餅を手に入れた旨を知らせるクラス
/// </summary>
public class SakuramochiGetInfo : MonoBehaviour
{
    /// <summary>
    /// 手に入れた桜餅の数表示
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_SakuramochiCountText;
    /// <summary>
    /// 桜餅の画像
    /// </summary>
    [SerializeField]
    private Image m_SakuramochiGetImg;
    [SerializeField]
    private Sprite m_EastSakuramochiSprite;
    [SerializeField]
    private Sprite m_WestSakuramochiSprite;
    /// <summary>
    /// 桜餅のアニメーション
    /// </summary>
    [SerializeField]
    private Animator m_GetCollectionItemAnim;

    /// <summary>
    /// この演出で手に入る桜餅の数
    /// </summary>
    private readonly int m_GiveSakuramochi = 18;

    /// <summary>
    /// 手に入れた桜餅の数を表示、増やす
    /// </summary>
    public void Init(CollectionEventData saveEventData, Sakuramochi.SakuramochiType type)
    {
        // Only FIRST gets the east sprite; every other type, including NONE, gets the west sprite.
        if (type == Sakuramochi.SakuramochiType.FIRST)
        {
            m_SakuramochiGetImg.sprite = m_EastSakuramochiSprite;
        }
        else
        {
            m_SakuramochiGetImg.sprite = m_WestSakuramochiSprite;
        }
        m_SakuramochiCountText.text=ChaseGame.TextMeshProUtility.ConvertFullWidthChar(m_GiveSakuramochi.ToString());
        // The count rises here rather than in StartAnim, so components initialized afterwards see
        // the new total; each call adds another 18.
        saveEventData.count += m_GiveSakuramochi;
    }
    /// <summary>
    /// 桜餅がふえる演出
    /// </summary>
    public IEnumerator StartAnim()
    {
        m_GetCollectionItemAnim.SetTrigger("in");
        OBLAZAAudio.PlaySfx("SFX_SYS_GACYA6");
        // Returns only after the animator's current animation completes.
        yield return AnimatorUtil.CoWaitForAnimation(m_GetCollectionItemAnim);
    }
}
