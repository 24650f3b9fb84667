/*
 * Each frame, polls the e-amusement auth status, the pp-data status and the shop close phase, then
 * drives the coin blocker output from the results. When a status changes, Game mode reserves a
 * game over and Demo mode may raise an error. Update runs the three checks before
 * UpdateCoinBlocker, so the blocker uses this frame's statuses. m_Refresh makes the checks react
 * even when a status is unchanged; Start and SetMode set it, and the end of Update clears it.
 */
using KAMUNITY;
using System;
using TestModeSkeleton;
using UnityEngine;

/// <summary>
/// PCB状態の監視を行い、コインブロッカを制御する
/// </summary>
public class PcbStatusMonitor : SingletonBehaviour<PcbStatusMonitor>
{
    [Serializable]
    public enum Mode
    {
        Demo = 0,
        Game = 1
    }

    public Mode mode { get; protected set; }

    public AvsTypes.EA3_STATUS eaStatus { get; protected set; }
    public AvsTypes.EA3_PP_STATUS ppStatus { get; protected set; }
    public GameSettings.ShopClosePhase shopClosePhase { get; protected set; }
    public bool isShopClosed
    {
        get
        {
            return
                shopClosePhase == GameSettings.ShopClosePhase.PreClose ||
                shopClosePhase == GameSettings.ShopClosePhase.Closed;
        }
    }

    bool m_Refresh;
    bool m_CoinBlockerOpen;

    /// <summary>
    /// 動作モードを設定する
    /// </summary>
    /// <param name="mode"></param>
    public void SetMode(Mode mode)
    {
        this.mode = mode;
        // Forces the next Update to re-run the reactions for the current statuses under the new
        // mode. For example, switching to Game while the shop is in PreClose reserves a game over
        // at once.
        m_Refresh = true;
    }

    #region Unity Event Function
    // Start is called before the first frame update
    void Start()
    {
        m_CoinBlockerOpen = false;
        // The output and m_CoinBlockerOpen start in agreement at false, so the first Update writes
        // true only if nothing blocks.
        UJKIO.SetBoolean(BooleanOutputType.CoinBlockerReset, false);
        m_Refresh = true;
    }

    // Update is called once per frame
    void Update()
    {
        CheckEaStatus();
        CheckPpStatus();
        CheckShopClose();
        UpdateCoinBlocker();

        // Cleared only after every check has seen it, so one refresh applies to all of them in the
        // same frame.
        m_Refresh = false;
    }
    #endregion Unity Event Function

    /// <summary>
    /// ショップの営業時間をチェックする
    /// </summary>
    void CheckShopClose()
    {
        if (!KamunityInstance.isActive)
        {
            // Without an active Kamunity instance the shop counts as open, so closing hours
            // neither reserve a game over nor lock the blocker.
            shopClosePhase = GameSettings.ShopClosePhase.Opened;
            return;
        }

        GameSettings.ShopClosePhase closePhase = CabinetManager.Game.GetShopClosePhase(CabinetManager.Clock.GetTime());
        // Reacts only to a change or a refresh. A move from Opened to PreClose in Game mode
        // reserves a game over, while a return to Opened only updates the field.
        if (m_Refresh || closePhase != shopClosePhase)
        {
            shopClosePhase = closePhase;
            if (isShopClosed)
            {
                if (mode == Mode.Game)
                {
                    GameOverReserve.Reserve(GameOverReserve.Reason.ShopClose);
                }
            }
        }
    }

    /// <summary>
    /// eaの状態をチェックする
    /// </summary>
    void CheckEaStatus()
    {
        // eaが非稼働の場合、何もしない
        if (!AcFrameUtility.IsEnableEamusement())
        {
            // Forcing OPEN keeps a disabled e-amusement from locking the blocker in Demo mode.
            eaStatus = AvsTypes.EA3_STATUS.OPEN;
            return;
        }

        int authResultCode;
        int httpStatusCode;
        AvsTypes.EA3_STATUS newStatus = AvsEa3.Ea3GetStatus(out authResultCode, out httpStatusCode);
        if (m_Refresh || eaStatus != newStatus)
        {
            // ステータスが変わったら反応する
            switch (newStatus)
            {
                case AvsTypes.EA3_STATUS.CLOSE:
                    if (mode == Mode.Game)
                    {
                        GameOverReserve.Reserve(GameOverReserve.Reason.EaClose);
                    }
                    break;
                // NG_HIGH raises an error only in Demo; during Game it reserves a game over
                // instead. NG_LOW below raises an error in either mode.
                case AvsTypes.EA3_STATUS.NG_HIGH:
                    if (mode == Mode.Demo)
                    {
                        AcError.Set(AcErrorProgramCode.PcbStatusMonitor, new AcErrorCode(authResultCode, httpStatusCode));
                    }
                    else
                    {
                        GameOverReserve.Reserve(GameOverReserve.Reason.EaNgHigh);
                    }
                    break;
                case AvsTypes.EA3_STATUS.NG_LOW:
                    AcError.Set(AcErrorProgramCode.PcbStatusMonitor, new AcErrorCode(authResultCode, httpStatusCode));
                    break;
                case AvsTypes.EA3_STATUS.NONE:
                    break;
                case AvsTypes.EA3_STATUS.AUTH_NOT_AVAILABLE:
                    break;
            }
            // Stored after the reaction, so a status that stays the same is not reacted to again
            // unless a refresh is requested.
            eaStatus = newStatus;
        }
    }

    /// <summary>
    /// pp-dataの状態をチェックする
    /// </summary>
    void CheckPpStatus()
    {
        // ppが非稼働の場合、何もしない
        if (!AcFrameUtility.IsEnableEamusement())
        {
            ppStatus = AvsTypes.EA3_PP_STATUS.NONE;
            return;
        }

        AvsTypes.EA3_PP_STATUS newStatus = AvsEa3.Ea3GetPpStatus();
        if (m_Refresh || newStatus != ppStatus)
        {
            // ステータスが変わったら反応する
            if (mode != Mode.Demo)
            {
                // In Game mode any status other than NONE counts as fatal. Demo mode does not
                // react here, but UpdateCoinBlocker still locks on it.
                if (newStatus != AvsTypes.EA3_PP_STATUS.NONE)
                {
                    GameOverReserve.Reserve(GameOverReserve.Reason.EaFatalError);
                }
            }
            ppStatus = newStatus;
        }
    }

    /// <summary>
    /// コインブロッカの状態を更新する
    /// </summary>
    void UpdateCoinBlocker()
    {
        // 基本は解放
        bool blockerOpen = true;

        if (mode == Mode.Demo)
        {
            // 営業時間外はロック
            if (isShopClosed)
            {
                blockerOpen = false;
            }

            // EA Auth "NG" or NET = DATA TXのときはロック
            if (eaStatus != AvsTypes.EA3_STATUS.OPEN)
            {
                blockerOpen = false;
            }
            // pp-data致命的なエラーのときはロック
            if (ppStatus != AvsTypes.EA3_PP_STATUS.NONE)
            {
                blockerOpen = false;
            }
        }
        else
        {
            // ゲームオーバー予告の場合はロック
            if( GameOverReserve.isReserved )
            {
                blockerOpen = false;
            }
        }

        // 状態が変化した場合だけ信号を送る
        if ((m_CoinBlockerOpen && !blockerOpen) || (!m_CoinBlockerOpen && blockerOpen))
        {
            UJKIO.SetBoolean(BooleanOutputType.CoinBlockerReset, blockerOpen);
            m_CoinBlockerOpen = blockerOpen;
        }
    }
}
