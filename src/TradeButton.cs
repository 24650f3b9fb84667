/*
 * Controls the trade-execute button. It enables the button only when an item is selected, the
 * medal count covers its price, and the remaining count is not zero. On click it checks again,
 * grants one item through XrpcDataManager, deducts the price from the save data's count, plays
 * voice and sound, and raises m_TradedAciton with the item. Init must run first so the save data
 * is held and the click listener is attached.
 */
using ChaseGame.UserData;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 交換所の交換実行ボタン
/// </summary>
public class TradeButton : MonoBehaviour
{
    [SerializeField] private Button m_TradeButton;
    [SerializeField] private Animator m_TradeButtonAnim;
    [SerializeField] private GameObject m_EnableImage;
    [SerializeField] private GameObject m_DisableImage;
    
    /// <summary>
    /// Trade invokes this directly, so a handler must be subscribed before the first successful
    /// trade.
    /// </summary>
    public event Action<TradeItemData> m_TradedAciton;

    CollectionEventData m_SaveEventData;
    TradeItemData m_TradeItemData;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="saveData"></param>
    public void Init(CollectionEventData saveData)
    {
        // If any reference is missing, nothing is stored and no click listener is added, so the
        // button can never trade.
        if (m_TradeButton == null || m_TradeButtonAnim == null || m_EnableImage == null || m_DisableImage == null)
        {
            Debug.LogError("TradeButton:Not set Componet");
            return;
        }

        SetDisableImage();
        m_SaveEventData = saveData;
        // Each Init call attaches another listener, so Init is meant to run once per button.
        m_TradeButton.onClick.AddListener(Trade);
    }

    /// <summary>
    /// 交換ボタンを有効にする
    /// </summary>
    private void SetEnableMode()
    {
        m_EnableImage.SetActive(true);
        m_DisableImage.SetActive(false);
        m_TradeButton.interactable = true;
    }

    /// <summary>
    /// 交換ボタンを無効にする
    /// </summary>
    private void SetDisableImage()
    {
        m_EnableImage.SetActive(false);
        m_DisableImage.SetActive(true);
        m_TradeButton.interactable = false;
    }

    /// <summary>
    /// 交換ボタンを他のボタン操作を受け付けない
    /// </summary>
    public void StopTradeInteract()
    {
        // Changes only interactable. The enabled and disabled images stay as they are.
        m_TradeButton.interactable = false;
    }

    /// <summary>
    /// 交換できる条件を満たしているか確認し、ボタンの色と交換アイテムを変更する
    /// </summary>
    /// <param name="tradeItemData"></param>
    public void ChangeTradeButton(TradeItemData tradeItemData)
    {
        //交換アイテムが選択されていない場合
        if (tradeItemData == null)
        {
            SetDisableImage();
            m_TradeItemData = null;
            return;
        }

        //選択したアイテムと持っているメダル数で交換出来るなら
        if (m_SaveEventData.count >= tradeItemData.GetPrice() && tradeItemData.GetRemainCount() != 0)
        {
            SetEnableMode();
            // Only an item that passes is stored, so Trade acts on the last item that could be
            // traded.
            m_TradeItemData = tradeItemData;
            return;
        }

        SetDisableImage();
        m_TradeItemData = null;
    }

    /// <summary>
    /// 交換した後に交換アイテムの表示をリセットさせる
    /// </summary>
    public void ResetTradeItemData()
    {
        ChangeTradeButton(null);
    }

    /// <summary>
    /// 交換報酬情報を再設定する
    /// </summary>
    /// <param name="saveData"></param>
    public void ResetCollectionEventData(CollectionEventData saveData)
    {
        SetDisableImage();
        m_SaveEventData = saveData;
        // The save data is swapped before the selection is cleared, so later price checks read the
        // new count.
        ChangeTradeButton(null);
    }

    /// <summary>
    /// アイテム交換
    /// </summary>
    private void Trade()
    {
        //交換が出来る場合
        if (TradeTransaction())
        {
            //交換アイテムを付与
            XrpcDataManager.Instance.Add(m_TradeItemData.GetItemId(), 1);

            //交換に必要なメダル分支払う
            m_SaveEventData.count = m_SaveEventData.count - m_TradeItemData.GetPrice();

            //交換音声再生
            if(UJKAudio.PlayVox("VOX_SYS_W_SHOP2") == USnd.AudioDefine.INSTANCE_ID_ERROR)
            {
                UJKAudio.StopLabel("VOX_SYS_W_SHOP2", -1);
                UJKAudio.PlayVox("VOX_SYS_W_SHOP2");
            }

            //交換SE再生
            UJKAudio.PlaySfx("SFX_SYS_INPUT3");
            // アイテム交換成功アクション
            m_TradedAciton(m_TradeItemData);
        }
    }

    /// <summary>
    /// 交換に必要条件と持っているメダル数が条件を満たしているか
    /// </summary>
    /// <returns></returns>
    private bool TradeTransaction()
    {
        // The remaining count is not rechecked here. It was checked when ChangeTradeButton stored
        // m_TradeItemData.
        if (m_TradeItemData == null)
        {
            Debug.LogError("TradeButton.TradeTransaction : Not select item");
            return false;
        }

        if(m_SaveEventData == null)
        {
            Debug.LogError("TradeButton.TradeTransaction : m_SaveEventData is null");
            return false;
        }

        if (m_TradeItemData == null)
        {
            Debug.LogError("TradeButton.TradeTransaction : Not set TradeItemData");
            return false;
        }

        if (m_SaveEventData.count < m_TradeItemData.GetPrice())
        {
            Debug.LogError("TradeButton.TradeTransaction : Can not trade item");
            return false;
        }

        return true;
    }
}
