/*
 * Runs a threshold-reward event for one phase. KakigoriEvent implements IEventMain: Init loads the
 * day's event data and the icon pool and builds EventScene, and Finish saves the phase's ice total
 * and progress. EventScene builds a NormaCurrency from the saved ice count and the threshold list
 * and hands it to MakeAction. MakeAction reaches back through EventListener.GetMakeReward to add
 * ice and learn whether a threshold was hit. The smaller MonoBehaviours play animations and sounds
 * and expose flags that coroutines poll with WaitUntil. Later steps read the scene and currency
 * that Init creates, so Init must finish first.
 */
using System;
using System.Collections;
using System.Linq;
using ChaseGame.EventKakigori;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using UjkXrpcModuleTypes = UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame.EventKakigori
{
    public class EventDebug : MonoBehaviour
    {
    }

    #region 共通要素

    /// <summary>
    /// Shared hook. EventScene assigns GetMakeReward in Init and removes it in Finish, and
    /// MakeAction invokes it with the ice amount to add.
    /// </summary>
    public class EventListener : MonoBehaviour
    {
        /// <summary>
        /// 報酬獲得時に呼び出す処理
        /// 目標達成の有無と更新後のカウンターを返す
        /// </summary>
        public Func<int, (bool, NormaCurrency)> GetMakeReward { get; set; }
    }

    /// <summary>
    /// Tracks a running ice total against an ascending threshold list, and CheckTarget recomputes
    /// the current target after every change. Past the last threshold, targets keep repeating at
    /// the gap between the last two thresholds, so the list needs at least two entries once the
    /// total reaches its end.
    /// </summary>
    public class NormaCurrency : MonoBehaviour
    {
        /// <summary>
        /// _Norma is the current target total and _Offset is the threshold before it (0 for the
        /// first), so the band shown to the player runs from _Offset to _Norma.
        /// </summary>
        int _Count, _Norma, _Offset;

        /// <summary>
        /// Held by reference, so changes to the caller's list are only seen on the next
        /// CheckTarget.
        /// </summary>
        List<int> _NormaList;
        /// <summary>
        /// Index into _NormaList. Past the end it stays on the last index while _Norma keeps
        /// growing.
        /// </summary>
        int _TargetIndex;

        /// <summary>
        /// Display cap only: the string properties clamp to it, while the int properties stay
        /// unclamped.
        /// </summary>
        protected const int MAX_CURRENCY = 9999;

        public NormaCurrency(int totalCount, List<int> normaList)
        {
            _NormaList = normaList;
            _Count = totalCount;

            CheckTarget();
        }

        public int TargetNormaIndex
        {
            get
            {
                return _TargetIndex;
            }
        }

        /// <summary>
        /// Width of the current band. For example, thresholds [10, 20, 30] with total 25 give
        /// target 30, offset 20 and border 10.
        /// </summary>
        public int TargetBorder
        {
            get
            {
                return _Norma - _Offset;
            }
        }

        /// <summary>
        /// Clamped to 9999 and converted to full-width digits for TextMeshPro.
        /// </summary>
        public string TargetBorderString
        {
            get
            {
                return TextMeshProUtility.ConvertFullWidthChar(Math.Min(MAX_CURRENCY, TargetBorder).ToString());
            }
        }

        /// <summary>
        /// Progress inside the current band; in the example above, 25 - 20 = 5.
        /// </summary>
        public int TargetCount
        {
            get
            {
                return _Count - _Offset;
            }
        }

        public string TargetCountString
        {
            get
            {
                return TextMeshProUtility.ConvertFullWidthChar(Math.Min(MAX_CURRENCY, TargetCount).ToString());
            }
        }

        public int TotalCount
        {
            get
            {
                return _Count;
            }
        }

        /// <summary>
        /// With ascending thresholds this is at least 1, because CheckTarget always picks a target
        /// above the total.
        /// </summary>
        public int NeedCount
        {
            get
            {
                return _Norma - _Count;
            }
        }

        /// <summary>
        /// 指定したカウントにて目標を達成しているか確認する
        /// </summary>
        /// <param name="count">チェックするカウント数</param>
        /// <returns>trueなら達成</returns>
        public bool CheckNorma(int count)
        {
            // EventScene.GetMakeReward calls this before Add, so it reports whether this addition
            // reaches the target that was current before it.
            return _Norma <= _Count + count;
        }

        /// <summary>
        /// The target properties change only through CheckTarget, so read them after this call.
        /// </summary>
        public void Add(int count)
        {
            _Count += count;

            CheckTarget();
        }

        /// <summary>
        /// Sets _TargetIndex, _Norma and _Offset from _Count. It runs from the constructor and from
        /// Add.
        /// </summary>
        private void CheckTarget()
        {
            var normaList = _NormaList;
            var total = _Count;

            // While the total is below the last threshold, the first threshold greater than the
            // total is the target.
            if (normaList.Last() > total)
            {
                for (int i = 0; i < normaList.Count; i++)
                {
                    if (normaList[i] > total)
                    {
                        _TargetIndex = i;
                        _Norma = normaList[_TargetIndex];
                        // A total exactly on a threshold counts as passed: total 20 with [10, 20,
                        // 30] picks index 2, not 1.
                        _Offset = i > 0 ? normaList[i - 1] : 0;

                        return;
                    }
                }
            }
            else
            {
                // At or past the last threshold, targets continue in steps of the last gap.
                var diff = normaList[normaList.Count - 1] - normaList[normaList.Count - 2];
                // Gives the next step past the total: [10, 20, 30] with total 35 gives diff 10 and
                // (5 / 10 + 1) * 10 + 30 = 40. A total of 30 also gives 40.
                _Norma = ((total - normaList.Last()) / diff + 1) * diff + normaList.Last();
                _TargetIndex = normaList.Count - 1;
                // Offset is one step back, so TargetBorder stays equal to diff (10 in that
                // example).
                _Offset = _Norma - diff;
            }
        }
    }

    /// <summary>
    /// Holds the icon pool and current phase, and reads and writes the persisted Event2307 data
    /// through UserData.
    /// </summary>
    public class KakigoriEvent : MonoBehaviour, IEventMain
    {
        #region プレゼンテーション担当

        /// <summary> オープニング演出担当 </summary>
        [SerializeField]
        EventOP OPScene = default;
        /// <summary> スタンプ演出やリザルト演出を含む本編演出担当 </summary>
        [SerializeField]
        EventScene Scene = default;

        #endregion

        /// <summary> イベントアイコンを纏める構造体 </summary>
        private ItemIconPool ItemIconPool;
        /// <summary> 開始期 終盤期の区別用フラグ </summary>
        private UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE CurrentPhase;

        /// <summary>
        /// The null check covers destruction before Init created the pool, or when Init returned
        /// for another event type.
        /// </summary>
        private void OnDestroy()
        {
            if (ItemIconPool != null)
            {
                ItemIconPool.Dispose();
                ItemIconPool = null;
            }
        }

        //当日のSystemData
        UjkXrpcModuleTypes.SystemEventData2307Kakigori SystemData { get; set; }
        //UserData情報
        ChaseGame.UserData.Event2307Data UserData
        {
            get
            {
                // Not cached: each access reads the current instance from XrpcDataManager.
                return ChaseGame.UserData.XrpcDataManager.Instance.EventData.Event2307;
            }
        }

        /// <summary> イベント開催フラグ </summary>
        public bool IsOpen { get; private set; }
        /// <summary> 初回フラグ </summary>  
        public bool IsFirstEvent
        {
            get
            {
                // Stored inverted. The saved flag records that the event has started, so a first
                // event means it is false.
                return !UserData.isStartEvent;
            }
            set
            {
                UserData.isStartEvent = !value;
            }
        }

        /// <summary> イベント進行度の設定プロパティ </summary>
        public float EventProgress   
        {
            set
            {
                // Write-only; Finish sets it from the two phase progress values.
                UserData.progress = value;
            }
        }

        /// <summary> イベントプレイ回数 </summary>
        public int PlayCount
        {
            get
            {
                return UserData.count;
            }
            set
            {
                UserData.count = value;
            }
        }

        #region IEventMainの処理

        public IEnumerator Init(UjkXrpcModuleTypes.SystemEventDataBase systemEventData)
        {
            // Data of any other event type leaves IsOpen false and does nothing else.
            if (systemEventData is UjkXrpcModuleTypes.SystemEventData2307Kakigori data)
            {
                SystemData = data as UjkXrpcModuleTypes.SystemEventData2307Kakigori;

                ItemIconPool = new ItemIconPool();

                if (ItemIconPool == null)
                {
                    yield break;
                }

                // Reload completes before Scene.Init, which leads to MakeAction.Setup renting
                // icons from this pool.
                yield return ItemIconPool.Reload(SystemData.reward);

                // The phase arrives as a number and is cast. Only FIRST reads firstIceCount; any
                // other value reads secondIceCount.
                CurrentPhase = (UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE)SystemData.phase;

                yield return Scene.Init(ItemIconPool,
                                        SystemData.reward, 
                                        SystemData.needCount,
                                        CurrentPhase == UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE.FIRST ? UserData.firstIceCount : UserData.secondIceCount,
                                        CurrentPhase,
                                        SystemData.period_message);

                // Scene.Init completes only with a non-empty reward list; otherwise the event
                // stays closed.
                if (!Scene.IsInitComplete)
                {
                    yield break;
                }

                IsOpen = true;
            }
        }

        /// <summary> イベントの基本文章が始まるまで </summary>
        public IEnumerator PlayOpening()
        {
            if (OPScene != null)
            {
                // BGM starts before the wait, and the scene is readied only after OPScene reports
                // IsClosed.
                OPScene.Close(3);

                CallStartBGM();

                yield return new WaitUntil(() => OPScene.IsClosed);

                
                // Triggers the scene's in animation and fills MakeAction's icons and counts before
                // the opening title opens over it.
                Scene.Ready();
                
                // Finish clears IsFirstEvent, so every opening after the first receives false.
                yield return OPScene.Open(IsFirstEvent);

                Scene.Pop();

                // EventOP.AnimationCallOpenComplete sets IsOpenComplete.
                yield return new WaitUntil(() => OPScene.IsOpenComplete);

                OPScene.Finish();
            }
        }

        /// <summary> リザルト前演出 </summary>
        public IEnumerator PlayResult(IResultInfo resultInfo)
        {
            // Waits for the whole play step: the making flow, then the timer or next input.
            yield return Scene.Play();

            yield break;
        }

        /// <summary> ゲームモード選択画面 </summary>
        public IEnumerator PlayModeSelect()
        {
            yield return null;
        }

        public IEnumerator PlayEnding()
        {
            CallStopBGM();
            // Removes the scene's reward hook, so a later Init starts with a single subscriber.
            Scene.Finish();
            yield return null;
        }

        public IEnumerator Finish()
        {
            // Marks the event as started for later openings.
            IsFirstEvent = false;

            PlayCount = PlayCount + 1;

            if (CurrentPhase == UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE.FIRST)
            {
                // Saves this phase's total ice, which the next Init reads back as the starting
                // count.
                UserData.firstIceCount = Scene.Currency;

                // The last threshold is left out of the ratio: needCount [10, 20, 30, 40] with
                // currency 25 reaches 2 of 3 borders, giving progress 0.667.
                var borders = SystemData.needCount.Take(SystemData.needCount.Count - 1);

                UserData.firstItemProgress = (float)borders.Count(x => x <= Scene.Currency) / (float)borders.Count();
            }
            else if (CurrentPhase == UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE.SECOND)
            {
                UserData.secondIceCount = Scene.Currency;

                var borders = SystemData.needCount.Take(SystemData.needCount.Count - 1);

                UserData.secondItemProgress = (float)borders.Count(x => x <= Scene.Currency) / (float)borders.Count();
            }

            UserData.dirty = true;

            // Each phase counts for half: a first-phase value of 1.0 and a second of 0.333 give
            // 0.667.
            EventProgress = (UserData.firstItemProgress * 0.5f) + (UserData.secondItemProgress * 0.5f);

            yield return null;
        }

        void CallStartBGM()
        {
            UJKAudio.PlayMenuBgm("BGM_EVENT7");
        }

        void CallStopBGM()
        {
            UJKAudio.StopBgm("BGM_EVENT7", 1f);
        }

        #endregion
    }

    #endregion

    #region 中間演出要素

    /// <summary>
    /// Opening title based on EventIntroTitle. PhaseSet.Setup sets Phase, and
    /// AnimationCallOpenComplete raises the flag PlayOpening waits on.
    /// </summary>
    public class EventOP : EventIntroTitle
    {
        public bool IsOpenComplete { get; set; }

        public void AnimationCallOpenComplete()
        {
            IsOpenComplete = true;
        }

        public UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE Phase { private get; set; }

        public void CallTitleVoice()
        {
            // Phases other than FIRST and SECOND play no voice.
            if (Phase == UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE.FIRST)
            {
                UJKAudio.PlaySysVox("W_JOB1");
            }
            else if (Phase == UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE.SECOND)
            {
                UJKAudio.PlaySysVox("W_JOB2");
            }
        }

        public void CallTitleSE()
        {
        }

        public void CallIntroOpenSE()
        {
            UJKAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }

        public void CallIntroCloseSE()
        {
            UJKAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }
    }

    /// <summary>
    /// Main play scene. Init builds the currency and wires PhaseSet, MakeAction and the reward
    /// hook; Ready opens the scene; Play runs one making round and waits for input or the timer;
    /// Finish unhooks.
    /// </summary>
    public class EventScene : MonoBehaviour
    {
        [SerializeField]
        ButtonTrigger TouchTrigger = default;
        /// <summary>
        /// True on a decide input, a touch, timer expiry or the next button. The timer callback
        /// raises TimeUp, and the button handler raises PressNext.
        /// </summary>
        private bool IsDecideTrigger
        {
            get
            {
                return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || TimeUp || PressNext;
            }
        }
        bool TimeUp, PressNext;

        /// <summary> イベント共通情報 </summary>
        [SerializeField]
        EventListener EventListener = default;

        [SerializeField]
        MakeAction MakeAction = default;
        /// <summary>
        /// フェーズごとの表示切り替えクラス
        /// </summary>
        [SerializeField]
        PhaseSet PhaseSet = default;

        #region Time  
        /// <summary> イベント進行タイマー </summary>
        [SerializeField]
        EventTimer Timer = default;
        /// <summary> popup待機時間 </summary>
        private const int WAIT_TIMER = 20;
        #endregion

        /// <summary> 報酬情報リスト </summary>
        List<string> TargetList;
        /// <summary> 報酬アイテムアイコンのプール </summary>
        ItemIconPool ItemIconPool;

        public bool IsInitComplete { get; private set; }

        #region  フレーム情報
        [SerializeField]
        Animator sceneAnim = default;

        /// <summary> ボタン情報 </summary>
        [SerializeField]
        EventButton NextButton = default;
        #endregion

        #region HEADER情報

        [SerializeField]
        TextMeshProUGUI PeriodText = default;

        #endregion

        /// <summary>
        /// Shared with MakeAction, which keeps its own reference and gets this same object back
        /// from GetMakeReward.
        /// </summary>
        NormaCurrency EventCurrency;

        #region Initialize
        /// <summary> ステージ開始前の初期化処理 </summary>
        internal IEnumerator Init(ItemIconPool itemIconPool, List<string> reward, List<int> borders, int currency, UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE currentPhase, string period)
        {
            ItemIconPool = itemIconPool;

            // Created before the reward check, so Currency has a value even when Init returns
            // without completing.
            EventCurrency = new NormaCurrency(currency, borders);

            // A null or empty reward list leaves IsInitComplete false, which keeps KakigoriEvent
            // closed.
            if (reward == null || reward.Count == 0)
            {
                yield break;
            }

            TargetList = reward;

            SetPeriod(period);

            PhaseSet.Setup(currentPhase);

            // Must come after EventCurrency exists, because Setup reads TargetNormaIndex to pick
            // the first stamp image.
            MakeAction.Setup(EventListener, itemIconPool, TargetList, EventCurrency);

            // Func delegates combine with +=, and invoking several handlers returns only the last
            // result. Finish must remove this handler before another Init.
            EventListener.GetMakeReward += GetMakeReward;

            IsInitComplete = true;

            yield return null;
        }

        /// <summary>
        /// Called from PlayOpening before the opening title opens.
        /// </summary>
        internal void Ready()
        {
            Open();

            MakeAction.Ready();
        }
        #endregion

        #region PLAY 

        internal IEnumerator Play()
        {
            // The predicate plays the input sound on the frame it sees a decide input and then
            // returns true.
            yield return new WaitWithCondition(0.8f, () =>
            {
                if (IsDecideTrigger)
                {
                    CallPlayInSE();
                    return true;
                }
                else
                {
                    return false;
                }
            });

            yield return null;

            // StartCoroutine runs CoMakeFlow up to its first yield at once, which sets IsActive to
            // true. Without that, the next wait would pass immediately.
            MakeAction.StartAction();

            yield return new WaitUntil(() => MakeAction.IsActive == false);

            // After making, the scene ends on a 20-count timer or on any input that
            // IsDecideTrigger accepts.
            Timer.SetTimer(WAIT_TIMER, false);
            Timer.StartTimer(() => TimeUp = true);

            // Each call adds another OnPress handler; that handler sets PressNext and finishes the
            // button.
            SetButton();

            yield return new WaitUntil(() => IsDecideTrigger);
        }

        internal void Finish()
        {
            EventListener.GetMakeReward -= GetMakeReward;
        }

        #endregion

        /// <summary>
        /// Order matters: CheckNorma before Add tests the old target. For example, NeedCount 2 and
        /// reward 2 returns true, and the returned currency has already moved to the next target.
        /// </summary>
        private (bool, NormaCurrency) GetMakeReward(int reward)
        {
            var norma = EventCurrency.CheckNorma(reward);

            EventCurrency.Add(reward);

            return (norma, EventCurrency);
        }

        #region アニメーション用メソッド
        public void Open()
        {
            sceneAnim.SetTrigger("in");
        }

        public void Pop()
        {
            sceneAnim.SetTrigger("pop");
        }

        #region アニメーション用SE / VOICEコール

        public void CallSceneInSE()
        {
        }

        public void CallPlayInSE()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }

        void SetButton()
        {
            NextButton.OnPress += call;

            NextButton.SetPlay(true);

            void call()
            {
                PressNext = true;
                NextButton.Finish();
            }
        }

        #endregion

        #endregion

        #region Set Parameter

        void SetPeriod(string period)
        {
            PeriodText.text = period;
        }

        #endregion

        /// <summary>
        /// Total ice that KakigoriEvent.Finish saves, not the count inside the band.
        /// </summary>
        public int Currency
        {
            get
            {
                return EventCurrency.TotalCount;
            }
        }

    }

    /// <summary>
    /// Raises a roulette value toward 1 at a speed picked at random from Speeds and feeds it to the
    /// animator's rate each frame until it is full or stopped. Value holds the grade that GaugeBAD,
    /// GaugeGOOD or GaugeGREAT last set.
    /// </summary>
    public class GaugeUI : MonoBehaviour
    {
        [SerializeField]
        Animator RouletteAnim = default;

        [SerializeField]
        List<float> Speeds = default;

        const float MIN_ROULETTE = 0, MAX_ROULETTE = 1;

        float roulette;

        /// <summary>
        /// Starts at 3, the BAD grade. MakeUI.StartRoulette maps 5, 4 and 3 to its three judge
        /// views.
        /// </summary>
        public int Value { get; set; } = 3;

        public bool IsActive { get; set; }

        public IEnumerator StartGauge()
        {
            // Added once per frame, so the fill depends on frame rate: a speed of 0.02 fills the
            // gauge in 50 frames.
            var speed = Speeds[UnityEngine.Random.Range(0, Speeds.Count)];

            IsActive = true;

            RouletteAnim.SetTrigger("in");
            RouletteAnim.SetFloat("rate", roulette);

            // Ends when the value is full or when StopGauge clears IsActive. The flag is rechecked
            // after each frame's yield.
            while (IsActive && roulette < MAX_ROULETTE)
            {
                roulette += speed;

                // Clamps the overshoot so the animator never receives more than 1.
                if (roulette > MAX_ROULETTE)
                {
                    roulette = MAX_ROULETTE;
                }

                RouletteAnim.SetFloat("rate", roulette);

                yield return null;
            }

            RouletteAnim.SetFloat("rate", roulette);

            IsActive = false;

            Debug.Log("GAUGE FINISH : " + roulette);
        }

        public void StopGauge()
        {
            IsActive = false;

            Debug.Log("GAUGE STOP : " + roulette);
        }

        #region UTILITY 

        public void GaugeBAD()
        {
            Value = 3;

            Debug.Log("GAUGE INTO BAD");
        }

        public void GaugeGOOD()
        {
            Value = 4;

            Debug.Log("GAUGE INTO GOOD");
        }

        public void GaugeGREAT()
        {
            Value = 5;

            Debug.Log("GAUGE INTO GREAT");
        }
        #endregion

    }

    /// <summary>
    /// Countdown overlay. StartCount triggers its animation, and MakeUI waits on IsCountUp, which
    /// CountUp sets.
    /// </summary>
    public class CountDownUI : MonoBehaviour
    {
        [SerializeField]
        Animator anim = default;

        public bool IsCountUp;

        public void CountUp()
        {
            IsCountUp = true;
        }
        internal void StartCount()
        {
            anim.SetTrigger("in");
        }

        internal void Finish()
        {
            gameObject.SetActive(false);
        }

        public void CallReadyVoice()
        {
            UJKAudio.PlaySysVox("W_JOB3");

        }

        public void CallStartVoice()
        {
            UJKAudio.PlaySysVox("W_JOB4");
        }

        public void CallStartSE()
        {
            UJKAudio.PlaySfx("SFX_EVT_JOB1");

        }
    }

    /// <summary>
    /// Judge overlay. MakeUI waits on IsViewFinish, which ViewFinish sets, and then deactivates the
    /// object.
    /// </summary>
    public class JudgeUI : MonoBehaviour
    {
        [SerializeField]
        Animator anim = default;

        public bool IsViewFinish;

        public void ViewFinish()
        {
            IsViewFinish = true;
        }
        internal void StartJudgeView()
        {
            anim.SetTrigger("in");
        }

        internal void Finish()
        {
            gameObject.SetActive(false);
        }

        public void CallJudgeSEGreat()
        {
            UJKAudio.PlaySfx("SFX_EVT_JOB2");
        }

        public void CallJudgeSEGood()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }

        public void CallJudgeSEBad()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT2");
        }

        public void CallJudgeVoiceGreat()
        {
            UJKAudio.PlaySysVox("W_JOB5");
        }

        public void CallJudgeVoiceGood()
        {
            UJKAudio.PlaySysVox("W_JOB6");
        }
    }

    /// <summary>
    /// Making panel. It opens and closes with sounds, runs the countdown, gauge and judge sequence
    /// in StartRoulette, and shows the target reward and band counts in InfoUpdate.
    /// </summary>
    public class MakeUI : MonoBehaviour
    {
        [SerializeField]
        Animator MakeAnim = default;
        [SerializeField]
        Animator RouletteCharaAnim = default;
        [SerializeField]
        Animator ButtonPressInfoAnim = default;
        [SerializeField]
        CountDownUI CountDown = default;
        [SerializeField]
        GaugeUI Gauge = default;
        [SerializeField]
        List<JudgeUI> Judges = default;

        [SerializeField]
        Image rewardImage = default;
        [SerializeField]
        Image rewardGearImage = default;
        [SerializeField]
        TextMeshProUGUI countText = default;
        [SerializeField]
        TextMeshProUGUI borderText = default;

        NormaCurrency Currency;

        public void Open()
        {
            MakeAnim.SetTrigger("in");

            CallOpenSE();
        }

        public void Close()
        {
            MakeAnim.SetTrigger("out");

            CallCloseSE();

        }

        public bool IsCloseFinish { get; private set; }

        public void OutEffectFinish()
        {
            IsCloseFinish = true;
        }

        public void Finish()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The callback runs only after the judge view ends, and MakeAction.CoRoulette waits on it.
        /// </summary>
        public IEnumerator StartRoulette(Action callback)
        {
            CountDown.StartCount();

            yield return new WaitUntil(() => CountDown.IsCountUp);

            CountDown.Finish();

            RouletteCharaAnim.SetTrigger("in");

            yield return Gauge.StartGauge();

            RouletteCharaAnim.SetTrigger("out");

            // 5 selects Judges[0], 4 selects Judges[1] and 3 selects Judges[2]. Any other Value
            // shows no judge and goes straight on.
            var judge = Gauge.Value switch
            {
                5 => Judges[0],
                4 => Judges[1],
                3 => Judges[2],
                _ => null,
            };

            if (judge != null)
            {
                judge.StartJudgeView();
                yield return new WaitUntil(() => judge.IsViewFinish);
                judge.Finish();
            }

            ButtonPressInfoAnim.SetTrigger("out");

            callback();
        }

        /// <summary>
        /// Only a running gauge is stopped, so a stop after the gauge filled does nothing.
        /// </summary>
        public void StopRoulette()
        {
            if (Gauge.IsActive)
            {
                Gauge.StopGauge();
            }
        }

        /// <summary>
        /// A null sprite shows the gear image in place of the reward icon.
        /// </summary>
        public void InfoUpdate(Sprite reward, NormaCurrency count)
        {
            Currency = count;

            if (reward == null)
            {
                rewardImage.enabled = false;
                rewardGearImage.enabled = true;
            }
            else
            {
                rewardImage.enabled = true;
                rewardGearImage.enabled = false;
                rewardImage.sprite = reward;
            }

            borderText.text = count.TargetBorderString;
            countText.text = count.TargetCountString;
        }

        void CallOpenSE()
        {
            UJKAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }

        void CallCloseSE()
        {
            UJKAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }
    }

    /// <summary>
    /// Swaps sprites, colors and the stamp object to match the current phase.
    /// </summary>
    public class PhaseSet : MonoBehaviour
    {
        [SerializeField]
        Image titleBgImage = default;

        [SerializeField]
        Image bgImage = default;
        [SerializeField]
        Image titleImage = default;
        [SerializeField]
        Image infoImage = default;

        [SerializeField]
        TextMeshProUGUI countText = default;
        [SerializeField]
        TextMeshProUGUI infoText = default;

        [SerializeField]
        StampUI stampUI = default;

        [SerializeField]
        List<Sprite> titleBgSprites = default;

        [SerializeField]
        List<Sprite> bgSprits = default;

        [SerializeField]
        List<Sprite> titleSprites = default;

        [SerializeField]
        List<Sprite> infoSprites = default;

        [SerializeField]
        List<Color> phaseColors = default;

        [SerializeField]
        List<GameObject> stampObjs = default;

        [SerializeField]
        EventOP Opening = default;

        public void Setup(UjkXrpcModuleTypes.SystemEventData2307Kakigori.PHASE phase)
        {
            Opening.Phase = phase;

            // The phase number indexes every list, so each list needs an entry for each phase
            // value used.
            var index = (int)phase;

            titleBgImage.sprite = titleBgSprites[index];

            bgImage.sprite = bgSprits[index];
            titleImage.sprite = titleSprites[index];
            infoImage.sprite = infoSprites[index];

            countText.color = phaseColors[index];
            infoText.color = phaseColors[index];

            stampUI.StampObj = stampObjs[index];
        }
    }

    #endregion
}
