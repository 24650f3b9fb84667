/*
 * Pages a fixed set of trade item buttons through a reward item list. Setup stores the icon pools,
 * sorts the list and computes the page count, and Ready shows a clamped page and sets the arrows.
 * StartAction subscribes ChangePage to TradeEvent.ChangePage, so page requests from the arrow
 * handlers come back through TradeEvent and fill the buttons. The arrow handlers are rewired on
 * every page change, so each arrow is hooked only while a move in its direction is possible.
 * Finish removes all of these subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    // 商品ページ切り替えの演出と計算
    internal class PageChangeAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        // 父
        private TradeEvent TradeEvent;
        // 総ページ数。1ページ起点
        private int TotalPage;
        // 開始時のページ数。1ページ起点
        public const int START_PAGE_COUNT = 1;
        // 現在のページ数。1ページ起点
        private int NowPage = START_PAGE_COUNT;

        // 交換アイテムの一覧のタイプ
        private WeddingEvent.TradeType Type;

        // ページ送りボタン
        [SerializeField] private PageChangeButton PageChangeButton;

        // アイテムアイコンプール
        private TradeItemIconPool ItemIconPool;
        // キャラクターアイコンプール
        private TradeCharaIconPool CharaIconPool;
        // 戦勝景品の処理対象リスト 抽選数が0になったアイテムは破棄するので外から受け取る
        private List<TradeItem> ItemList;
        // 差し込み先のボタン
        [SerializeField] private List<TradeItemButton> TradeItemButtons;

        // 準備
        internal void Setup(TradeEvent tradeEvent, TradeItemIconPool itemIcon, TradeCharaIconPool charaIcon, List<TradeItem> itemList, WeddingEvent.TradeType type)
        {
            this.TradeEvent = tradeEvent;
            Type = type;
            this.ItemIconPool = itemIcon;
            CharaIconPool = charaIcon;

            // 持ち時間で消滅してるの前に生成しないの対応
            ItemList = itemList == null ? null : itemList.OrderBy(x => x.Remain < 0).ToList();
            // 戦闘結果を反映したアイテム数を割り出し
            TotalPage = itemList == null ? 0 : itemList.Count / TradeItemButtons.Count + ((itemList.Count % TradeItemButtons.Count > 0) ? 1 : 0);
            // The sort orders by a bool, and OrderBy is stable with false first, so items whose
            // Remain is zero or more keep their order and items with negative Remain move to the
            // end. TotalPage is the ceiling of items over buttons: 10 items on 4 buttons gives 2,
            // plus 1 for the remainder, so 3 pages. An empty or null list gives 0 pages.
            NowPage = START_PAGE_COUNT;
            IsEnable = true;
        }

        // 演出前の必要設定
        internal void Ready(int page = START_PAGE_COUNT)
        {
            // 表示ページセット
            ChangePage(page);
            // ChangePage stores the requested page without clamping, so NowPage is clamped again
            // here before the arrows are set. The button contents still follow the page that was
            // requested.
            NowPage = CheckPage(page);

            // 現在ページが総ページの時は右書き込み不可
            // 現在ページが開始ケツの時は左書き込み不可
            if (CheckAvailableNext())
            {
                PageChangeButton.SetNextEnable(true);
            }
            else
            {
                PageChangeButton.SetNextEnable(false);
            }
            if (CheckAvailablePrev())
            {
                PageChangeButton.SetPrevEnable(true);
            }
            else
            {
                PageChangeButton.SetPrevEnable(false);
            }
            PageChangeButton.SetPage(NowPage, TotalPage);
        }

        internal void StartAction()
        {
            IsActive = true;

            TradeEvent.ChangePage += ChangePage;

            // Rewires the arrow handlers for the current page now that page requests are routed
            // back through TradeEvent.
            UpdatePageChangeButton();
        }

        internal void Finish()
        {
            if (PageChangeButton != null)
            {
                PageChangeButton.OnNextPress -= PressNextPageChangeButton;
                PageChangeButton.OnPrevPress -= PressPrevPageChangeButton;
            }

            TradeEvent.ChangePage -= ChangePage;

            IsActive = false;
        }

        // ページ変更時の処理
        private void ChangePage(int page)
        {
            // ページ反映
            NowPage = page;

            UpdatePageChangeButton();

            for (int i = 0; i < TradeItemButtons.Count; i++)
            {
                // Each page covers consecutive list slots: with 4 buttons, page 2 shows indices 4
                // to 7, and any slot past the end of the list gets null.
                int index = i + TradeItemButtons.Count * (NowPage - 1);
                TradeItemButtons[i].SetItem(ItemIconPool, CharaIconPool, ItemList.Count > index ? ItemList[index] : null, Type);
            }

            // 変更時処理通知
            TradeEvent.PageUpdated?.Invoke();
        }

        private void PressNextPageChangeButton()
        {
            // ページ送るからカソル解除
            TradeEvent.SelectItem(null);
            // The page is not changed here directly. The request goes through
            // TradeEvent.ChangePage, which reaches ChangePage only once StartAction has subscribed
            // it.
            TradeEvent.ChangePage(NowPage + 1);
        }

        private void PressPrevPageChangeButton()
        {
            // ページ戻るからカソル解除
            TradeEvent.SelectItem(null);
            TradeEvent.ChangePage(NowPage - 1);
        }

        // ページボタンの色変更
        private void UpdatePageChangeButton()
        {
            if (PageChangeButton != null)
            {
                // Both handlers are removed first so that the re-adds below never attach either
                // one twice, however often the page changes.
                PageChangeButton.OnNextPress -= PressNextPageChangeButton;
                PageChangeButton.OnPrevPress -= PressPrevPageChangeButton;
                // 現在ページが総ページの時は右書き込み不可
                // 現在ページが開始ケツの時は左書き込み不可
                if (CheckAvailableNext())
                {
                    PageChangeButton.OnNextPress += PressNextPageChangeButton;
                    PageChangeButton.SetNextEnable(true);
                }
                else
                {
                    PageChangeButton.SetNextEnable(false);
                }
                if (CheckAvailablePrev())
                {
                    PageChangeButton.OnPrevPress += PressPrevPageChangeButton;
                    PageChangeButton.SetPrevEnable(true);
                }
                else
                {
                    PageChangeButton.SetPrevEnable(false);
                }

                PageChangeButton.SetPage(NowPage, TotalPage);
            }
        }

        // ページ数の補正
        private int CheckPage(int page)
        {
            // Clamps a page to the range 1 to TotalPage: 0 becomes 1, and with 3 pages 4 becomes
            // 3. When TotalPage is 0, every page clamps to 0.
            return Math.Min(Math.Max(page, START_PAGE_COUNT), TotalPage);
        }

        // 書き込み前のページが総ページを超えていない
        private bool CheckAvailableNext()
        {
            var next = NowPage + 1;
            // A move is possible only when clamping leaves the target unchanged. On page 3 of 3,
            // next is 4 but clamps to 3, so the move is refused.
            return next == CheckPage(next);
        }

        // 書き込み前のページが開始ページより前に行かない
        private bool CheckAvailablePrev()
        {
            var prev = NowPage - 1;
            return prev == CheckPage(prev);
        }
    }
}
