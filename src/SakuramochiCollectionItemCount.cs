/*
 * Adds a variant icon to the count display: the typed Init sets the image to the FIRST or SECOND
 * sprite and then runs the base Init, which renders the count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

/// <summary>
/// たまったどんの数クラス
/// サクラモチとマロングラッセで分岐させるための修正です
/// </summary>
public class SakuramochiCollectionItemCount : CollectionItemCount
{
    [SerializeField]
    private Image m_mochiImage;
    [SerializeField]
    private Sprite m_FirstMochisprite;
    [SerializeField]
    private Sprite m_SecondMochiSprite;
    public void Init(CollectionEventData saveEventData, Sakuramochi.SakuramochiType type)
    {
        switch (type)
        {
            case Sakuramochi.SakuramochiType.FIRST:
                m_mochiImage.sprite = m_FirstMochisprite;
                break;
            case Sakuramochi.SakuramochiType.SECOND:
                m_mochiImage.sprite = m_SecondMochiSprite;
                break;
            default:
                // For any other type the method returns before the base Init, so the icon and text
                // are left unchanged.
                return;
        }
        Init(saveEventData);
    }
}
