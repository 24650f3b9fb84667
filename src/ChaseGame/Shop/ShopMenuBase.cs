/*
 * Holds the shared paging, slot drawing and selection logic for the shop menus. A lineup is shown
 * one page at a time across a fixed set of item slots. shopPage keeps the current and total page,
 * ChangeStartIndex moves between pages, and UpdateLineup fills the slots and marks the selected
 * one. Selecting an item stores it and raises a one-shot pushed flag that GetIsPushed consumes.
 * Subclasses override SetSoldOut to record a purchase and redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Shop
{
    /// <summary>
    /// ショップの大本
    /// 全体共通処理をまとめておく
    /// tabが存在しているマスタの他にはこのクラスを目安に作る
    /// </summary>
	public class ShopMenuBase : MonoBehaviour
    {
        protected enum ARROWBUTTON
        {
            NONE,
            NEXT,
            PREV
        }

        /// <summary>
        /// Slots on one page; their count is the page size used in every page calculation.
        /// </summary>
        [SerializeField] protected List<ShopItemInfo> itemInfos;

        [SerializeField] protected Button pageNext;
        [SerializeField] protected Animator pageNextAnimator;
        [SerializeField] protected Button pagePrev;
        [SerializeField] protected Animator pagePrevAnimator;
        [SerializeField] protected TextMeshProUGUI selectItem;
        [SerializeField] protected Animator shopMenuAnimator;
        [SerializeField] protected ShopPage shopPage;

        /// <summary>
        /// Raised only when a new item is selected and cleared by the first GetIsPushed call, so
        /// one selection is reported once.
        /// </summary>
        protected bool isPushed;
        protected ItemInfo currentSelectItem;
        protected List<ItemInfo> itemLineup;
        public bool isShowDialog;

        /// <summary>
        /// Original size of the selected-name text, captured once and restored before a new name is
        /// fitted.
        /// </summary>
        protected float selectItemSizeX;
        protected float selectItemSizeY;

        // 現在選択しているアイテム名のサイズチェック
        private void SetSelectItemSize()
        {
            // Both values still zero means the size has not been captured yet; after the first
            // capture the stored size is kept.
            if (selectItemSizeX == 0 && selectItemSizeY == 0)
            {
                selectItemSizeX = selectItem.rectTransform.sizeDelta.x;
                selectItemSizeY = selectItem.rectTransform.sizeDelta.y;
            }
        }

        // 現在選択しているアイテム名のサイズ初期化
        protected void ResetSelectItemTextSize()
        {
            selectItem.rectTransform.sizeDelta = new Vector2(selectItemSizeX, selectItemSizeY);
            selectItem.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Tabが存在しない場合のショップ開始
        /// </summary>
        /// <param name="lineup"></param>
        /// <returns></returns>
        public virtual IEnumerator StartMenu(List<ItemInfo> lineup)
        {
            // 選んだアイテムバグ対策
            isPushed = false;

            // ボタンを消すと制御が進まないため消すのは最後
            yield return new WaitUntil(() => transform.GetChild(0).gameObject.activeSelf);

            // ページ数設定
            var currentPage = shopPage.currentPage;
            var itemsCount = itemInfos.Count;

            // The lineup, listeners and page count are set up only on the first open with a
            // non-empty lineup; later opens reuse them and ignore the passed list.
            if (itemLineup == null)
            {
                if (lineup?.Count > 0)
                {
                    itemLineup = lineup;
                    pageNext.onClick.AddListener(() => PsuhArrowButton(1, ARROWBUTTON.NEXT));
                    pagePrev.onClick.AddListener(() => PsuhArrowButton(-1, ARROWBUTTON.PREV));
                    // Ceiling division: 7 items over 6 slots gives (7 + 5) / 6 = 2 pages, and 12
                    // items gives 17 / 6 = 2; Math.Max keeps the divisor at least 1.
                    shopPage.SetTotalNum((itemLineup.Count + itemInfos.Count - 1) / Math.Max(itemInfos.Count, 1));
                }
            }

            // An offset of zero just re-applies the current page when it is within range.
            ChangeStartIndex(0);

            ShowArrow();

            UpdateLineup();
        }

        /// <summary>
        /// 前後ページに移動したとき内部データを変更
        /// </summary>
        /// <param name="value"></param>
        protected virtual void ChangeStartIndex(int value)
        {
            // A move applies only if the resulting page stays within 1 to totalPage, so pressing
            // past either end leaves the page unchanged.
            if (shopPage.currentPage + value <= shopPage.totalPage && 0 < shopPage.currentPage + value)
            {
                shopPage.SetPageNum(shopPage.currentPage + value);
            }
        }

        /// <summary>
        /// 矢印ボタンを押した時の処理
        /// </summary>
        /// <param name="changeValue"></param>
        /// <param name="type"></param>
        protected virtual void PsuhArrowButton(int changeValue, ARROWBUTTON type)
        {
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            // The page moves before the arrow animations run, because they pick their state from
            // the new page.
            ChangeStartIndex(changeValue);
            switch (type)
            {
                case ARROWBUTTON.NEXT:
                    PlayNextAnim(true);
                    PlayPrevAnim(false);
                    break;
                case ARROWBUTTON.PREV:
                    PlayNextAnim(false);
                    PlayPrevAnim(true);
                    break;
            }

            UpdateLineup();
        }

        /// <summary>
        /// 矢印の出力切り替え
        /// </summary>
        protected void ShowArrow()
        {
            PlayNextAnim();
            PlayPrevAnim();
        }

        private void PlayNextAnim(bool isMove = false)
        {
            // On the last page the next arrow shows its no state; after a move onto that page it
            // also plays move and is disabled. On any other page it is enabled and loops.
            if (shopPage.totalPage <= shopPage.currentPage)
            {
                if (isMove)
                {
                    pageNextAnimator.SetTrigger("move");
                    pageNext.interactable = false;
                }
                pageNextAnimator.SetTrigger("no");
            }
            else
            {
                pageNext.interactable = true;
                pageNextAnimator.ResetTrigger("no");
                pageNextAnimator.SetTrigger("loop");
                if (isMove)
                {
                    pageNextAnimator.SetTrigger("move");
                }
            }
        }

        private void PlayPrevAnim(bool isMove = false)
        {
            // Mirrors PlayNextAnim, with the first page as the limit.
            if (shopPage.currentPage <= 1)
            {
                if (isMove)
                {
                    pagePrevAnimator.SetTrigger("move");
                    pagePrev.interactable = false;
                }
                pagePrevAnimator.SetTrigger("no");
            }
            else
            {
                pagePrev.interactable = true;
                pagePrevAnimator.ResetTrigger("no");
                pagePrevAnimator.SetTrigger("loop");
                if (isMove)
                {
                    pagePrevAnimator.SetTrigger("move");
                }
            }
        }

        /// <summary>
        /// 商品表示情報を更新する処理
        /// </summary>
        protected virtual void UpdateLineup()
        {
            // Slots map to consecutive lineup indices from the page's first item: page 2 with 6
            // slots starts at index 6.
            int lineupIndex = (shopPage.currentPage - 1) * itemInfos.Count;
            foreach (var item in itemInfos)
            {
                if (itemLineup != null)
                {
                    if (lineupIndex < itemLineup.Count)
                    {
                        item.SetItemInfo(this, itemLineup[lineupIndex], lineupIndex);
                        // A slot is drawn selected only when it holds the selected id and that
                        // item is not sold out.
                        if (itemLineup[lineupIndex].id == currentSelectItem.id && !currentSelectItem.isSoldout)
                        {
                            StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.SELECT, true));
                        }
                        else
                        {
                            StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.ABLE));
                        }
                    }
                    else
                    {
                        // Slots past the end of the lineup are cleared and made unselectable.
                        item.ResetItemInfo();
                        StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.UNABLE));
                    }
                    lineupIndex += 1;
                }
                else
                {
                    // With no lineup at all, every slot is cleared.
                    item.ResetItemInfo();
                    StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.UNABLE));
                }
            }
        }

        /// <summary>
        /// メニューを切り替えた時の画面スライドアニメーション処理
        /// </summary>
        /// <param name="isStart"></param>
        public void SetAnim(bool isStart)
        {
            if (isStart)
            {
                // The opposite trigger is reset first, so a trigger still pending from an earlier
                // switch does not fire after this one.
                shopMenuAnimator.ResetTrigger("out");
                shopMenuAnimator.SetTrigger("in");
            }
            else
            {
                shopMenuAnimator.ResetTrigger("in");
                shopMenuAnimator.SetTrigger("out");
            }
        }

        /// <summary>
        /// itemを選んだ時の処理
        /// </summary>
        /// <param name="index"></param>
        public virtual void SetSelectItem(int index)
        {
            ItemInfo data = itemLineup[index];
            if (data.isSoldout || isShowDialog) { return; }
            isPushed = false;//ボタン表示を切り替えた時にCHECKダイアログが開くのを防ぐためのフラグ

            foreach (var item in itemInfos)
            {
                if (item.Equal(data))
                {
                    // Clicking the item that is already selected changes nothing and leaves
                    // isPushed false.
                    if (!currentSelectItem.Equals(data))
                    {
                        UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
                        StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.SELECT));
                        currentSelectItem = data;
                        ResetSelectItemTextSize();
                        TextMeshProUtility.SetTextAdjust(selectItem, data.name, selectItemSizeX);
                        isPushed = true;
                    }
                }
                else
                {
                    if (item.isActive)
                    {
                        StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.ABLE));
                    }
                    else
                    {
                        StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.UNABLE));
                    }
                }
            }
        }

        public ItemInfo GetcurrentSelectItem()
        {
            return currentSelectItem;
        }

        /// <summary>
        /// Base menus record no purchase and report failure; selling menus override this.
        /// </summary>
        public virtual bool SetSoldOut()
        {
            return false;
        }

        public void ResetcurrentSelectItem(bool isForce = false)
        {
            // 選んでるアイテムぽよんサイズ初期化対応
            SetSelectItemSize();

            // A sold-out or forced reset empties the selection and its name; otherwise the current
            // name is fitted again at the restored size.
            if (currentSelectItem.isSoldout || isForce)
            {
                currentSelectItem = new ItemInfo();
                ResetSelectItemTextSize();
                TextMeshProUtility.SetTextAdjust(selectItem, "", selectItemSizeX);
            }
            else
            {
                ResetSelectItemTextSize();
                TextMeshProUtility.SetTextAdjust(selectItem, currentSelectItem.name, selectItemSizeX);
            }
        }

        /// <summary>
        /// マスタから文字列でデータが取得できないので数値だけ抜き取る
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int ChangeToIntId(string id)
        {
            // Keeps only the digits and drops leading zeros: an id such as "AB0120" becomes
            // "0120", then "120", then 120. An id with no digits, or only zeros, leaves an empty
            // string, which Int32.Parse rejects with a FormatException.
            return Int32.Parse(Regex.Replace(id, "[^0-9]", "").TrimStart('0'));
        }

        public void ResetLineup()
        {
            ResetcurrentSelectItem(true);
            UpdateLineup();
        }

        public bool GetIsPushed()
        {
            // Returns the flag and clears it, so a second call without a new selection returns
            // false.
            if (isPushed)
            {
                isPushed = false;
                return true;
            }
            return false;
        }
    }
}
