using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    // 共通処理
    public class BingoCommonEvent : MonoBehaviour
    {
        // ビンゴ揃い情報
        public Action Bingo { get; set; }
        // ビンゴ開封情報
        public Action<List<int>> OpenNumber { get; set; }
        // 景品獲得情報
        public Action<int> GetBattleReward { get; set; }
        // ページ変更情報
        public Action<int> ChangePage { get; set; }
        // タイムアップ情報
        public Action TimeUp { get; set; }
        // 退出情報
        public Action RequestExit { get; set; }
        // アイテム選択情報
        public Action<TradeItem> SelectItem { get; set; }
        // アイテム交換情報
        public Action<TradeItem> Trade { get; set; }
        // UI操作ロック
        public Action<bool> UILock { get; set; }
    }
}
