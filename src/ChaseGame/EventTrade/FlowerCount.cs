/*
 * Shows a TradeCurrency's count on a label over a base image chosen by trade type, and keeps the
 * label current through the currency's ChangeValue callback.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
    internal class FlowerCount : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI WeddingCountText;
        [SerializeField] private Image BaseImg;
        [SerializeField] private List<Sprite> TypeBaseSpr;
        private TradeCurrency BindData;

        public void SetCurrency(TradeCurrency currency, WeddingEvent.TradeType type)
        {
            if (BindData != null)
            {
                // Unsubscribe from the old currency so its later changes no longer rewrite this
                // label.
                BindData.ChangeValue -= ChangeCount;
            }

            BindData = currency;

            BindData.ChangeValue += ChangeCount;

            BaseImg.sprite = TypeBaseSpr[(int)type];

            // Draw the current count now rather than waiting for the next change.
            ChangeCount(BindData);
        }

        private void ChangeCount(TradeCurrency count)
        {
            WeddingCountText.text = count.CountString;
        }
    }
}
