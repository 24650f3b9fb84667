/*
 * Runs one make-and-reward sequence. After Setup supplies the trade event and stage type,
 * StartAction opens the make UI, waits for a decide input or a 15-second timer, and runs a
 * roulette until it is stopped. It then plays the flower-get effect and reports the gauge value as
 * a battle reward. IsActive stays true from opening until the close animation has finished, so
 * callers can poll it to wait for the whole sequence.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame.EventTrade.Idol
{
    public class MakeAction : MonoBehaviour
    {
        public const int MAKE_COUNT_LEVEL1 = 3;
        public const int MAKE_COUNT_LEVEL2 = 4;
        public const int MAKE_COUNT_LEVEL3 = 5;
        private TradeEvent TradeEvent;
        private WeddingEvent.TradeType Type;

        [SerializeField]
        private EventTimer Timer;
        private const int START_TIMER = 15;

        [SerializeField]
        private MakeUI Make;
        [SerializeField]
        private GaugeUI Gauge;
        [SerializeField]
        private FlowerGet FlowerGet;
        [SerializeField]
        private ButtonTrigger TouchTrigger;

        public bool IsEnable { get; private set; }
        public bool IsActive { get; private set; }

        /// <summary>
        /// Must be called before StartAction; the reward step uses both values.
        /// </summary>
        internal void Setup(TradeEvent tradeEvent, WeddingEvent.TradeType type)
        {
            this.TradeEvent = tradeEvent;
            Type = type;
        }

        internal void StartAction()
        {
            StartCoroutine(CoMakeFlow());
        }

        /// <summary>
        /// The 0.8-second pause separates the roulette stop from the reward animation.
        /// </summary>
        private IEnumerator CoMakeFlow()
        {
            IsActive = true;
            Make.Open();
            yield return CoStartWait();
            yield return CoRoulette();
            yield return new UnityEngine.WaitForSeconds(0.8f);
            yield return CoGetReward();
            Make.Close();
            yield return new UnityEngine.WaitUntil(() => Make.IsCloseFinish);
            Make.Finish();
            IsActive = false;
        }

        private IEnumerator CoStartWait()
        {
            bool IsTimeUp = false;
            Timer.SetTimer(START_TIMER, true);
            // The timer callback only raises a flag; the wait ends on whichever comes first, input
            // or timeout, and the sound plays in both cases.
            Timer.StartTimer(() => { IsTimeUp = true; });
            yield return new WaitUntil(() => UJKIO.IsDecideTrigger() || IsTimeUp);
            CallStartRouletteSE();
            Timer.StopTimer();
        }

        private IEnumerator CoRoulette()
        {
            bool IsSelect = false;
            StartCoroutine(Make.StartRoulette(() => { IsSelect = true; }));
            // && binds tighter than ||, so the roulette stops on a decide input only while the
            // gauge is active, or when it selects on its own; the next wait then holds until the
            // selection callback has fired.
            yield return new WaitUntil(() => Gauge.IsActive && UJKIO.IsDecideTrigger() || IsSelect);
            Make.StopRoulette();
            yield return new WaitUntil(() => IsSelect);
        }

        private IEnumerator CoGetReward()
        {
            bool isRewardFinish = false;
            // The reward is reported only when the flower animation signals completion, using the
            // gauge value at that moment.
            Action RewardFinish = () =>
            {
                TradeEvent.GetBattleReward(Gauge.Value, Type);
                isRewardFinish = true;
            };
            FlowerGet.OnFinish += RewardFinish;
            // This extra handler unhooks RewardFinish once the event fires, so a later run does
            // not report the reward twice.
            FlowerGet.OnFinish += () => { FlowerGet.OnFinish -= RewardFinish; };
            FlowerGet.StartGetCurrency(Gauge.Value, Type);
            yield return new WaitUntil(() => isRewardFinish);

        }

        /// <summary>
        /// Accepts either the decide input or the on-screen touch button.
        /// </summary>
        private bool IsDecideTrigger
        {
            get
            {
                return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered;
            }
        }

        private void CallStartRouletteSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");
        }

    }
}
