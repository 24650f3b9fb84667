/*
 * A trade-type switch button that shows the type's base sprite, can be hidden through SetEnable,
 * and turns non-interactable while TradeEvent.UILock reports a lock. Press plays a sound and then
 * calls OnPress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
    internal class TradeChangeButton : MonoBehaviour
    {
        [SerializeField] private TradeEvent TradeEvent;
        [SerializeField] private Button button;
        [SerializeField] private Image baseImg;
        [SerializeField] private List<Sprite> TypeBaseSpr;
        public global::System.Action OnPress;

        public void SetEnable(bool isEnable)
        {
            // This deactivates the button's GameObject instead of only greying it out.
            button.gameObject.SetActive(isEnable);
        }

        public void SetType(WeddingEvent.TradeType type)
        {
            // TypeBaseSpr is indexed by the TradeType value, so its order must match the enum.
            baseImg.sprite = TypeBaseSpr[(int)type];
        }

        public void SetLock(bool isLock)
        {
            button.interactable = !isLock;
        }

        private void OnEnable()
        {
            TradeEvent.UILock += SetLock;
        }

        private void OnDisable()
        {
            TradeEvent.UILock -= SetLock;
        }

        public void Press()
        {
            CallTradeChangeSE();
            OnPress();
        }

        public void CallTradeChangeSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
    }
}
