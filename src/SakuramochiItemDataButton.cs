/*
 * Trade item button that sets its background sprite by variant and then calls the base Init with
 * the item data. For types other than FIRST or SECOND it returns before the base Init.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サクラモチ・マロングラッセ交換アイテムのボタン
/// </summary>
public class SakuramochiItemDataButton : TradeItemDataButton
{
    //ボタンイメージ変更サービス
    [SerializeField]
    private Image m_ButtonImage;
    [SerializeField]
    private Sprite m_FirstSakuramochiSprite;
    [SerializeField]
    private Sprite m_SecondSakuramochiSprite;

    public void Init(TradeItemData tradeItemData,Sakuramochi.SakuramochiType type)
    {
        switch (type)
        {
            case Sakuramochi.SakuramochiType.FIRST:
                m_ButtonImage.sprite = m_FirstSakuramochiSprite;
                break;
            case Sakuramochi.SakuramochiType.SECOND:
                m_ButtonImage.sprite = m_SecondSakuramochiSprite;
                break;
            default:
                // Returning here skips the base Init, so the button keeps its previous item data.
                return;
        }
        Init(tradeItemData);
    }
}
