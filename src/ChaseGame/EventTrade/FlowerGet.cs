/*
 * Plays the currency-gain popup: StartGetCurrency sets the type's base sprite and the amount text,
 * then fires the animator's "in" trigger, and Finish reports completion through OnFinish.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
    internal class FlowerGet : MonoBehaviour
    {
        [SerializeField] private Animator GetFlowerAnim;
        [SerializeField] private TextMeshProUGUI GetFlowerText;
        [SerializeField] private Image baseImg;
        [SerializeField] private List<Sprite> typeBaseSpr;

        public Action OnFinish;

        public void StartGetCurrency(int currency,  WeddingEvent.TradeType type)
        {
            // typeBaseSpr is indexed by the TradeType value, so its order must follow the enum.
            baseImg.sprite = typeBaseSpr[(int)type];
            GetFlowerText.text = currency.ToString().ConvertFullWidthChar();

            GetFlowerAnim.SetTrigger("in");
        }

        public void Finish()
        {
            // OnFinish is invoked without a null check, so a handler must be assigned before
            // Finish runs.
            OnFinish();
        }

        public void CallBattleRewardGetSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_GACYA6");
        }
    }
}
