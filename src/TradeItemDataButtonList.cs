/*
 * Builds a TradeItemData for each reward in the event data and binds them by index to a fixed list
 * of buttons. Index i links reward[i], price[i], the saved remains[i], m_TradeItemDataList[i] and
 * the i-th button. Button clicks are forwarded through m_TradeItemDataButtonAction. The other
 * methods send a selection, a deselection or a lock to every button, and DecreaseItemRemain
 * updates one item.
 */
using ChaseGame.UserData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UJKNET.UjkXrpcModuleTypes;


/// <summary>
/// 交換所で商品開示下すべてボタンを管理する
/// 各ボタンごと状態を更新する
/// </summary>
public class TradeItemDataButtonList : MonoBehaviour
{
    [SerializeField] protected List<TradeItemDataButton> m_TradeItemDataListButtons = null;

    protected SystemCollectionEventData m_EventData;
    protected CollectionEventData m_SaveEventData;

    protected List<TradeItemData> m_TradeItemDataList = new List<TradeItemData>();

    public event Action<TradeItemData> m_TradeItemDataButtonAction;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="eventData"></param>
    /// <param name="saveEventData"></param>
    public void Init(SystemCollectionEventData eventData, CollectionEventData saveEventData)
    {
        //各入力データの数の確認
        if (eventData.reward.Count != eventData.maxRemain.Count || eventData.reward.Count != eventData.price.Count
            || eventData.reward.Count != saveEventData.remains.Count || eventData.reward.Count > m_TradeItemDataListButtons.Count)
        {
            Debug.LogError("TradeItemDataButtonList.Init:Miss match count");
            return;
        }

        m_EventData = eventData;
        m_SaveEventData = saveEventData; ;
        m_TradeItemDataList = new List<TradeItemData>();

        for (int i = 0; i < m_TradeItemDataListButtons.Count; i++)
        {
            if (eventData.reward.Count > i)//登録するマスターデータがあったら
            {
                TradeItemData tradeItemData = new TradeItemData(eventData.reward[i], eventData.price[i], saveEventData.remains[i]);
                m_TradeItemDataList.Add(tradeItemData);
                m_TradeItemDataListButtons[i].Init(tradeItemData);
                // Adding a delegate copies its current invocation list, so only handlers already
                // subscribed to m_TradeItemDataButtonAction before Init are forwarded.
                m_TradeItemDataListButtons[i].m_PsuhButtonAction += m_TradeItemDataButtonAction;//ボタンが押された時のアクションを登録
            }
            else        //エラー回避の為のnullデータ
            {
                // Buttons beyond the reward count are initialized with null so they show as
                // disabled.
                m_TradeItemDataListButtons[i].Init(null);
            }
        }
    }

    /// <summary>
    /// ボタンの操作停止
    /// </summary>
    public void StopButtonsInteract()
    {
        foreach (TradeItemDataButton button in m_TradeItemDataListButtons)
        {
            button.StopButtonInteract();
        }
    }

    public void SelectTradeItemDataButton(TradeItemData pushButtonItem)
    {
        foreach (TradeItemDataButton button in m_TradeItemDataListButtons)
        {
            button.UpdateItemButtonAnim(pushButtonItem);
        }
    }

    /// <summary>
    /// アイテムを交換済みにする。交換済みのアイテムはロストを行いリセット対象から除外
    /// </summary>
    public void DecreaseItemRemain(TradeItemData pushButtonItem)
    {
        // Looks up by reference. The index found here is the same index used in the save remains
        // and the button list.
        int index = m_TradeItemDataList.IndexOf(pushButtonItem);
        m_TradeItemDataList[index].SubtractRemain();
        // The save count drops only while it is positive, so unlimited (negative) and zero entries
        // stay as they are. For example, 2 becomes 1.
        if (m_SaveEventData.remains[index] > 0) m_SaveEventData.remains[index]--;
        m_TradeItemDataListButtons[index].Reset(m_TradeItemDataList[index]);
    }

    public void DisSelectItem()
    {
        foreach (TradeItemDataButton button in m_TradeItemDataListButtons)
        {
            // Passing null sets every filled button to Normal, while empty slots stay Disabled.
            button.UpdateItemButtonAnim(null);
        }
    }

    /// <summary>
    /// Gives subclasses the current subscriber list of the forwarding event.
    /// </summary>
    protected Action<TradeItemData> GetAction()
    {
        return m_TradeItemDataButtonAction;
    }
}
