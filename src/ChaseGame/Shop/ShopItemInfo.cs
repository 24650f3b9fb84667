/*
 * One item cell in a shop list or button grid. SetItemInfo binds an ItemInfo and its list index
 * from a ShopMenuBase, fills the price, name, explanation, images and the sold-out and new icons,
 * and routes the button click back to that menu's SetSelectItem. ResetItemInfo clears the cell so
 * it can be reused. The SetSelectableItem coroutine shows ABLE, UNABLE or SELECT with one of two
 * sets of Animator triggers chosen by AnimType; the LIST set also drives selectAnimator.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Shop
{
    public class ShopItemInfo : MonoBehaviour
    {
        /// <summary>
        /// True from SetItemInfo until ResetItemInfo.
        /// </summary>
        public bool isActive { get; private set; }
        
        [SerializeField] private TextMeshProUGUI itemPrice;
        [SerializeField] private Animator itemAnimator;
        [SerializeField] private Button itemButton;
        [SerializeField] private Image soldoutImage;
        [SerializeField] private Image newIcon;
        private ShopMenuBase shopMenuBase;
        /// <summary>
        /// -1 means no item is bound.
        /// </summary>
        private int listIndex = -1;

        // uGUI
        [SerializeField] private TextMeshProUGUI itemName;
        
        [SerializeField] private TextMeshProUGUI itemExplanation;
        [SerializeField] private Image itemImage;
        [SerializeField] private Image charaIcon;
        [SerializeField] private ANIMTYPE AnimType;
        [SerializeField] private Animator selectAnimator;
        enum ANIMTYPE
        {
            BUTTON,
            LIST,
        }
        private ItemInfo itemInfo;

        /// <summary>
        /// The name label's size as first captured; (0, 0) means it has not been read yet.
        /// </summary>
        protected float itemNameSizeX;
        protected float itemNameSizeY;
        public void SetItemInfo(ShopMenuBase shopMenu, ItemInfo item, int index)
        {
            shopMenuBase = shopMenu;
            itemInfo = item;
            listIndex = index;
            itemPrice.text = item.price.ToString().ConvertFullWidthChar();
            soldoutImage.enabled = item.isSoldout;
            newIcon.enabled = item.isNew;
            // Listeners are cleared first, so a reused cell does not also report its previous menu
            // and index.
            itemButton.onClick.RemoveAllListeners();
            itemButton.onClick.AddListener(SelectButton);

            if (itemName != null)
            {
                SetItemName(item.name);
            }
            if (itemExplanation != null)
            {
                itemExplanation.text = item.explanation;
            }
            if (itemImage != null)
            {
                itemImage.sprite = item.sprite;
            }
            // The character icon is replaced only when the item has one; otherwise the image keeps
            // whatever sprite it already shows.
            if (charaIcon != null && item.charaIcon != null)
            {
                charaIcon.sprite = item.charaIcon;
            }
            
            isActive = true;
        }

        public void ResetItemInfo()
        {
            // The sold-out and new icons are not touched here; the next SetItemInfo sets them.
            itemPrice.text = null;
            
            if (itemName != null)
            {
                itemName.text = null;
            }
            if (itemExplanation != null)
            {
                itemExplanation.text = null;
            }
            if (itemImage != null)
            {
                itemImage.sprite = null;
            }
            if (charaIcon != null)
            {
                charaIcon.sprite = null;
            }

            shopMenuBase = null;
            listIndex = -1;
            // A default ItemInfo has null id and name, price 0 and a null character list, so Equal
            // matches only another default item.
            itemInfo = new ItemInfo();

            isActive = false;
        }

        public IEnumerator SetSelectableItem(ShopConstants.SelectableState state, bool isSelected = false)
        {
            // Waits one frame, so the triggers change on the frame after the coroutine is started.
            yield return null;
            switch (AnimType)
            {
                case ANIMTYPE.BUTTON:

                    switch (state)
                    {
                        // 選択可能の場合は通常状態にする
                        case ShopConstants.SelectableState.ABLE:
                            // Each case resets the other triggers before setting its own, so a
                            // stale trigger cannot fire later.
                            itemAnimator.ResetTrigger("Pressed");
                            itemAnimator.ResetTrigger("Disabled");
                            itemAnimator.SetTrigger("Normal");
                            itemButton.interactable = true;
                            break;

                        // 不可の場合は無効にする
                        case ShopConstants.SelectableState.UNABLE:
                            itemAnimator.ResetTrigger("Pressed");
                            itemAnimator.ResetTrigger("Normal");
                            itemAnimator.SetTrigger("Disabled");
                            itemButton.interactable = false;
                            break;

                        // 選択状態であれば押した状態にする
                        case ShopConstants.SelectableState.SELECT:
                            itemAnimator.ResetTrigger("Normal");
                            itemAnimator.ResetTrigger("Disabled");
                            
                            // Selecting the already-selected item returns it to Normal rather than
                            // Pressed.
                            if (!isSelected)
                            {
                                itemAnimator.SetTrigger("Pressed");
                            }
                            else
                            {
                                itemAnimator.SetTrigger("Normal");   
                            }
                            itemButton.interactable = true;
                            break;
                    }
                break;
                case ANIMTYPE.LIST:

                    switch (state)
                    {
                        // 選択可能の場合は通常状態にする
                        case ShopConstants.SelectableState.ABLE:
                            itemAnimator.ResetTrigger("no");
                            itemAnimator.ResetTrigger("pressed");
                            itemAnimator.SetTrigger("loop");
                            
                            // selectAnimator is used only by LIST cells, so it must be assigned
                            // when AnimType is LIST.
                            selectAnimator.ResetTrigger("in");
                            selectAnimator.SetTrigger("out");
                            itemButton.interactable = true;
                            break;

                        // 不可の場合は無効にする
                        case ShopConstants.SelectableState.UNABLE:
                            itemAnimator.ResetTrigger("loop");
                            itemAnimator.ResetTrigger("pressed");
                            itemAnimator.SetTrigger("no");
                            
                            selectAnimator.ResetTrigger("in");
                            selectAnimator.SetTrigger("out");
                            itemButton.interactable = false;
                            break;

                        // 選択状態であれば押した状態にする
                        case ShopConstants.SelectableState.SELECT:
                            itemAnimator.ResetTrigger("loop");
                            itemAnimator.ResetTrigger("no");
                            
                            // Reselecting a LIST item sets no item trigger, but the select
                            // highlight still plays "in".
                            if (!isSelected)
                            {
                                itemAnimator.SetTrigger("pressed");
                            }
                            
                            selectAnimator.ResetTrigger("out");
                            selectAnimator.SetTrigger("in");
                            itemButton.interactable = true;
                            break;
                    }
                break;
            }
        }

        /// <summary>
        /// Compares the same three fields as ItemInfo.Equals: id, name and price.
        /// </summary>
        public bool Equal(ItemInfo info)
        {
            if (info.id == itemInfo.id &&
                info.name == itemInfo.name &&
                info.price == itemInfo.price)
            {
                return true;
            }
    
            return false;
        }

        void SelectButton()
        {
            // Reports the index given to SetItemInfo to the menu that bound this cell.
            shopMenuBase.SetSelectItem(listIndex);
        }

        void SetItemName(string text)
        {
            // The original size is captured once, then size and unit scale are restored before
            // fitting, so each name is fitted to the same width, whatever the previous name left.
            SetItemNameSize();
            ResetItemNameSize();
            TextMeshProUtility.SetTextAdjust(itemName,text, itemNameSizeX);
        }

        void SetItemNameSize()
        {
            if (itemNameSizeX == 0 && itemNameSizeY == 0)
            {
                itemNameSizeX = itemName.rectTransform.sizeDelta.x; 
                itemNameSizeY = itemName.rectTransform.sizeDelta.y; 
            }
        }

        void ResetItemNameSize()
        {
            itemName.rectTransform.sizeDelta = new Vector2(itemNameSizeX, itemNameSizeY);
            itemName.transform.localScale = new Vector3(1f,1f,1f);
        }
    }
}
