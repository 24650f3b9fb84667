using ChaseGame.UserData;
using System;
using UnityEngine;

/// <summary>
/// 交換アイテム単体の情報を管理する
/// </summary>
public class TradeItemData
{
    private String m_ItemId = "";
    private String m_ItemName = "";
    private int m_price = 0;
    private int m_RemainCount = 0;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="price"></param>
    /// <param name="remainCount"></param>
    public TradeItemData(String itemId, int price, int remainCount)
    {
        m_ItemId = itemId;
        m_ItemName = MasterDataManager.GetInstance().GetItemName(itemId);
        m_price = price;

        //持ってたら交換済みにする
        if (ChaseGame.UserData.XrpcDataManager.Instance.Check(itemId))
        {
            // The value 0 means sold out, and a negative value means unlimited.
            m_RemainCount = 0;
        }
        else
        {
            m_RemainCount = remainCount;
        }
    }

    /// <summary>
    /// 報酬のID
    /// </summary>
    /// <returns></returns>
    public String GetItemId()
    {
        return m_ItemId;
    }

    /// <summary>
    /// 報酬のアイテム名
    /// </summary>
    /// <returns></returns>
    public String GetItemName()
    {
        return m_ItemName;
    }

    /// <summary>
    /// 報酬の交換価格
    /// </summary>
    /// <returns></returns>
    public int GetPrice()
    {
        return m_price;
    }

    /// <summary>
    /// 報酬の残り数
    /// </summary>
    /// <returns></returns>
    public int GetRemainCount()
    {
        return m_RemainCount;
    }

    /// <summary>
    /// 交換後報酬の残り数を減らす
    /// </summary>
    public void SubtractRemain()
    {
        //無制限交換報酬なら処理しない
        if(m_RemainCount <= 0)
        {
            return;
        }

        //交換したアイテムを既に持っている場合
        if (ChaseGame.UserData.XrpcDataManager.Instance.Check(m_ItemId))
        {
            m_RemainCount = 0;
        }
        else
        {
            // Example: 3 becomes 2.
            m_RemainCount--;
        }
    }
}
