/*
 * Plays the flower-gain animation for a battle reward. When FlowerGet.OnFinish reports that the
 * animation is done, the reward amount and the trade type are passed back to the parent
 * TradeEvent.
 */
using System;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    // 戦闘情報から獲得したバトルリングで
    // タイプ毎に集める花の数を更新する
    internal class BattleRewardAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        // 父
        private TradeEvent TradeEvent;
        // タイプ
        private WeddingEvent.TradeType Type = WeddingEvent.TradeType.NONE;
        // 結果値
        int Reward;

        [SerializeField] private FlowerGet FlowerGet;

        // 準備
        internal void Setup(TradeEvent tradeEvent, WeddingEvent.TradeType type)
        {
            TradeEvent = tradeEvent;
            Type = type;
            IsEnable = true;
        }

        // 演出前の必要設定
        internal void Ready()
        {
        }

        internal void StartAction(int reward)
        {
            IsActive = true;

            Reward = reward;

            // The reward reaches TradeEvent only from Finish, so it is applied after the animation
            // ends and not when StartAction runs.
            FlowerGet.OnFinish += Finish;
            FlowerGet.StartGetCurrency(Reward, Type);
        }

        internal void Finish()
        {
            TradeEvent.GetBattleReward(Reward, Type);
            IsActive = false;
        }
    }
}
