/*
 * Runs the costume shop. It splits one incoming lineup into per-part lists (head, body, foot,
 * weapon, others) by substrings of each item id and shows one part at a time behind tab buttons.
 * StartMenu does the split once, picks a starting tab and sets the page count. Afterwards every
 * redraw goes through ChangeTab, which points itemLineup at the current part's list before the
 * base class fills the slots. A purchase marks the item sold out directly inside that part's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ChaseGame.Shop
{
    /// <summary>
    /// 衣装ショップの挙動
    /// </summary>
    public class ShopDressMenu : ShopMenuBase
    {
        [Serializable]
        struct DressTab
        {
            public ShopConstants.TargetDressParts tab;
            public Button tabButton;
            public Image dressTab_no;
        }

        /// <summary>
        /// Part whose list is shown; after every ChangeTab, itemLineup refers to this part's list.
        /// </summary>
        private ShopConstants.TargetDressParts currentTab;

        [SerializeField] private List<DressTab> tabs;
        [SerializeField] private Animator tabAnimator;
        [SerializeField] private ShopBuyButton shopBuyButton;

        /// <summary>
        /// Per-part lists are left null until an item of that part arrives; a null list means an
        /// empty page for that tab.
        /// </summary>
        public List<ItemInfo> head, body, foot, weapon, other;

        private void Start()
        {
            foreach (var tab in tabs)
            {
                // Each lambda captures its own tab value from this iteration, so every button
                // switches to its own part.
                tab.tabButton.onClick.AddListener(() => { PushTabButton(tab.tab); });
            }
        }

        private List<ItemInfo> GetDressItemInfo(ShopConstants.TargetDressParts select)
        {
            switch (select)
            {
                case ShopConstants.TargetDressParts.HEAD:
                    return head;
                case ShopConstants.TargetDressParts.BODY:
                    return body;
                case ShopConstants.TargetDressParts.FOOT:
                    return foot;
                case ShopConstants.TargetDressParts.WEAPON:
                    return weapon;
                case ShopConstants.TargetDressParts.OTHERS:
                    return other;
            }

            return null;
        }

        /// <summary>
        /// 取得した衣装データの部位ごとの変更
        /// </summary>
        /// <param name="itemInfos"></param>
        private void separateItemList(List<ItemInfo> itemInfos)
        {
            // Every tab starts greyed out and disabled, and a tab is re-enabled only when an item
            // of its part is found below.
            foreach (var dres in tabs)
            {
                dres.dressTab_no.enabled = true;
                dres.tabButton.interactable = false;
            }
            foreach (var data in itemInfos)
            {
                // The checks are substring matches and not exclusive, so an id containing two
                // markers lands in two lists; lists are only appended to here, never cleared.
                if (data.id.Contains("HEAD"))
                {
                    if (head == null) { head = new List<ItemInfo>(); }
                    head.Add(data);
                    var tab = tabs.Find(n => n.tab == ShopConstants.TargetDressParts.HEAD);
                    // Find returns a copy of the struct, but its fields reference the scene's
                    // Image and Button, so these changes reach the real tab.
                    tab.dressTab_no.enabled = false;
                    tab.tabButton.interactable = true;
                }
                if (data.id.Contains("BODY"))
                {
                    if (body == null) { body = new List<ItemInfo>(); }
                    body.Add(data);
                    var tab = tabs.Find(n => n.tab == ShopConstants.TargetDressParts.BODY);
                    tab.dressTab_no.enabled = false;
                    tab.tabButton.interactable = true;
                }
                if (data.id.Contains("SHOE"))
                {
                    if (foot == null) { foot = new List<ItemInfo>(); }
                    foot.Add(data);
                    var tab = tabs.Find(n => n.tab == ShopConstants.TargetDressParts.FOOT);
                    tab.dressTab_no.enabled = false;
                    tab.tabButton.interactable = true;
                }
                if (data.id.Contains("WEAP"))
                {
                    if (weapon == null) { weapon = new List<ItemInfo>(); }
                    weapon.Add(data);
                    var tab = tabs.Find(n => n.tab == ShopConstants.TargetDressParts.WEAPON);
                    tab.dressTab_no.enabled = false;
                    tab.tabButton.interactable = true;
                }
                // BGM ids are listed under the others tab together with the OTHR ids.
                if (data.id.Contains("OTHR") || data.id.Contains("BGMU"))
                {
                    if (other == null) { other = new List<ItemInfo>(); }
                    other.Add(data);
                    var tab = tabs.Find(n => n.tab == ShopConstants.TargetDressParts.OTHERS);
                    tab.dressTab_no.enabled = false;
                    tab.tabButton.interactable = true;
                }
            }

            // With no items at all, the head tab is still enabled so the menu keeps one usable
            // tab.
            if (itemInfos.Count == 0)
            {
                var tab = tabs.Find(n => n.tab == ShopConstants.TargetDressParts.HEAD);
                tab.dressTab_no.enabled = false;
                tab.tabButton.interactable = true;
            }
        }

        public override IEnumerator StartMenu(List<ItemInfo> lineup)
        {
            isPushed = false;
            // ボタンを消すと制御が進まないため消すのは最後
            yield return new WaitUntil(() => transform.GetChild(0).gameObject.activeSelf);

            // The split and the arrow listeners run only while itemLineup is null, so reopening
            // reuses the lists and does not add listeners twice.
            if (itemLineup == null && lineup?.Count > 0)
            {
                separateItemList(lineup);
                itemLineup = CheckDressItemData();
                ChangeTab(currentTab);
                pageNext.onClick.AddListener(() => PsuhArrowButton(1, ARROWBUTTON.NEXT));
                pagePrev.onClick.AddListener(() => PsuhArrowButton(-1, ARROWBUTTON.PREV));
                UpdateLineup();
                // Page count rounds up for the shown part: 7 items on 6 slots gives 7 / 6 = 1 plus
                // 1 for the remainder, so 2 pages, while 12 items gives exactly 2.
                int mod = itemLineup.Count % itemInfos.Count == 0 ? 0 : 1;
                shopPage.SetTotalNum(itemLineup.Count / itemInfos.Count + mod);
                ChangeStartIndex(0);
            }
            else if (lineup?.Count == 0)
            {
                // An empty lineup still runs the split, so every tab but head is greyed out. The
                // page count is fixed at one, the arrows are hidden, and the method exits before
                // ShowArrow.
                separateItemList(new List<ItemInfo>());
                itemLineup = CheckDressItemData();
                shopPage.SetTotalNum(1);
                ChangeStartIndex(0);
                UpdateLineup();
                pageNext.gameObject.SetActive(false);
                pagePrev.gameObject.SetActive(false);
                yield break;
            }
            ShowArrow();

            UpdateLineup();
        }

        protected override void UpdateLineup()
        {
            // ChangeTab runs first so the base class reads the current part's list. Because the
            // tab is unchanged, the page is not reset.
            ChangeTab(currentTab);
            base.UpdateLineup();
        }

        /// <summary>
        /// 現在選んでいる衣装がゲームに存在するデータか確認
        /// </summary>
        /// <returns></returns>
        private List<ItemInfo> CheckDressItemData()
        {
            // If the current part has no list, the first tab in the tabs order that has one
            // becomes current. With none at all, an empty list is returned.
            var returnLineup = GetDressItemInfo(currentTab);
            if (returnLineup == null)
            {
                foreach (var tab in tabs)
                {
                    if (GetDressItemInfo(tab.tab) != null)
                    {
                        returnLineup = GetDressItemInfo(tab.tab);
                        currentTab = tab.tab;
                        break;
                    }
                }
            }

            return returnLineup != null ? returnLineup : new List<ItemInfo>();
        }

        /// <summary>
        /// 部位ボタンを押した時の処理
        /// </summary>
        /// <param name="target"></param>
        private void PushTabButton(ShopConstants.TargetDressParts target)
        {
            // ChangeTab swaps the list and resets the page before ShowArrow reads the page state.
            // The selection is cleared before the redraw so that no slot shows as selected.
            ChangeTab(target);
            ShowArrow();
            ResetcurrentSelectItem(true);
            UpdateLineup();
            shopBuyButton.SetBuyImage(false);
        }

        /// <summary>
        /// 衣装を変更、衣装の部分の所有データを変更する
        /// </summary>
        /// <returns></returns>
        public override bool SetSoldOut()
        {
            //各地々の衣装データを変更（全武器所有扱いにする）
            var clothLineup = GetDressItemInfo(currentTab);
            // The lookup uses the current part's list rather than itemLineup; a selection outside
            // it returns false with nothing changed.
            int index = clothLineup.IndexOf(currentSelectItem);
            if (index < 0) return false;
            XrpcDataManager.Instance.PossessionData.SetAccessaryPossession(clothLineup[index].id);
            XrpcDataManager.Instance.PossessionData.AddShopReceipt(clothLineup[index].id);
            clothLineup[index] = new ItemInfo(
                clothLineup[index].id,
                clothLineup[index].price,
                clothLineup[index].name,
                clothLineup[index].stock,
                true,
                clothLineup[index].isNew,
                clothLineup[index].explanation,
                clothLineup[index].sprite,
                clothLineup[index].role,
                clothLineup[index].characterIdList,
                clothLineup[index].charaIcon
                );
            // itemLineup is pointed back at the part list so the base redraw sees the rebuilt
            // sold-out entry.
            itemLineup = clothLineup;
            currentSelectItem = clothLineup[index];
            UpdateLineup();
            return true;
        }

        /// <summary>
        /// 部位ボタンを押した時の動作
        /// </summary>
        /// <param name="select"></param>
        private void ChangeTab(ShopConstants.TargetDressParts select)
        {
            switch (select)
            {
                case ShopConstants.TargetDressParts.HEAD:
                    tabAnimator.SetTrigger("head");
                    itemLineup = head;
                    break;
                case ShopConstants.TargetDressParts.BODY:
                    tabAnimator.SetTrigger("body");
                    itemLineup = body;
                    break;
                case ShopConstants.TargetDressParts.FOOT:
                    tabAnimator.SetTrigger("foot");
                    itemLineup = foot;
                    break;
                case ShopConstants.TargetDressParts.WEAPON:
                    tabAnimator.SetTrigger("weapon");
                    itemLineup = weapon;
                    break;
                case ShopConstants.TargetDressParts.OTHERS:
                    tabAnimator.SetTrigger("others");
                    itemLineup = other;
                    break;
            }

            // Only a real tab change returns to page one: from page 3 the offset is -(3 - 1) = -2,
            // landing on page 1. The cursor sound also plays only then.
            if (currentTab != select)
            {
                ChangeStartIndex(-(shopPage.currentPage - 1));
                UJKAudio.PlaySfx("SFX_SYS_INPUT2");
            }
            currentTab = select;
        }
    }
}
