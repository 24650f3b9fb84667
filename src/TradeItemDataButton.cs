/*
 * Drives one product button in the shop. Init fills in the price, the remaining count, the item
 * sprite and the character sprite from a TradeItemData and hooks the click, which plays a cursor
 * sound and raises m_PsuhButtonAction with the button's item. UpdateItemButtonAnim compares the
 * selected item with this button's item to choose an Animator trigger. ShowRemainCount shows the
 * count, or ∞ for negatives, and locks the button behind the sold-out image at zero.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 交換所で商品として並ぶボタン
/// </summary>
public class TradeItemDataButton : MonoBehaviour
{
    [SerializeField] private Animator m_ButtonAnim;
    [SerializeField] private Button m_TradeItemButton;
    [SerializeField] protected Image m_ItemImg;
    [SerializeField] private Image m_CharaIcon;
    [SerializeField] private Image m_SoldoutImg;
    [SerializeField] private TextMeshProUGUI m_PriceText;
    [SerializeField] private TextMeshProUGUI m_RemainCountText;

    [SerializeField]
    TradeSpriteManager m_TradeSpriteManager;

    /// <summary>
    /// Released in OnDestroy together with the loaded sprite operators.
    /// </summary>
    private readonly ChaseGame.ItemIconPool m_itemIconPool = new ChaseGame.ItemIconPool();
    

    private TradeItemData m_TradeItemData = null;

    /// <summary>
    /// Keeps repeated Init calls from adding a second click listener to the same button.
    /// </summary>
    public bool m_IsAlreadyAdd = false;

    public event Action<TradeItemData> m_PsuhButtonAction;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="tradeItemData"></param>
    public void Init(TradeItemData tradeItemData)
    {
        if (IsReadyComponent() == false)
        {
            DisabledButton();
            return;
        }

        // Slots with no reward receive null and stay disabled, and UpdateItemButtonAnim keeps them
        // Disabled because m_TradeItemData stays null.
        if (tradeItemData == null)
        {
            DisabledButton();
            return;
        }

        m_TradeItemData = tradeItemData;

        m_PriceText.text = ChaseGame.TextMeshProUtility.ConvertFullWidthChar(tradeItemData.GetPrice().ToString());
        ShowRemainCount();

        m_ItemImg.sprite = m_TradeSpriteManager.GetSprite(tradeItemData.GetItemId());
        m_CharaIcon.sprite = m_TradeSpriteManager.GetSpritetoItemId(tradeItemData.GetItemId());
        // Items without a character icon hide the image instead of showing an empty sprite.
        if (m_CharaIcon.sprite == null)
            m_CharaIcon.enabled = false;

        if (!m_IsAlreadyAdd)
        {
            m_IsAlreadyAdd = true;
            m_TradeItemButton.onClick.AddListener(OnClickButton);
        }
    }

    /// <summary>
    /// 残りの報酬数を再表示する
    /// </summary>
    /// <param name="tradeItemData"></param>
    public void Reset(TradeItemData tradeItemData)
    {
        // Refreshes only the price and the count. The sprites and the listener from Init are kept.
        m_TradeItemData = tradeItemData;
        m_PriceText.text = ChaseGame.TextMeshProUtility.ConvertFullWidthChar(tradeItemData.GetPrice().ToString());
        ShowRemainCount();
    }

    /// <summary>
    /// 交換ボタンを他のボタン操作を受け付けない
    /// </summary>
    public void StopButtonInteract()
    {
        m_TradeItemButton.interactable = false;
    }

    /// <summary>
    /// 設定ミスの確認
    /// </summary>
    /// <returns></returns>
    protected bool IsReadyComponent()
    {
        if (m_ButtonAnim == null || m_TradeItemButton == null || m_SoldoutImg == null || m_PriceText == null)
        {
            Debug.LogError("TradeItemData:Not set Componet");
            return false;
        }
        return true;
    }

    /// <summary>
    /// ボタンを押した時の更新
    /// </summary>
    private void OnClickButton()
    {
        // With no subscriber the click is ignored and no sound plays.
        if (m_PsuhButtonAction == null)
        {
            Debug.LogWarning("TradeItemDataButton.OnClickButton:No Action");
            return;
        }

        UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
        m_PsuhButtonAction?.Invoke(m_TradeItemData);
    }

    /// <summary>
    /// 各交換ボタンの画像を状況に応じて更新する
    /// </summary>
    /// <param name="tradeItemData"></param>
    public void UpdateItemButtonAnim(TradeItemData tradeItemData)
    {
        if(m_TradeItemData == null)
        {
            m_ButtonAnim.SetTrigger("Disabled");
            return;
        }

        //選択したボタンと同じ場合
        if (m_TradeItemData == tradeItemData)
        {
            //残り個数が0だったら
            if (tradeItemData.GetRemainCount() == 0)
            {
                // A selected item that is sold out falls back to Normal and locks the button
                // instead of showing Pressed.
                m_SoldoutImg.enabled = true;
                m_ButtonAnim.SetTrigger("Normal");
                m_TradeItemButton.interactable = false;
            }
            else
            {
                m_ButtonAnim.SetTrigger("Pressed");
            }
        }
        else
        {
            m_ButtonAnim.SetTrigger("Normal");
        }
    }

    /// <summary>
    /// 交換ボタンを使えなくする
    /// </summary>
    protected void DisabledButton()
    {
        m_ButtonAnim.SetTrigger("Disabled");
        // Disables the Button component itself, whereas the other paths change only interactable.
        m_TradeItemButton.enabled = false;
    }

    /// <summary>
    /// 交換ボタンの残り個数情報を更新する
    /// </summary>
    protected void ShowRemainCount()
    {
        int count = m_TradeItemData.GetRemainCount();

        // Negative counts are shown as ∞. For example, -1 shows ∞ and 3 shows "3" after
        // ConvertFullWidthChar.
        m_RemainCountText.text = ChaseGame.TextMeshProUtility.ConvertFullWidthChar(count>=0 ? count.ToString():"∞");

        //死活性更新
        if (count == 0)
        {
            m_SoldoutImg.enabled = true;
            m_ButtonAnim.SetTrigger("Normal");
            m_TradeItemButton.interactable = false;
        }
        else
        {
            m_SoldoutImg.enabled = false;
            m_TradeItemButton.interactable = true;
        }
    }

    private List<ContentsAssetLoadOperator<Sprite>> m_Assets = new List<ContentsAssetLoadOperator<Sprite>>();

    private void OnDestroy()
    {
        m_itemIconPool.Dispose();

        foreach(var asset in m_Assets)
        {
            asset.Release();
        }
    }
}
