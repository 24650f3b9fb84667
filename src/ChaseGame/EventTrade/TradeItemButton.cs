/*
 * One slot in the trade item grid. SetItem binds a TradeItem, fills the icons from both pools, and
 * subscribes UpdateItemVisible to the item's ChangeValue, so each purchase refreshes the price,
 * the remaining count, the sold-out art and whether the slot can be clicked. That last state
 * combines IsEnable, which is false when sold out, with the UILock state kept in isUILocked. Press
 * passes this button to OnPress, or null for a deselect.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
    internal class TradeItemButton : MonoBehaviour
    {
        [SerializeField] private TradeEvent TradeEvent;
        [SerializeField] private int index;
        [SerializeField] private Button button;
        [SerializeField] private Animator buttonStatus;
        [SerializeField] private Image iconImg;
        [SerializeField] private TextMeshProUGUI countText;
        [SerializeField] private TextMeshProUGUI remainText;
        [SerializeField] private Image charaImg;
        [SerializeField] private Image soldOutImg;
        [SerializeField] private Image soldOut2Img;
        [SerializeField] private Image baseImg;
        [SerializeField] private List<Sprite> typeBaseSpr;

        [Header("選択中にもう一度タッチすると選択状態が解除される")]
        [SerializeField] private bool UnselectedDoubleTouch = true;

        /// <summary>
        /// The last value from TradeEvent.UILock, kept so that UpdateItemVisible can reapply the
        /// lock after an item change.
        /// </summary>
        private bool isUILocked;

        public global::System.Action<TradeItemButton> OnPress;

        public TradeItem CurrentItem { get; set; }
        public bool IsSelected { get; set; }
        public bool IsEnable { get; set; }

        public void SetEnable(bool isEnable)
        {
            IsEnable = isEnable;
            if (!IsEnable)
            {
                // With IsEnable now false, SetLock(false) still leaves interactable false, so
                // disabling always greys the button out.
                SetLock(false);
            }
        }

        public void SetLock(bool isLock)
        {
            button.interactable = !isLock && IsEnable;
        }

        private void OnUILock(bool isLock)
        {
            isUILocked = isLock;
            SetLock(isLock);
        }

        private void OnEnable()
        {
            TradeEvent.UILock += OnUILock;
        }

        private void OnDisable()
        {
            TradeEvent.UILock -= OnUILock;
        }

        public void SetItem(TradeItemIconPool itemIcon, TradeCharaIconPool charaIcon, TradeItem item, WeddingEvent.TradeType type)
        {
            if (CurrentItem != null)
            {
                // Detach from the previous item so its changes no longer redraw this slot.
                CurrentItem.ChangeValue -= UpdateItemVisible;
            }

            CurrentItem = item;

            if (CurrentItem != null)
            {
                gameObject.SetActive(true);
                iconImg.sprite = itemIcon.Rent(CurrentItem.ID);

                // Items with no character icon hide charaImg, which also selects the second
                // sold-out image in UpdateItemVisible.
                if (charaIcon.Rent(CurrentItem.ID) is null)
                {
                    charaImg.enabled = false;
                }
                else
                {
                    charaImg.enabled = true;
                    charaImg.sprite = charaIcon.Rent(CurrentItem.ID);
                }

                UpdateItemVisible(CurrentItem);
                baseImg.sprite = typeBaseSpr[(int)type];

                item.ChangeValue += UpdateItemVisible;
            }
            else
            {
                gameObject.SetActive(false);
                // A null item hides the slot, and deactivating it also removes the UILock handler
                // through OnDisable.
                SetEnable(false);
            }

            // Rebinding clears IsSelected; the animator's IsSelect bool is changed only by Select
            // and Reset.
            IsSelected = false;
        }

        public void UpdateItemVisible(TradeItem item)
        {
            if (countText != null)
            {
                countText.text = item.PriceString;
            }

            remainText.text = item.RemainString;
            // A sold-out item shows exactly one sold-out image: the first when a character icon is
            // visible, the second otherwise.
            soldOutImg.enabled = item.IsSoldOut && charaImg.enabled;
            soldOut2Img.enabled = item.IsSoldOut && !charaImg.enabled;

            // Enable is applied before lock so that SetLock's result is the one left on the
            // button.
            SetEnable(!CurrentItem.IsSoldOut);
            SetLock(CurrentItem.IsSoldOut || isUILocked);
        }

        public void Press()
        {
            if (!button.interactable || OnPress == null)
                return;

            CallTradeItemSelectSE();

            buttonStatus.SetTrigger("Pressed");
            // Pressing the slot that is already selected passes null when UnselectedDoubleTouch is
            // on.
            if (IsSelected && UnselectedDoubleTouch)
            {
                //選択はずし
                OnPress(null);
            }
            else
            {
                OnPress(this);
            }
        }

        public void Select()
        {
            IsSelected = true;
            buttonStatus.SetBool("IsSelect", true);
        }

        /// <summary>
        /// Unity also calls a method named Reset in the editor when the component is first added or
        /// reset.
        /// </summary>
        public void Reset()
        {
            IsSelected = false;
            buttonStatus.SetBool("IsSelect", false);
            buttonStatus.SetTrigger("Normal");
        }

        public void CallTradeItemSelectSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
    }
}
