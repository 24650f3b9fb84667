/*
 * Runs the continue screen: a yes/no choice with a countdown from 20 while the player's character
 * is shown. On Yes, it reloads server and user data and then runs billing. CoMain drives the flow.
 * MainTimer counts down through ChangeMainCount, which sets m_isEndFlag at zero, and CoMain stops
 * waiting once that flag is set or a choice is made. userData.sceneReturn turns true only after a
 * successful billing. Load failures set m_UpdateError, which replaces billing with an error dialog
 * and turns the answer into No.
 */
using System.Collections;
using System.Collections.Generic;
using ChaseGame.Entry;
using static ChaseGame.Entry.EntrySceneData;
using ChaseGame.System;
using ChaseGame.Timer;
using ChaseGame.UserData;
using static TestModeSkeleton.GameSettings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//コンティニュー画面
public class ContinueScene : SceneStackBase
{
    [SerializeField] private YesNoSelect m_Yns;
    [SerializeField] private RectTransform m_BillingTop;

    [SerializeField] private TimerObject m_TimerObject;

    [SerializeField] private CharacterImage m_CharacterImage;        //キャラ
    [SerializeField] private List<Sprite> m_NumPinks;
    [SerializeField] private List<Sprite> m_NumYellows;
    [SerializeField] private Image m_NumYellow10;
    [SerializeField] private Image m_NumYellow01;
    [SerializeField] private Image m_NumPink;
    [SerializeField] private Animator m_BaseCountAnim;
    [SerializeField] private GameObject m_ParticleRedObj;
    [SerializeField] private GameObject m_ParticleYeObj;
    [SerializeField] private GameObject m_CircleObj;

    [SerializeField] private DemoInformation m_CloseInfomation;
    [SerializeField] private GameObject m_LoadingObj;

    [SerializeField] private ContinueErrorDialog m_ContinueErrorDialog;

    /// <summary>
    /// Character shown when no user customization is loaded.
    /// </summary>
    private int m_CharaId = 1;

    const string m_ContinueBGM = "BGM_CONTINUE1";       //コンティニューBGM

    /// <summary>
    /// Starting count. ChangeMainCount indexes each digit sprite list directly by tens and units
    /// digit, so each list needs ten sprites.
    /// </summary>
    const int m_Countdown = 20;                         //カウントダウン

    [SerializeField, Range(0f, 5f)] private float m_CountStartDelay = 1.0f;
    //カウント秒数。１カウント[sec]
    [SerializeField, Range(1f, 5f)] private float m_CountDownInterval = 1.0f;
    /// <summary>
    /// Assets loaded by this scene, released in OnDestroy.
    /// </summary>
    private List<IAssetRelease> m_Assets = new List<IAssetRelease>();

    /// <summary>
    /// Remaining count written by MainTimer; CoMain reads it to tell a timeout (0) from an early
    /// answer.
    /// </summary>
    private int m_NowTime;           //現在カウント  
    /// <summary>
    /// Set by ChangeMainCount at zero or by CoMain after the choice; it ends both the MainTimer
    /// loop and the wait in CoMain.
    /// </summary>
    private bool m_isEndFlag;        //終了フラグ

    [SerializeField] private Animator m_InfoBaseAnim;   //Info情報ベース
    [SerializeField] private Image m_TimerBaseImg;      //残り時間ベース
    [SerializeField] private Image m_Timer1Img;         //残り時間１
    [SerializeField] private Image m_Timer2Img;         //残り時間２
    [SerializeField] private Image m_Timer3Img;         //残り時間３
    /// <summary>
    /// Set by CoLoadDatas when all loads end, whether or not any of them failed.
    /// </summary>
    private bool m_IsLoadFinish;
    private bool m_UpdateError;

    //スタート
    void Start()
    {
        this.StartCoroutine(CoMain());
    }

