/*
 * Shows a collected-item count in a TextMeshPro label. Init keeps a reference to the save data and
 * renders its count in full-width characters. ReloadCountAction re-renders from that same
 * reference, so it picks up count changes made elsewhere.
 */
using ChaseGame.UserData;
using TMPro;
using UnityEngine;

/// <summary>
/// 今どくら有るかを表示するだけのクラス
/// </summary>
public partial class CollectionItemCount : MonoBehaviour
{
    /// <summary>
    /// 数を表示するテキスト
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_CountText;
    /// <summary>
    /// Kept from Init so that later reloads can read the current count.
    /// </summary>
    private CollectionEventData m_SaveEventData;

    /// <summary>
    /// テキスト初期化
    /// </summary>
    public void Init(CollectionEventData saveEventData)
    {
        m_SaveEventData = saveEventData;
        m_CountText.text = ChaseGame.TextMeshProUtility.ConvertFullWidthChar(CheckCount(m_SaveEventData.count));
    }
    /// <summary>
    /// どくの数テキストを交換後に減らす
    /// </summary>
    public void ReloadCountAction(TradeItemData tradeItemData)
    {
        // The traded item argument is not read; the text is rebuilt from the stored save data's
        // count.
        m_CountText.text = ChaseGame.TextMeshProUtility.ConvertFullWidthChar(CheckCount(m_SaveEventData.count));
    }

}
