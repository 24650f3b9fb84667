/*
 * Builds the trade item list for the active variant. Init refills the base button list from the
 * serialized sakuramochi buttons and checks that the parallel lists match. It then creates one
 * TradeItemData per reward and initializes the matching button with the variant type. Buttons
 * beyond the reward count are cleared. Because the event calls it again on each swap, the steps
 * must tolerate repeated calls.
 */
using System.Collections.Generic;
using TMPro;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

public class SakuramochiItemDataButtonList : TradeItemDataButtonList
{
    /// <summary>
    /// m_TradeItemDataListButtonsには代入しないで...
    /// </summary>
    [Header("m_TradeItemDataListButtonsには代入しないで...")]
    [SerializeField]
    private List<SakuramochiItemDataButton> m_SakuramochiItemDataListButtons;

    //ボタンイメージ変更サービス
    [SerializeField]
    private Animator m_BaseImageAnim;

    /// <summary>
    /// マロングラッセとサクラモチ両方に対応
    /// </summary>
    public void Init(SystemCollectionEventData eventData, CollectionEventData saveEventData,Sakuramochi.SakuramochiType type)
    {
        // When a button list already exists, it is replaced with a new empty list before the
        // serialized buttons are added.
        if(m_TradeItemDataListButtons != null)
        {
            m_TradeItemDataListButtons = new List<TradeItemDataButton>();
        }
        foreach (var i in m_SakuramochiItemDataListButtons)
        {
            m_TradeItemDataListButtons.Add(i);
        }

        // Reward, maxRemain, price and save remains must have the same count, and no more than
        // there are buttons. For example, five rewards with four buttons logs an error and returns
        // before any state changes.
        if (eventData.reward.Count != eventData.maxRemain.Count || eventData.reward.Count != eventData.price.Count || eventData.reward.Count != saveEventData.remains.Count || eventData.reward.Count > m_TradeItemDataListButtons.Count)
        {
            Debug.LogError("TradeItemDataButtonList.Init:Miss match count");
            return;
        }

        ChangeBaseImage(type);

        m_EventData = eventData;
        m_SaveEventData = saveEventData;
        m_TradeItemDataList = new List<TradeItemData>();
        // With three rewards and five buttons, buttons 0 to 2 get item data built from reward,
        // price and remains at the same index. Buttons 3 and 4 get Init(null).
        for (int i = 0; i < m_TradeItemDataListButtons.Count; i++)
        {
            if (eventData.reward.Count > i)
            {
                TradeItemData tradeItemData = new TradeItemData(eventData.reward[i], eventData.price[i], saveEventData.remains[i]);
                m_TradeItemDataList.Add(tradeItemData);
                (m_TradeItemDataListButtons[i] as SakuramochiItemDataButton).Init(tradeItemData, type);
                // Unsubscribing first means that when GetAction yields an equal delegate, a
                // repeated Init leaves one subscription rather than two.
                m_TradeItemDataListButtons[i].m_PsuhButtonAction -= GetAction();
                m_TradeItemDataListButtons[i].m_PsuhButtonAction += GetAction();
            }
            else
            {
                m_TradeItemDataListButtons[i].Init(null);
            }
        }
    }

    /// <summary>
    /// 種類に合わせて土台の画像を切り替える
    /// </summary>
    /// <param name="type"></param>
    private void ChangeBaseImage(Sakuramochi.SakuramochiType type)
    {
        // Uses the same "1"/"2" triggers as the event's background animator; other types set no
        // trigger.
        switch (type)
        {
            case Sakuramochi.SakuramochiType.FIRST:
                m_BaseImageAnim.SetTrigger("1");
                    break;
            case Sakuramochi.SakuramochiType.SECOND:
                m_BaseImageAnim.SetTrigger("2");
                break;
            default:
                break;
        }
    }
}