    //コンティニューコルーチン
    IEnumerator CoMain()
    {
        //ギミック実行
        GimmickManager.Instance.PlayGimmick(GimmickPattern.ContinuePattern);

        //コンティニューBGM再生
        UJKAudio.PlayMenuBgm(m_ContinueBGM);

        //キャラクター取得
        if (XrpcDataManager.Instance.UserCustomize != null)
        {
            m_CharaId = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
        }

        {
            // Creating the iterator runs none of its code; loading starts only when the player
            // answers Yes and it is started below.
            var coLoadDatas = CoLoadDatas();

            // The yes/no selection runs alongside the character image load, so an answer can
            // arrive before the countdown starts.
            CallbackReceiver<YesNoSelect.Result> aop = m_Yns.StartSelect(YesNoSelect.CallbackTiming.OnAllComplete);

            StartCoroutine(aop);

            var charaDataset = ContentsAssetLoader.LoadCharaImageDataset(m_CharaId, ContentsAssetLoader.CharaSpriteVariation.DEFAULT);
            m_Assets.Add(charaDataset);
            yield return charaDataset;
            m_CharacterImage.SetDataset(charaDataset.resource);         //キャラ表示更新　m_CharacterImageにキャラ画像をセットして表示
            m_CharacterImage.faceType = CharacterImage.FaceType.NORMAL; //キャラの表情ステート

            // タイマー関係
            EnableTimerImgs(false);

            // ここからの返り値では、コンティニューを続けるか次の画面へ遷移するかが返ってくる。
            userData.sceneReturn = false;

            m_CloseInfomation.Hide();
            m_LoadingObj.SetActive(false);
            // 閉店の情報表示
            if (SingletonBehaviour<PcbStatusMonitor>.Instance.shopClosePhase == ShopClosePhase.ClosedPhase)
            {
                m_CloseInfomation.SetMessage("まもなく閉店準備のためプレーできなくなります。");
            }

            SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.AllFront);

            //タイマー開始
            yield return new WaitForSeconds (m_CountStartDelay);

            // The countdown begins m_CountStartDelay seconds after the wipe out is started.
            StartCoroutine (MainTimer ());

            //終了待ち
            while (!m_isEndFlag && aop.result == YesNoSelect.Result.None) { yield return null; }

            // Infoベースのアニメーションを終了させる
            m_InfoBaseAnim.SetTrigger("out");
            // One frame lets the out trigger take effect before the wait reads the new state's
            // normalized time, which must pass 1 for the animation to finish.
            yield return null;
            yield return new WaitWhile(() => m_InfoBaseAnim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f);
            yield return new WaitForSeconds(0.5f); //隙間対策

            // ゲームオーバーダイアログ表示------------------------------

            //カウントが終了していればタイマーを停止する処理をいれる
            if (m_NowTime != 0)
            {
                // Runs only when the choice came before zero. A count still in a first-half state
                // is jumped to its end (1.0) and any other state to its start (0.0). Then the
                // animator is frozen and the particles and circle are hidden.
                var frame = IsFirstHalf(m_BaseCountAnim) ? 1.0f : 0.0f;
                m_BaseCountAnim.Play(m_BaseCountAnim.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, frame);
                yield return null;
                m_BaseCountAnim.SetFloat("speed", 0.0f);
                m_BaseCountAnim.enabled = false;
                m_ParticleRedObj.SetActive(false);
                m_ParticleYeObj.SetActive(false);
                m_CircleObj.SetActive(false);
            }

            yield return null;

            //終わり
            m_isEndFlag = true;

            // Only Yes loads; No or a timeout waits one second and goes straight to the wipe.
            if (aop.result == YesNoSelect.Result.Yes)
            {
                m_LoadingObj.SetActive(true);
                this.StartCoroutine(coLoadDatas);
                // Waits for CoLoadDatas; the play count and the login day are updated even when
                // loading failed.
                yield return new WaitUntil(() => m_IsLoadFinish);

                //プレー回数更新
                XrpcDataManager.Instance.UserPlay.IncrementPlayCount();

                UJKGameRoot.LoginDayCountUpdate();

                m_CloseInfomation.Hide();

                if(!m_UpdateError)
                {
                    //課金
                    var baop = BillingDialog.CreateBilling(m_BillingTop, null, UJKConsumeType.Game, m_TimerObject);
                    // Billing and the timer display run as separate coroutines; the timer images
                    // appear only outside free play, once the timer system exists.
                    StartCoroutine(baop);

                    var dialogTimerCor = ShowDialogTimer();
                    StartCoroutine(dialogTimerCor);

                    m_LoadingObj.SetActive(false);

                    //結果待ち
                    while (baop.result == null) { yield return null; }
                    dialogTimerCor = null;
                    // Only an OK result counts the continue and starts play, with the free flag
                    // taken from the billing type; any other result leaves sceneReturn false.
                    if (baop.result.result == BillingResult.Result.OK)
                    {
                        //プラス一回
                        UJKPlaySession.Instance.GameContinueEvent();
                        //ゲーム開始処理
                        UJKPlaySession.Instance.GamePlayStartEvent(baop.result.billingType == BillingType.Free);
                        // コンティニューの返り値をtrueにしてwipeoutへ行く
                        userData.sceneReturn = true;
                    }
                }
                else
                {
                    // On a load error no billing is shown. The answer becomes No, the error dialog
                    // is shown with E_LOAD, and the flow waits for IsEndDialog.
                    aop.result = YesNoSelect.Result.No; //強制的にありえない状況になったため、いいえ扱いにしている
                    m_LoadingObj.SetActive(false);

                    StartCoroutine(m_ContinueErrorDialog.DispErrorDialog(EntrySceneData.BREAK_ENTEY.E_LOAD, m_TimerObject));
                    yield return new WaitWhile(() => m_TimerObject.GetTimerSystem() == null);
                    EnableTimerImgs(true);

                    yield return new WaitUntil(() => m_ContinueErrorDialog.IsEndDialog);
                }
            }
            else
            {
                yield return new WaitForSeconds(1.0f); //隙間対策
            }
        }

