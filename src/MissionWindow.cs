/*
 * Runs a mission window built on MissionWindowBase, opened by the mission button and closed by a
 * click on the outside area. It is shown or hidden by setting its CanvasGroup's alpha,
 * interactability and raycast blocking. Once the remaining match time reaches the close limit, the
 * mission button is disabled and an open window is closed, either through CheckCloseLimit or
 * through the watcher coroutine that polls the timer every frame. While the window is open, the
 * decide input also closes it unless UJK input is turned off.
 */
using ChaseGame.Mission;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ミッションウィンドウ
/// </summary>
public class MissionWindow : MissionWindowBase
{
    /// <summary>
    /// ON/OFFでウィンドウの開閉を行うボタン
    /// </summary>
    [SerializeField]
    private Button m_missionButton;

    /// <summary>
    /// ミッションボタンの点滅制御に使用するイメージ
    /// </summary>
    [SerializeField]
    private Image m_missionBtnImage = default;

    /// <summary>
    /// ウィンドウの外領域を指定するボタン
    /// </summary>
    [SerializeField]
    private Button m_outAreaButton;

    /// <summary>
    /// ミッション情報
    /// </summary>
    [SerializeField]
    private MissionInfo m_missionInfo;

    /// <summary>
    /// 強制的に閉じるまでの時間 [sec]
    /// </summary>
    [Header("ミッションウィンドウが強制的に閉じる残り時間 [sec]")]
    [SerializeField]
    private int m_closeLimit = 5;

    /// <summary>
    /// タイマー
    /// </summary>
    [SerializeField]
    private ChaseGame.Timer.TimerObject m_timerObj;

    /// <summary>
    /// 時間による監視用コルーチン
    /// </summary>
    private Coroutine m_closeLimitWatcherCo = null;

    /// <summary>
    /// ミッションページ
    /// </summary>
    [SerializeField]
    private MissionPage m_missionPage;

    /// <summary>
    /// このウィンドウ専用のGroup
    /// </summary>
    [SerializeField]
    private CanvasGroup m_canvasGroup;

    /// <summary>
    /// 設定可能フラグ
    /// </summary>
    private bool m_enableSetting = false;

    /// <summary>
    /// タイマーフラグ
    /// </summary>
    private bool m_isTimeWatcher;

    /// <summary>
    /// UJK入力を使用する
    /// </summary>
    private bool m_useUJKInput = true;

    /// <summary>
    /// ミッションウィンドウが開いたときのコールバック
    /// </summary>
    public System.Action m_openSetUp;

    /// <summary>
    /// ミッションウィンドウが閉じたときのコールバック
    /// </summary>
    public System.Action m_closeSetUp;

    /// <summary>
    /// 設定可能フラグ
    /// </summary>
    public bool EnableSetting
    {
        get
        {
            return m_enableSetting;
        }
        set
        {
            // True only when value differs from the current flag (the & on bools acts as a logical
            // and), so setting the same value again does not call ShowMissionWindow.
            if (m_enableSetting && !value || !m_enableSetting & value)
            {
                m_enableSetting = value;
                ShowMissionWindow(m_enableSetting);
            }
        }
    }

    /// <summary>
    /// ミッションボタンの有効/無効
    /// </summary>
    /// <param name="flag"> ON/OFFフラグ </param>
    public void EnableMissionButton(bool flag)
    {
        // Disabling the Button component blocks clicks, and its image is hidden along with it.
        m_missionButton.enabled = flag;
        m_missionBtnImage.enabled = flag;
    }

