/*
 * Runs the demo title screen. It plays the intro animation, starts the title audio once the
 * animation is far enough along, shows either news banners or the logo, and leaves after thirty
 * seconds or when a game start is requested. Update refreshes the coin and payment-status displays
 * every frame, but handles start and banner input only while the scene is Running and no exit is
 * pending. The timeout, the start checks and Exit all share m_isRequestedExit, so the first exit
 * request wins and later ones are ignored.
 */
using System.Collections;
using System.Linq;
using KAMUNITY;

using UnityEngine;
using UnityEngine.UI;
using UJKNET.UjkXrpcModuleTypes;

public class DemoTitle : DemoSceneBase
{
    [SerializeField]
    private Animator m_Anim;

    [SerializeField]
    private GameObject m_ObjCoinRoot;
    [SerializeField]
    private GameObject m_ObjEaPass;
    [SerializeField]
    private GameObject m_ObjCoin0; // 2桁のコイン枚数表示
    [SerializeField]
    private GameObject m_ObjCoin1; // 1桁のコイン枚数表示
    [SerializeField]
    private GameObject m_ObjCoinStart;

    //パセリ関連
    [SerializeField]
    private GameObject m_IconPaseli;//!< パセリアイコン
    [SerializeField]
    private Image m_IconPhone;


    [SerializeField]
    private GameObject m_PaseliMessage;
    [SerializeField]
    private Sprite m_SprPaseliAlive;
    [SerializeField]
    private Sprite m_SprPaseliNotAlive;
    [SerializeField]
    private GameObject m_PaseliObjectRoot;

    [SerializeField, Space]
    private ChaseGame.InformationView m_informationView;
    [SerializeField, Space]
    private CanvasGroup m_informationArea;

    [SerializeField]
    private CanvasGroup m_logoArea;

    /// <summary>
    /// Banner texture pool; it is filled in Start and disposed in OnDestroy.
    /// </summary>
    readonly ChaseGame.InformationAssetPool m_informationPool = new ChaseGame.InformationAssetPool();

    DemoRoot m_DemoRoot = null;

    bool m_isRequestedExit;

    IEnumerator Start()
    {
        SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Fg);

        ChaseGame.System.GimmickManager.Instance.PlayGimmick(ChaseGame.System.GimmickPattern.DemoTitle);        
        
        m_DemoRoot = FindObjectOfType<DemoRoot>();

        if (m_DemoRoot != null)
        {
            // A skipped intro jumps straight to title_loop, which also lets CoWaitPlayAudio start
            // the audio on its first check.
            if (m_DemoRoot.IsSkip)
            {
                m_Anim.Play("title_loop");
            }
            else
            {
                m_Anim.SetTrigger("in");
            }
        }

        StartCoroutine(CoWaitPlayAudio());

        // Copied to a list so the count check and the later filter work on the same snapshot.
        var currentInformations = SystemDataManager.Instance.Informations.ToList();
        if (currentInformations.Count > 0)
        {
            //お知らせありだったら…ロゴ画像は非表示。
            ChaseGame.VisibleSupport.Deactivate(m_logoArea);
            yield return m_informationPool.Reload(currentInformations, ChaseGame.InformationAssetPool.TextureType.Normal);
            if (m_informationView)
            {
                m_informationView.BannerPool = m_informationPool;
                // Only informations whose ids the pool marks as enabled after Reload are handed to
                // the view.
                var enableInfos = currentInformations.Where(i =>
                    {
                        return m_informationPool.m_EnableInfoid.Contains(i.information_id);
                    });
                m_informationView.Rebuild(enableInfos.ToList());
            }
            ChaseGame.VisibleSupport.Activate(m_informationArea);
        }
        else
        {
            //お知らせなしだったらロゴ画像を表示。
            ChaseGame.VisibleSupport.Activate(m_logoArea);
            //お知らせ表示部分を非表示。
            ChaseGame.VisibleSupport.Deactivate(m_informationArea);
        }
    
        SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Logo);

        // If Exit was already requested during this wait, the scene is already leaving and nothing
        // more is done here.
        yield return new WaitForSeconds(30);

        if (m_isRequestedExit == false)
        {
            // 30秒経過
            SetStatus(Status.Finish);
            Exit(0f);
        }
    }

    /// <summary>
    /// タイトルBGM/ボイスの再生待ち。
    /// デモ演出のアニメーション再生待ち。
    /// </summary>
    IEnumerator CoWaitPlayAudio()
    {
        int animHash1 = Animator.StringToHash("Base Layer.title_in");
        int animHash2 = Animator.StringToHash("Base Layer.title_loop");

        while (true)
        {
            AnimatorStateInfo currentAnimState = m_Anim.GetCurrentAnimatorStateInfo(0);
            int pathHash = currentAnimState.fullPathHash;

            // title_inモーション開始数フレーム後、もしくは、title_loopモーション再生開始時にタイトルBGMとボイスを再生する
            if ((pathHash == animHash2)
                || (pathHash == animHash1 && currentAnimState.normalizedTime > 0.4f))
            {
                break;
            }

            yield return null;
        }

        UJKAudio.PlayBgm("BGM_TITLE", -1.0f);
        UJKAudio.PlayVox("VOX_SYS_TITLE");
    }

    void OnDestroy()
    {
        m_DemoRoot = null;
        m_informationPool.Dispose();
    }

    void Update()
    {
        // These displays refresh before the early returns, so they keep updating while the exit
        // wipe plays.
        UpdateCoinStatus();
        UpdatePaseliStatus();

        if (m_isRequestedExit)
        {
            return;
        }

        // Input is ignored while starting is disabled or once SetStatus has moved status off
        // Running.
        if (!DemoRoot.IsEnableStart() || (status != Status.Running))
        {
            return;
        }

        if (m_DemoRoot != null)
        {
            if (m_DemoRoot.CheckCreditDecide())
            {
                ChaseGame.System.GimmickManager.Instance.PlayGimmick(ChaseGame.System.GimmickPattern.DemoTutorialDecide);

                UJKAudio.PlaySfx("SFX_SYS_START1");

                SetStatus(Status.GotoGame);
                Exit(0.0f);
            } 
            else if(requestQuit == QuitRequestReason.ICCardTouch)
            {
                SetStatus(Status.GotoGame);
                Exit(0.0f);
            }
        }

        if (m_informationView)
        {
            if (UJKIO.IsTrigger(BooleanInputType.EaInfomationForward))
            {
                m_informationView.Forward();
            }
            else if (UJKIO.IsTrigger(BooleanInputType.EaInfomationNext))
            {
                m_informationView.Next();
            }
        }
    }

    void Exit(float wait = 0)
    {
        // Repeated calls start CoExit only once. Setting the flag also stops the input handling in
        // Update and the timeout in Start.
        if (m_isRequestedExit)
        {
            return;
        }

        m_isRequestedExit = true;
        StartCoroutine(CoExit(wait));
    }

    IEnumerator CoExit(float wait)
    {
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Pixelization, WipeManager.ScreenFlag.Fg);
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Mosaic, WipeManager.ScreenFlag.Logo);
        
        // The audio stops and the scene unloads only after the wipe has finished.
        yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Bg0 | WipeManager.ScreenFlag.Logo);

        UJKAudio.StopBgm("BGM_TITLE", 0.5f);

        // Every call to Exit in this class passes 0, so this extra delay is skipped.
        if (wait > 0)
        {
            yield return new WaitForSeconds(wait);
        }

        SceneLoader.UnloadSceneAsync((gameObject.scene));
    }

    private enum CoinStatus
    {
        Disable,
        Start,
        CoinDigit1, // 1桁表示
        CoinDigit2, // 2桁表示
    }

    void UpdateCoinStatus()
    {        
        // When starting is disabled, all coin objects and the phone icon are hidden. The enabled
        // checks avoid writing the same value every frame.
        if (!DemoRoot.IsEnableStart())
        {
            SetCoinActive(CoinStatus.Disable);
            if (m_IconPhone.enabled)
            {
                m_IconPhone.enabled = false;
            }

            return;
        }
        
        if (!m_IconPhone.enabled)
        {
            m_IconPhone.enabled = true;
        }

        int remain_coin = UJKPlaySession.CalcRemainCoin();

        // Zero remaining shows the start prompt, 1 to 9 the one-digit display, and anything above
        // 9 the two-digit display.
        if (remain_coin == 0)
        {
            SetCoinActive(CoinStatus.Start);
        }
        else if (remain_coin > 9)
        {
            SetCoinActive(CoinStatus.CoinDigit2);
            // For 37 the ones digit is 7 and the tens digit is 3; for 123 the tens digit becomes 2
            // and the hundreds digit is not shown.
            m_ObjCoin0.transform.Find("coin_main/coin_1").GetComponent<SpriteNumberRenderer>().Number = remain_coin % 10; // 一の位
            m_ObjCoin0.transform.Find("coin_main/coin_2").GetComponent<SpriteNumberRenderer>().Number = (remain_coin / 10) % 10; // 十の位
        }
        else
        {
            SetCoinActive(CoinStatus.CoinDigit1);
            m_ObjCoin1.transform.Find("coin_main/coin_0").GetComponent<SpriteNumberRenderer>().Number = remain_coin; // 一の位
        }
    }


    void UpdatePaseliStatus()
    {
        AvsTypes.EA3_EACOIN_STATUS paselistatus;

        //キーチップが接地しているか否か
        if (KamunityInstance.isEa3Boot == false)
        {
            paselistatus = AvsTypes.EA3_EACOIN_STATUS.EACOIN_NOT_ACTIVE;
        }
        else
        {
            paselistatus = AvsEa3Coin.Ea3EacoinGetStatus();
        }
        // Statuses outside these three cases leave the display as it was. Only EACOIN_DISABLE
        // touches m_PaseliObjectRoot, and only to hide it.
        switch(paselistatus)
        {
            case AvsTypes.EA3_EACOIN_STATUS.EACOIN_NOT_ACTIVE://EaPassが生きていない
                m_PaseliMessage.GetComponent<Image>().sprite = m_SprPaseliNotAlive;
                ActiveControl(m_IconPaseli, false);
                break;
            case AvsTypes.EA3_EACOIN_STATUS.EACOIN_ACTIVE://EaPassが生きている
                m_PaseliMessage.GetComponent<Image>().sprite = m_SprPaseliAlive;
                ActiveControl(m_IconPaseli, true);
                break;
            case AvsTypes.EA3_EACOIN_STATUS.EACOIN_DISABLE://コイン挿入可
                ActiveControl(m_PaseliObjectRoot, false);
                ActiveControl(m_IconPaseli, false);
                break;
        }
    }


    /// <summary>
    /// Maps each display state to the four visibility flags; the default throw is reached only by a
    /// value outside the enum.
    /// </summary>
    void SetCoinActive(CoinStatus cs)
    {
        switch (cs)
        {
            case CoinStatus.Disable:
                SetCoinActive(false, false, false, false);
                break;

            case CoinStatus.Start:
                SetCoinActive(true, true, false, false);
                break;

            case CoinStatus.CoinDigit1:
                SetCoinActive(true, false, true, false);
                break;

            case CoinStatus.CoinDigit2:
                SetCoinActive(true, false, false, true);
                break;

            default:
                throw new System.Exception();
        }
    }

    void SetCoinActive(bool root, bool start, bool digit1, bool digit2)
    {
        ActiveControl(m_ObjCoinRoot, root);
        // m_ObjEaPass follows the root flag. digit1 drives m_ObjCoin1 and digit2 drives
        // m_ObjCoin0, matching their one- and two-digit roles.
        ActiveControl(m_ObjEaPass, root);
        ActiveControl(m_ObjCoinStart, start);
        ActiveControl(m_ObjCoin1, digit1);
        ActiveControl(m_ObjCoin0, digit2);
    }

    /// <summary>
    /// Calls SetActive only when activeSelf differs from the wanted state, so the per-frame calls
    /// from Update change nothing when the state is already right.
    /// </summary>
    static void ActiveControl(GameObject obj, bool active)
    {
        if (active)
        {
            if (!obj.activeSelf)
            {
                obj.SetActive(true);
            }
        }
        else
        {
            if (obj.activeSelf)
            {
                obj.SetActive(false);
            }
        }
    }    
}