        //ワイプアウト
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.DefaultCurtain, WipeManager.ScreenFlag.Underlay, instant: false);
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.None, WipeManager.ScreenFlag.Back, instant: false);
        // Both wipes are started, but the scene waits only for the underlay wipe before stopping
        // and unloading the BGM and exiting.
        yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Underlay);

        //BGMストップ
        UJKAudio.StopBgm(m_ContinueBGM);
        UJKAudio.UnloadBgm(m_ContinueBGM);

        //おしまい
        Exit();
    }

    private void OnDestroy()
    {
        // Every asset collected in m_Assets is released and the list is cleared when the scene
        // object is destroyed.
        base.OnDestroy();

        foreach (var asset in m_Assets)
        {
            asset.Release();
        }
        m_Assets.Clear();
    }

    /// <summary>
    /// True for the first-half countdown state of either colour on layer 0.
    /// </summary>
    private bool IsFirstHalf(Animator animator)
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("countdown_yellow_firsthalf"))
        {
            return true;
        }
        else if (animator.GetCurrentAnimatorStateInfo(0).IsName("countdown_red_firsthalf"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Counts down from m_Countdown once per m_CountDownInterval of scaled frame time. With a 1
    /// second interval, the late animation fires at 0.5 s and the count drops at 1.0 s; after each
    /// drop the accumulator restarts at 0.
    /// </summary>
    private IEnumerator MainTimer()
    {
        float remainTime = 0;
        float NowTime = m_Countdown;
        m_NowTime = (int)NowTime;
        ChangeMainCount(m_NowTime);
        yield return null;
        bool isLateAnim = false;

        // 1カウント進んだらアニメーションさせる
        while (!m_isEndFlag)
        {
            remainTime += Time.deltaTime;
            if (remainTime >= m_CountDownInterval)
            {
                m_NowTime--;
                ChangeMainCount(m_NowTime);
                StartCountDownAnim(m_NowTime);
                remainTime = 0;
                isLateAnim = false;
            }
            else if (remainTime >= m_CountDownInterval - 0.5f && !isLateAnim)
            {
                LateCountDownAnim(m_NowTime);
                isLateAnim = true;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Counts of 10 and above use two yellow digits, so 15 shows sprites 1 and 5. Counts 1 to 9 use
    /// one pink digit and play a sound from 5 down. Zero or below shows pink 0, plays the sound and
    /// sets m_isEndFlag.
    /// </summary>
    private void ChangeMainCount(int time)
    {
        if (time >= 10)
        {
            m_NumYellow10.sprite = m_NumYellows[time / 10];
            m_NumYellow01.sprite = m_NumYellows[time % 10];
        }
        else if (time > 0)
        {
            m_NumPink.sprite = m_NumPinks[(time % 10)];
            if (time <= 5)
            {
                UJKAudio.PlaySfx("SFX_SYS_COUNT1");
            }
        }
        else
        {
            m_NumPink.sprite = m_NumPinks[0];
            m_isEndFlag = true;
            UJKAudio.PlaySfx("SFX_SYS_COUNT1");
        }
    }

    /// <summary>
    /// Starts each count's animation: yellow from 10 up, red from 1 to 9, and the stop animation at
    /// 0.
    /// </summary>
    private void StartCountDownAnim(int time)
    {
        if (time >= 10)
        {
            m_BaseCountAnim.SetTrigger("first_yellow");
        }
        else if(time > 0)
        {
            m_BaseCountAnim.SetTrigger("first_red");
        }
        else
        {
            m_BaseCountAnim.SetTrigger("zero_stop");
        }
    }

    /// <summary>
    /// Mid-count animation; nothing is fired for 0 or below.
    /// </summary>
    private void LateCountDownAnim(int time)
    {
        if (time >= 10)
        {
            m_BaseCountAnim.SetTrigger("late_yellow");
        }
        else if (time > 0)
        {
            m_BaseCountAnim.SetTrigger("late_red");
        }
    }

    private IEnumerator ShowDialogTimer()
    {
        if(!CreditManager.IsFreePlay())
        {
            // Waits until the timer object has a timer system before showing the timer images.
            yield return new WaitWhile(() => m_TimerObject.GetTimerSystem() == null);
            EnableTimerImgs(true);
        }
    }

    private void EnableTimerImgs(bool flag)
    {
        m_TimerBaseImg.enabled = flag;
        m_Timer1Img.enabled    = flag;
        m_Timer2Img.enabled    = flag;
        m_Timer3Img.enabled    = flag;
    }


    /// <summary>
    /// Loads server data, then user data. It updates the rank border only when a league with a
    /// nonzero season matches the user's league season, then checks in. A failing step sets
    /// m_UpdateError, but m_IsLoadFinish is set in every case.
    /// </summary>
    private IEnumerator CoLoadDatas()
    {
        yield return CoLoadServer();
        yield return CoLoadUser();

        if (SystemDataManager.Instance.League != null &&
            SystemDataManager.Instance.League.season_id != 0 &&
            SystemDataManager.Instance.League.season_id == XrpcDataManager.Instance.LeagueData.SeasonId)
        {
            XrpcDataManager.Instance.UserPlay.UpdateSRank(SystemDataManager.Instance.RankUpData.season_border);
        }

        yield return XrpcDataManager.Instance.CoCheckIn();
        if (XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.Template)
        {
            m_UpdateError = true;
        }

        m_IsLoadFinish = true;
    }

    IEnumerator CoLoadUser()
    {
        //ゲスト以外の時
        if (!EntrySceneData.IsGuestPlayer)
        {
            //リーグで処理中のデータ読み込み
            var openRanking = SystemDataManager.Instance.OpenRanking;
            // Without an open ranking an empty id is passed; without a gacha config the avoid list
            // is null.
            string leagueRankindId = openRanking != null ? openRanking.ranking_id : "";

            var gachaConfig = SystemDataManager.Instance.GachaConfig;
            List<string> avoidList = gachaConfig != null ? gachaConfig.avoid_list : null;

            yield return XrpcDataManager.Instance.CoLoadAll(leagueRankindId, avoidList);

            XrpcDataManager.Instance.ClearReceivedReceipts();

            // Any error type other than Template counts as a failure.
            if (XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.Template)
            {
                m_UpdateError = true;
            }
        }
    }

    //サーバーからの情報
    IEnumerator CoLoadServer()
    {
        // Reset first, so only a break raised during this fetch marks an error.
        EntrySceneData.BreakEntry = BREAK_ENTEY.NON;
        
        yield return EntryRoot.CoGetServerSystemData();

        if (EntrySceneData.BreakEntry != BREAK_ENTEY.NON)
        {
            m_UpdateError = true;
        }
    }
}
