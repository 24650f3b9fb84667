/*
 * Drives the matching screen: the lobby panel, the "near" VS panel and the role-decision
 * animation, plus the chat, skill, emote, tips, jukebox and mission widgets on them. OnEnable
 * wires the buttons and widget events to MatchingMLAPIController, and Dispose detaches the same
 * handlers. The expected order is lobby updates (member slots, count, timer), then LobbyOut, then
 * VsIn or VsInSoloOni, then Decision. The awaitable transitions wait for the length of the
 * animation clip they start. The isLobby flag is shared by LobbyOut and the finish button, so that
 * button cannot reappear once the lobby has been left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using ChaseGame;
using ChaseGame.Customize;
using ChaseGame.System;
using ChaseGame.UserData;
using TestModeSkeleton;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MatchingMLAPIViewMain : MonoBehaviour, IMatchingMLAPIView, System.IDisposable
{
    [SerializeField]
    private GameObject m_MatchingLobbyFront;
    [SerializeField]
    private GameObject m_MatchingLobby;


    [SerializeField]
    private GameObject m_MatchingNear;

    [SerializeField]
    private Canvas m_MatchingRaycaster;

    [SerializeField]
    [Header("--- ロビー ---")]
    private Animator m_LobbySoonAnimator;

    [SerializeField]
    private Image m_LobbyPlayerCountImage;

    [SerializeField]
    private TextMeshProUGUI m_LobbyPlayerMaxCountText;

    /// <summary>
    /// Indexed by the clamped connected count minus one in LobbyConnectedCount, so it needs at
    /// least six sprites.
    /// </summary>
    [SerializeField]
    private Sprite[] m_LobbyPlayerCountSprites;

    /// <summary>
    /// Lobby slots, indexed through lobbyUiIndex, so slot 0 is always the local player once the
    /// client entry number is known.
    /// </summary>
    [SerializeField]
    private MatchingMLAPIViewLobbyMember[] m_LobbyMembers;

    [SerializeField]
    private SpriteNumberRenderer m_timerView;

    [Header("--- VS ---")]
    [SerializeField]
    private Animator m_Decision;

    [SerializeField]
    MatchingMLAPIViewVsMember[] m_VsFriendMembers;

    [SerializeField]
    MatchingMLAPIViewVsMember[] m_VsEnemyMembers;

    [Header("--- カスタマイズ ---")]
    [SerializeField]
    Camera m_CustomizeCamera;

    /// <summary>
    /// Set by VsIn and VsInSoloOni and cleared in Dispose; nothing else here reads it.
    /// </summary>
    IBattlePlayerForUIDataStore battlePlayerForUIDataStore;

    /// <summary>
    /// Starts at 0, below the clamped minimum of 1, so the first LobbyConnectedCount call always
    /// assigns a sprite.
    /// </summary>
    int lastConnectedCount = 0;

    [Header("--- UIParts ---")]
    [SerializeField]
	private MatchingMLAPIController FController;

    [SerializeField]
    [Header("--- UIChat ---")]
    private UIChat FLobbyUIChat;

    [SerializeField]
    private UIChat FNearUIChat;

    [SerializeField]
    [Header("--- UIChatBalloon ---")]
    private UIChatBalloon[] FLobbyMembersUIChatBalloon;

    [SerializeField]
    private UIChatBalloon[] FVSFriendMembersUIChatBalloon;

    [SerializeField]
    private UIChatBalloon[] FVSEnemyMembersUIChatBalloon;

    [SerializeField]
    [Header("--- UISkillGauge ---")]
    UISkillGauge FUISkillGauge;

    [Header("--- UISkillSwitch ---")]
    [SerializeField]
    UISkillSwitch FUISkillSwitch;

    [Header("--- UITips ---")]
    [SerializeField]
    UITips FUITips;

    [SerializeField]
    [Header("--- UIEmote ---")]
    UIEmote FUIEmote;

    [SerializeField]
    [Header("--- UIJukebox ---")]
    UIJukebox FUIJukebox;

    // Button
    [SerializeField]
    [Header("--- Button ---")]
    private Button FChangeRoleButton;

    [SerializeField]
    private Button FOpenCustomizeButton;

    [SerializeField]
    private Button FFinishMatchingButton;

    [Header("--- Mission ---")]
    [SerializeField]
    private MissionWindow FMissionWindow;

    void Awake()
	{
	}

	/// <summary>
	/// Subscriptions made here are removed in Dispose; LobbyOut also clears the button listeners.
	/// </summary>
	void OnEnable()
	{
        // カスタマイズカメラを、スクリプトから参照させておく
        CustomizeSceneData.MainCamera = m_CustomizeCamera;

        // The customize button stays locked until SetMatchingUIButtonAvailable(true) is called.
        FOpenCustomizeButton.interactable = false;
		FChangeRoleButton.onClick.AddListener(FController.SendChangeClientRole);
		FOpenCustomizeButton.onClick.AddListener(() =>
			{
				UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                FController.SendOpenCustomizePage();
			});
        // Hidden until SetEnableMatchingFinishButton shows it, and only while still in the lobby.
        FFinishMatchingButton.gameObject.SetActive(false);

        // エモート・見物・称号
        FUIEmote.OnEmoteClicked += FController.SendPlayEmote;
        FUIJukebox.OnBGMClicked += FController.SendPlayBGM;
        FMissionWindow.m_openSetUp += FController.SendOpenMissionWindow;
        FMissionWindow.m_closeSetUp += FController.SendCloseMissionWindow;
    }

    /// <summary>
    /// As a coroutine, Start finishes only when the mission window's setup routine completes.
    /// </summary>
    IEnumerator Start()
    {
        yield return FMissionWindow.SetupWindow();
    }

    /// <summary>
    /// Enables or disables the whole m_MatchingRaycaster Canvas component.
    /// </summary>
    public void SetMatchingUIEnable(bool isEnable)
    {
        m_MatchingRaycaster.enabled = isEnable;
    }

    public void Dispose()
    {
        Debug.Log($"{GetType()} Dispose()");
        battlePlayerForUIDataStore = null;
        FLobbyUIChat.ChatFinalize();
        FNearUIChat.ChatFinalize();
        FUISkillGauge.SkillGaugeFinalize();
        FUISkillSwitch.SkillSwitchFinalize();
        FUITips.TipsFinalize();
        FUIEmote.OnEmoteClicked -= FController.SendPlayEmote;
        FUIEmote.EmoteFinalize();
        FUIJukebox.OnBGMClicked -= FController.SendPlayBGM;
        FUIJukebox.JukeboxFinalize();
        FChangeRoleButton.onClick.RemoveAllListeners();
        FOpenCustomizeButton.onClick.RemoveAllListeners();
        FFinishMatchingButton.onClick.RemoveAllListeners();
        FMissionWindow.m_openSetUp -= FController.SendOpenMissionWindow;
        FMissionWindow.m_closeSetUp -= FController.SendCloseMissionWindow;
    }

    /// <summary>
    /// カスタマイズできるか設定
    /// </summary>
    /// <param name="isAvailable"></param>
    public void SetMatchingUIButtonAvailable(bool isAvailable)
    {
        // When true, each widget window opens only if the user has unlocked it and it is not
        // already open. The mission window is enabled only for card-entry play outside private
        // matches.
        FOpenCustomizeButton.interactable = isAvailable;

        if (isAvailable)
        {
            // エモート表示可能
            if (XrpcDataManager.Instance.UserCustomize.IsMatchingEmoteOpen() && !FUIEmote.IsOpenWindow)
            {
                // ウインドウ表示
                FUIEmote.OnWindowOpen(true);
            }
            // 可能
            if (XrpcDataManager.Instance.UserCustomize.IsMatchingTipsOpen() && !FUITips.IsOpenWindow)
            {
                // ウインドウ表示
                FUITips.OnWindowOpen(true);
            }
            // BGM可能
            if (XrpcDataManager.Instance.UserCustomize.IsMatchingBGMOpen() && !FUIJukebox.IsOpenWindow)
            {
                // ウインドウ表示
                FUIJukebox.OnWindowOpen(true);
            }

            if(UJKPlaySession.Instance.isCardEntry)
            {
                // Any private-match setting other than OFF returns here, so the mission button is
                // never enabled for private matches.
                if (CabinetManager.Game.unSaveData.PrivateMatch != CabinetDef.GameOptionsDef.PrivateMatch.OFF)
                {
                    return;
                }
                // Enables the button and starts the close-limit watcher once only, while the
                // window is closed; LobbyTimeRemain later feeds the remaining seconds to
                // CheckCloseLimit.
                if (FMissionWindow.IsOpen() == false)
                {
                    FMissionWindow.EnableSetting = true;
                    FMissionWindow.EnableMissionButton(true);
                    FMissionWindow.StartCloseLimitWatcher();
                }
            }
        }
        else
        {
            // エモートOFF
            FUIEmote.OnWindowOpen(false);
            FUIEmote.SetEmoteAvailable(false);

            // BGMOFF
            FUIJukebox.OnWindowOpen(false);
            FUIJukebox.SetBGMAvailable(false);

            // Locking turns off the emote, BGM and mission controls together.
            FMissionWindow.EnableSetting = false;
            FMissionWindow.EnableMissionButton(false);
        }
    }

    /// <summary>
    /// This overload only updates whether emotes are usable for the given character and role; it
    /// leaves the other widgets as they are.
    /// </summary>
    public void SetMatchingUIButtonAvailable(int charaID, GameConstants.Role role)
    {
        // エモートのみここでセット
        FUIEmote.SetEmoteAvailable(MasterDataManager.GetInstance().CharaData.CheckAvailableEmote(charaID, role));
    }

    /// <summary>
    /// マッチング終了
    /// </summary>
    /// <param name="isEnable"></param>
    public void SetEnableMatchingFinishButton(bool isEnable)
    {
        // Pressing the button plays the input sound, asks the controller to finish matching, and
        // makes the button non-interactable so that it sends once.
        FFinishMatchingButton.onClick.AddListener(() =>
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
            FController.SendFinishMatching();
            FFinishMatchingButton.interactable = false;
        });
        // Both flags must be true: after LobbyOut sets isLobby to false, the button stays hidden
        // whatever isEnable is.
        FFinishMatchingButton.gameObject.SetActive(isLobby & isEnable);
    }
    
    /// <summary>
    /// The lobby chat and the near chat get the same ID lists and send presses to the use case by
    /// button index alone. Both start inactive; only the lobby chat is entered here, and the near
    /// chat is activated later by VsIn. endCall runs after both are set up.
    /// </summary>
    public void ChatInitialize(List<int> chatIdListGetter, List<int> chatIdListChaser, System.Action endCall, bool isSakasamaSolo)
    {
        FLobbyUIChat.ChatInitialize(chatIdListGetter, chatIdListChaser,
			(int buttonIndex, GameConstants.Role role, int chatId) =>
			{
                Debug.Log($"Chat bi:{buttonIndex} r:{role} cId:{chatId}");
                FController.UseCase.ClientViewChatButtonPressed(buttonIndex);
            }, isSakasamaSolo);
		FLobbyUIChat.ChatActive(false);

        FNearUIChat.ChatInitialize(chatIdListGetter, chatIdListChaser,
            (int buttonIndex, GameConstants.Role role, int chatId) =>
            {
                Debug.Log($"Chat bi:{buttonIndex} r:{role} cId:{chatId}");
                FController.UseCase.ClientViewChatButtonPressed(buttonIndex);
            }, isSakasamaSolo);
        FNearUIChat.ChatActive(false);

        FLobbyUIChat.ChatEntry();

        endCall?.Invoke();
    }

    /// <summary>
    /// The checks use Unity's object bool conversion, which is false for destroyed components, so a
    /// call during teardown is ignored.
    /// </summary>
    public void ChatRole(GameConstants.Role role)
    {
        if(FLobbyUIChat) FLobbyUIChat.ChatUpdate(role);
        if(FNearUIChat) FNearUIChat.ChatUpdate(role);
    }

    /// <summary>
    /// The NG marker on the gauge is shown when the starting role is GETTER. OnSkillChangeRole
    /// applies the same rule when the role switches.
    /// </summary>
    public void SkillInitialize(int idSp, int idGen, string skillNameSp, string skillNameGen, GameConstants.Role startRole)
    {
        FUISkillGauge.SkillGaugeInitialize();
        FUISkillGauge.SkillGaugeOkBalloonEnable(false);
        FUISkillGauge.SkillGaugeNGEnable(startRole == GameConstants.Role.GETTER);
        FUISkillGauge.SkillGaugeSetName(skillNameSp, skillNameGen);

        FUISkillSwitch.SkillSwitchInitialize(idSp, idGen, skillNameSp, skillNameGen, (GameConstants.Skill skill) =>
        {
            FController.UseCase.ClientSkillChangeButtonPressed(skill);
        });
        FUISkillSwitch.SkillSwitchUpdate(startRole);
    }

    /// <summary>
    /// Skill use needs no change on this screen.
    /// </summary>
    public void OnSkillPlay(int entryNumber, int skillID)
    {
        // UIに通知不要
    }

    public void OnSkillChange(GameConstants.Skill skill)
    {
        FUISkillGauge.SkillGaugeChange(skill);
        FUISkillSwitch.SkillSwitchChange(skill);
    }

    public void OnSkillChangeRole(GameConstants.Role role)
    {
        FUISkillGauge.SkillGaugeNGEnable(role == GameConstants.Role.GETTER);
        // Each skill setter below is followed by SkillGaugeUpdate(false) so that the gauge redraws
        // with the new value.
        FUISkillGauge.SkillGaugeUpdate(false);
        FUISkillSwitch.SkillSwitchUpdate(role);
    }

    public void OnSkillEnable(bool spEnable, bool genEnable)
    {
        FUISkillGauge.SetSkillEnable(spEnable, genEnable);
        FUISkillGauge.SkillGaugeUpdate(false);
        FUISkillSwitch.SkillSwitchEnable(spEnable, genEnable);
    }

    public void OnSkillEnough(bool isEnoughSp, bool isEnoughGen)
    {
        FUISkillGauge.SetSkillEnough(isEnoughSp, isEnoughGen);
        FUISkillGauge.SkillGaugeUpdate(false);
    }

    public void OnSkillGauge(float spGauge, float genGauge)
    {
        FUISkillGauge.SetSkillGauge(spGauge, genGauge);
        FUISkillGauge.SkillGaugeUpdate(false);
    }

    /// <summary>
    /// True until LobbyOut; it gates whether the finish-matching button can show.
    /// </summary>
    bool isLobby = true;

    /// <summary>
    /// Starts the lobby "out" animation, tears down the lobby-only controls and then waits for the
    /// animation to finish. The wait is the length of the clip in seconds times 1000 in
    /// milliseconds, so a 0.75 s clip gives a 750 ms delay.
    /// </summary>
    public async Task LobbyOut()
    {
        Animator frontPanel = m_MatchingLobbyFront.GetComponent<Animator>();
        Animator panel1 = m_MatchingLobby.GetComponent<Animator>();

        frontPanel.SetBool("out", true);
        panel1.SetBool("out", true);

        // Cleared before the buttons are removed, so a later SetEnableMatchingFinishButton call
        // keeps the finish button hidden.
        isLobby = false;
        FChangeRoleButton.onClick.RemoveAllListeners();
        FChangeRoleButton.interactable = false;
        FChangeRoleButton.gameObject.SetActive(false);

        FOpenCustomizeButton.onClick.RemoveAllListeners();
        FOpenCustomizeButton.interactable = false;
        FOpenCustomizeButton.gameObject.SetActive(false);

        FFinishMatchingButton.onClick.RemoveAllListeners();
        FFinishMatchingButton.interactable = false;
        FFinishMatchingButton.gameObject.SetActive(false);

        FUITips.TipsFinalize();
        FUIEmote.EmoteFinalize();
        FUIJukebox.JukeboxFinalize();

        FLobbyUIChat.ChatActive(false);

        // The mission window is closed if open and its button disabled, so it does not stay over
        // the VS panel.
        if (FMissionWindow.IsOpen())
        {
            FMissionWindow.CloseWindow();
        }
        FMissionWindow.EnableMissionButton(false);

        // Update(0) applies the "out" transition at once, so GetCurrentAnimatorClipInfo reports
        // the new state's clip rather than the idle one. Layer 0 must have at least one clip
        // playing, or the [0] index throws.
        panel1.Update(0);
        frontPanel.Update(0);

        //  オブジェクトにアタッチされたAnimatorをアタッチ
        AnimationClip activeClip = panel1.GetCurrentAnimatorClipInfo(0)[0].clip;

        float time = activeClip.length;
        Debug.Log($"{GetType()} LobbyOut name:{activeClip.name} sec:{time}");
        await Task.Delay((int)(time * 1000));
    }

    /// <summary>
    /// Sets the "off" parameter on both lobby panels without waiting, unlike LobbyOut.
    /// </summary>
    public void LobbyOff()
    {
        Animator frontPanel = m_MatchingLobbyFront.GetComponent<Animator>();
        Animator panel1 = m_MatchingLobby.GetComponent<Animator>();

        frontPanel.SetBool("off", true);
        panel1.SetBool("off", true);
    }

    /// <summary>
    /// Shows the VS panel, waits for its "in" clip length, then fills the friend and enemy slots.
    /// The view-member and balloon arrays must be at least as long as Friends and Enemies.
    /// </summary>
    public async Task VsIn(IBattlePlayerForUIDataStore iBPFUI,GameConstants.Role firstRole)
    {
        battlePlayerForUIDataStore = iBPFUI;

        // ステータスウインドウ,プレイヤー情報
        // スキルゲージ
        // チャット起動
        FNearUIChat.ChatActive(true);

        Animator panel2 = m_MatchingNear.GetComponent<Animator>();
        panel2.SetBool("in", true);

        // 更新をして現在の状態で停止。左のコマ強制挿入
        panel2.Update(0);

        //  オブジェクトにアタッチされたAnimatorをアタッチ
        AnimationClip activeClip = panel2.GetCurrentAnimatorClipInfo(0)[0].clip;

        // 再生時間アニメーションクリップの長さを取得
        float time = activeClip.length;
        Debug.Log($"{GetType()} VsIn sec:{time}");

        // time秒待機
        await Task.Delay((int)(time * 1000));

        // PlayerData
        // 自分を表示するのか
        bool hideName = XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember();

        // 自分は非表示にしない
        m_VsFriendMembers[0].SetYou();

        // Friend slot 0 is the local player: it gets the "you" mark and its name is never hidden
        // (i != 0 && hideName). Other friends keep firstRole.
        for (int i = 0; i < iBPFUI.Friends.Length; i++)
        {
            IBattlePlayerForUI ibpu = iBPFUI.Friends[i];
            MatchingMLAPIViewVsMember vMem = m_VsFriendMembers[i];
            UIChatBalloon chat = FVSFriendMembersUIChatBalloon[i];
            SetVsPlayerDataToUI(ibpu, vMem, chat, i != 0 && hideName, firstRole);
        }

        // Enemies always take the opposite role, so CHASER gives GETTER and any other firstRole
        // gives CHASER, and they are hidden whenever the setting is on.
        for (int i = 0; i < iBPFUI.Enemies.Length; i++)
        {
            // 受け取っている情報は，自分の側では変化しないようになっている
            GameConstants.Role role = (firstRole == GameConstants.Role.CHASER) ? GameConstants.Role.GETTER : GameConstants.Role.CHASER;
            IBattlePlayerForUI ibpu = iBPFUI.Enemies[i];
            MatchingMLAPIViewVsMember vMem = m_VsEnemyMembers[i];
            UIChatBalloon chat = FVSEnemyMembersUIChatBalloon[i];
            SetVsPlayerDataToUI(ibpu,vMem,chat,hideName,role);   
        }
    }

    /// <summary>
    /// Same flow as VsIn but triggers "solo_in". It passes isFrend, so friend slots whose
    /// EntryNumber is not 0 show as empty, while enemies always appear normally.
    /// </summary>
    public async Task VsInSoloOni(IBattlePlayerForUIDataStore iBPFUI,GameConstants.Role firstRole)
    {
        battlePlayerForUIDataStore = iBPFUI;

        // ステータスウインドウ,プレイヤー情報
        // スキルゲージ
        // チャット起動
        FNearUIChat.ChatActive(true);

        Animator panel2 = m_MatchingNear.GetComponent<Animator>();
        panel2.SetBool("solo_in", true);

        // 更新をして現在の状態で停止。左のコマ強制挿入
        panel2.Update(0);

        //  オブジェクトにアタッチされたAnimatorをアタッチ
        AnimationClip activeClip = panel2.GetCurrentAnimatorClipInfo(0)[0].clip;

        // 再生時間アニメーションクリップの長さを取得
        float time = activeClip.length;
        Debug.Log($"{GetType()} VsIn sec:{time}");

        // time秒待機
        await Task.Delay((int)(time * 1000));

        // PlayerData
        // 自分を表示するのか
        bool hideName = XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember();

        // 自分は非表示にしない
        m_VsFriendMembers[0].SetYou();

        for (int i = 0; i < iBPFUI.Friends.Length; i++)
        {
            IBattlePlayerForUI ibpu = iBPFUI.Friends[i];
            MatchingMLAPIViewVsMember vMem = m_VsFriendMembers[i];
            UIChatBalloon chat = FVSFriendMembersUIChatBalloon[i];
            SetVsPlayerDataToUI(ibpu, vMem, chat, i != 0 && hideName, firstRole,true);
        }

        for (int i = 0; i < iBPFUI.Enemies.Length; i++)
        {
            // 受け取っている情報は，自分の側では変化しないようになっている
            GameConstants.Role role = (firstRole == GameConstants.Role.CHASER) ? GameConstants.Role.GETTER : GameConstants.Role.CHASER;
            IBattlePlayerForUI ibpu = iBPFUI.Enemies[i];
            MatchingMLAPIViewVsMember vMem = m_VsEnemyMembers[i];
            UIChatBalloon chat = FVSEnemyMembersUIChatBalloon[i];
            SetVsPlayerDataToUI(ibpu,vMem,chat,hideName,role,false);   
        }
    }


    /// <summary>
    /// Fills one VS slot and plays its "in" animation. A hidden name becomes "プレーヤー" plus
    /// EntryNumber + 1 passed through ConvertFullWidthChar (EntryNumber 2 gives 3), and a hidden
    /// title is shogo 1 in place of the player's own title.
    /// </summary>
    internal static void SetVsPlayerDataToUI(IBattlePlayerForUI ibpu, MatchingMLAPIViewVsMember vMem, UIChatBalloon chat, bool hideName, GameConstants.Role firstRole)
    {
        chat.SetPlayerID(ibpu.EntryNumber);
        vMem.PlayerName(hideName ? $"プレーヤー{(ibpu.EntryNumber + 1).ToString().ConvertFullWidthChar()}" : ibpu.PlayerName);
        vMem.PlayerTitle(hideName ? MasterDataManager.GetInstance().Shogo.GetShogoData(1) : ibpu.PlayerTitle);
        vMem.CharaId(ibpu.CharacterId, firstRole);
        vMem.Skill1(ibpu.Skill1);
        vMem.Skill2(ibpu.Skill2);
        vMem.Activate();
    }

    /// <summary>
    /// Same as the overload above, but when isFrend is true and EntryNumber is not 0 it triggers
    /// the empty state in place of Activate, after the data has already been written.
    /// </summary>
    internal static void SetVsPlayerDataToUI(IBattlePlayerForUI ibpu, MatchingMLAPIViewVsMember vMem, UIChatBalloon chat, bool hideName, GameConstants.Role firstRole,bool isFrend)
    {
        chat.SetPlayerID(ibpu.EntryNumber);
        vMem.PlayerName(hideName ? $"プレーヤー{(ibpu.EntryNumber + 1).ToString().ConvertFullWidthChar()}" : ibpu.PlayerName);
        vMem.PlayerTitle(hideName ? MasterDataManager.GetInstance().Shogo.GetShogoData(1) : ibpu.PlayerTitle);
        vMem.CharaId(ibpu.CharacterId, firstRole);
        vMem.Skill1(ibpu.Skill1);
        vMem.Skill2(ibpu.Skill2);
        if(ibpu.EntryNumber != 0 && isFrend)
        {
            vMem.ActivateEmpty();
            return;
        }
        vMem.Activate();
    }

    /// <summary>
    /// count is clamped to 1 to 6 before indexing: 0 gives sprite[0] and 9 gives sprite[5]. The
    /// sprite is reassigned only when the clamped count changes, while the total text from member
    /// is rewritten on every call.
    /// </summary>
    public void LobbyConnectedCount(int count, int member)
    {
        if (count < 1) count = 1;
        if (6 < count) count = 6;

        if (lastConnectedCount != count)
        {
            lastConnectedCount = count;
            Sprite sprite = m_LobbyPlayerCountSprites[count - 1];
            m_LobbyPlayerCountImage.sprite = sprite;
        }
        m_LobbyPlayerMaxCountText.text = $"全部で{member.ToString().ConvertFullWidthChar()}人";
    }

    public void LobbyTimeRemain(int timeRemain)
    {
        // The timer and the mission close-limit check both run only while m_timerView is present.
        if (m_timerView)
        {
            m_timerView.Number = timeRemain;
            FMissionWindow.CheckCloseLimit(timeRemain);
        }
    }

    /// <summary>
    /// Sets the "in" parameter of the hurry-up animator.
    /// </summary>
    public void LobbyHarryUp()
    {
        m_LobbySoonAnimator.SetBool("in", true);
    }

    /// <summary>
    /// Names are hidden only in slots other than the local player's slot 0. A hidden name uses the
    /// same "プレーヤー" + entry number + 1 form as the VS panel, with title ID 1.
    /// </summary>
    public void LobbyPlayerName(int entryNumber, string name, int titleID, int clientEntryNumber)
    {
        int uiIndex = lobbyUiIndex(entryNumber, clientEntryNumber);
        bool isHideName = (uiIndex != 0 && XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember());
        m_LobbyMembers[uiIndex].PlayerName(isHideName ? $"プレーヤー{(entryNumber + 1).ToString().ConvertFullWidthChar()}" : name, isHideName ? 1 : titleID);
        FLobbyMembersUIChatBalloon[uiIndex].SetPlayerID(entryNumber);
    }

    /// <summary>
    /// Sets the character and shows the slot through the member's Activate(charaId).
    /// </summary>
    public void LobbyCharacterId(int entryNumber, int charaId, int clientEntryNumber)
    {
        int uiIndex = lobbyUiIndex(entryNumber, clientEntryNumber);
        m_LobbyMembers[uiIndex].Activate(charaId);
    }

    public void LobbyRole(int entryNumber, GameConstants.Role role, int clientEntryNumber)
    {
        int uiIndex = lobbyUiIndex(entryNumber, clientEntryNumber);
        m_LobbyMembers[uiIndex].Role(role);
    }

    /// <summary>
    /// Left empty on this view.
    /// </summary>
    public void AppearCircleObj()
    {
    }

    public void DisappearCircleObj()
    {
    }

    /// <summary>
    /// Maps an entry number to a lobby slot with the local player at slot 0 and everyone else in
    /// entry order. With client 2: entry 2 goes to 0, entry 0 to 1, entry 1 to 2 and entry 3 to 3.
    /// A negative client number means the local entry is unknown, and entries map to themselves.
    /// </summary>
    int lobbyUiIndex(int entryNumber, int clientEntryNumber)
    {
        if (clientEntryNumber < 0)
        {
            return entryNumber;
        }
        if (entryNumber == clientEntryNumber)
        {
            return 0;
        }
        else if (clientEntryNumber < entryNumber)
        {
            // Entries above the local one already have a free index, because the local entry moved
            // to 0.
            return entryNumber;
        }
        // Entries below the local one shift up by one to make room for slot 0.
        return entryNumber + 1;
    }

    /// <summary>
    /// Slots 0 to 2 map to friends and 3 and up to enemies, so slot 4 gives m_VsEnemyMembers[1].
    /// </summary>
    MatchingMLAPIViewVsMember vsUiMember(int uiIndex)
    {
        MatchingMLAPIViewVsMember returnMem = null;
        if (uiIndex < 3)
        {
            returnMem = m_VsFriendMembers[uiIndex];
        }
        else
        {
            returnMem = m_VsEnemyMembers[uiIndex - 3];
        }
        return returnMem;
    }

    /// <summary>
    /// GETTER triggers "oni" and CHASER triggers "hito"; any other role triggers neither but still
    /// waits. The wait is a fixed 1.0 s (1000 ms), not the clip length.
    /// </summary>
    public async Task Decision(GameConstants.Role role)
    {
        switch (role)
        {
            case GameConstants.Role.GETTER:
                m_Decision.SetBool("oni", true);
                break;
            case GameConstants.Role.CHASER:
                m_Decision.SetBool("hito", true);
                break;
        }
        // 更新をして現在の状態で停止。左のコマ強制挿入
        m_Decision.Update(0);

		// 手動で設定するよう仕様変更
		float time = 1.0f;
        Debug.Log($"{GetType()} Decision sec:{time}");

        // time秒待機
        await Task.Delay((int)(time * 1000));
    }

    /// <summary>
    /// Left empty; cleanup is done in Dispose.
    /// </summary>
    void OnDestroy()
    {
    }
}