    /// <summary>
    /// UJKの入力を有効にする
    /// </summary>
    /// <param name="flag"></param>
    public void EnableUJKInput(bool flag)
    {
        m_useUJKInput = flag;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override IEnumerator Init()
    {
        // コールバック登録
        m_outAreaButton.onClick.AddListener(CloseWindow);
        // Both listeners are removed in OnDestroy.
        m_missionButton.onClick.AddListener(JudgeOpenWindow);

        // 初期化時にUIを非表示にしておく
        ShowMissionWindow(false);

        // ミッションページ初期化
        yield return m_missionPage.Init();

        //ミッションが設定されていなければ開かないように
        m_isNotOpen = m_missionPage.m_isNotOpen;
    }

    /// <summary>
    /// 制限時間による監視用コルーチンを開始する
    /// </summary>
    public void StartCloseLimitWatcher()
    {
        // Only one watcher runs at a time.
        if( m_closeLimitWatcherCo != null )
        {
            return;
        }
        m_isTimeWatcher = true;
        m_closeLimitWatcherCo = StartCoroutine( CloseLimitWatcher() );
    }

    /// <summary>
    /// 制限時間による監視用コルーチンを停止する
    /// </summary>
    public void StopCloseLimitWatcher()
    {
        if ( m_closeLimitWatcherCo == null )
        {
            return;
        }
        // The coroutine leaves its loop after its next yield, and the handle is cleared at once so
        // a new watcher can be started.
        m_isTimeWatcher = false;
        m_closeLimitWatcherCo = null;
    }

    /// <summary>
    /// 外領域ボタンの有効/無効
    /// </summary>
    /// <param name="flag"> ON/OFFフラグ </param>
    public void IsAbleToOutAreaButton(bool flag)
    {
        m_outAreaButton.interactable = flag;
    }

    /// <summary>
    /// 閉じるまでの残り時間をチェック
    /// </summary>
    public void CheckCloseLimit( int limitTime )
    {
        // With m_closeLimit 5, a remaining time of 5 or less disables the button and closes an
        // open window; 6 does nothing.
        if( limitTime <= m_closeLimit )
        {
            EnableMissionButton(false);
            if( IsOpen() )
            {
                CloseWindow();
            }
        }
    }

    /// <summary>
    /// 制限時間による監視コルーチン
    /// </summary>
    private IEnumerator CloseLimitWatcher()
    {
        // Without a timer object or timer system the watcher ends at once, but the handle stays
        // set, so no new watcher starts until Stop is called.
        if ( m_timerObj == null )
        {
            yield break;
        }

        ChaseGame.Timer.TimerSystem timerSys = m_timerObj.GetTimerSystem();
        if ( timerSys == null )
        {
            yield break;
        }

        while( m_isTimeWatcher )
        {
            // Yields first, so the first check runs on the next frame.
            yield return null;
            // Repeats every frame while the time is at or below the limit; CloseWindow is called
            // only while the window is open.
            if ( timerSys.NowInt <= m_closeLimit )
            {
                EnableMissionButton(false);
                if( IsOpen() )
                {
                    CloseWindow();
                }
            }
        }
    }

    /// <summary>
    /// ミッションウィンドウの表示/非表示
    /// </summary>
    /// <param name="flag"> ON/OFFフラグ </param>
    private void ShowMissionWindow(bool flag)
    {
        // When m_isNotOpen is set, copied from the mission page in Init, the window stays hidden
        // whatever flag is passed.
        if( m_isNotOpen == true )
        {
            flag = false;
        }
        m_canvasGroup.alpha = flag ? 1.0f : 0.0f;
        m_canvasGroup.interactable = flag;
        m_canvasGroup.blocksRaycasts = flag;
    }

    /// <summary>
    /// 入力更新
    /// </summary>
    protected override IEnumerator UpdateInput()
    {
        // Waits one frame, and then until the window has finished moving, before reading input.
        yield return null;

        // ウィンドウ移動中は遅らせる
        yield return new WaitWhile(() => IsMoving());

        // The loop ends when the window closes or UJK input is disabled.
        while( IsOpen() && m_useUJKInput )
        {
            // 決定ボタン(spaceKey)
            if ( UJKIO.IsDecideTrigger() )
            {
                CloseWindow();
            }
            yield return null;
        }

        m_windowInputCo = null;
    }

    /// <summary>
    /// ウィンドウ開く前のセットアップ
    /// </summary>
    protected override void BeforeOpenSetUp()
    {
        // The page is refreshed before the open hook runs.
        m_missionPage.UpdatePage();
        CallbackUtil.InvokeSafety( m_openSetUp );
    }

    /// <summary>
    /// ウィンドウ閉じる前のセットアップ
    /// </summary>
    protected override void BeforeCloseSetUp()
    {
        m_missionInfo.ResetWindow();
        CallbackUtil.InvokeSafety( m_closeSetUp );
    }

    /// <summary>
    /// 終了
    /// </summary>
    protected override void OnDestroy()
    {
        // コールバックの登録を解除
        if( m_closeLimitWatcherCo != null )
        {
            // The watcher is only stopped here; StopCloseLimitWatcher just lets it exit by
            // clearing the flag.
            StopCoroutine( m_closeLimitWatcherCo );
            m_closeLimitWatcherCo = null;
            m_isTimeWatcher = false;
        }
        m_outAreaButton.onClick.RemoveListener(CloseWindow);
        m_missionButton.onClick.RemoveListener(JudgeOpenWindow);

        // Listeners are removed before the base cleanup runs.
        base.OnDestroy();
    }
}
