/*
 * Runs the chaser game-over screen. Start gets the character and card-entry state from the scene
 * argument or a default source, saves data for that character, loads its image, wires the license
 * button and screen touch, picks the message and audio, then starts CoUpdate. CoUpdate counts down
 * a timer and scrolls the license panel while it is open. Timeout, a decide press or a touch all
 * set m_bFinish, so CoExitGameOver runs once and ends in Exit. Opening the license panel once
 * extends the timer.
 */
using Actlog;
using ChaseGame;
using ChaseGame.System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameOver : SceneStackBase
{
    /// <summary>
    /// Lets the caller supply the character and card-entry values through sceneArg instead of the
    /// default user-data lookup.
    /// </summary>
    public interface IGameoverControll
    {
        int GetCharacter();

        bool IsCardEntry();
    }

    public class GameoverControll : IGameoverControll
    {
        public int GetCharacter()
        {
            return ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
        }

        public bool IsCardEntry()
        {
            return UJKPlaySession.Instance.isCardEntry;
        }
    }

    [SerializeField] GameObject m_TextPass;
    [SerializeField] GameObject m_TextNimotsu;
    [SerializeField] GameObject m_ObjLicense;
    [SerializeField] Button m_BtnLicense;
    [SerializeField] Animator m_AnimatorLicense;
    [SerializeField] RectTransform m_SrContent;
    [SerializeField] CharacterImage m_CharaImage;
    [SerializeField] EventTrigger m_Touch;
    [SerializeField] Animator m_AnimatorDataSave;
    float m_Timer;
    bool m_bFinish = false;
    bool m_LicenseOpen = false;
    int m_IdChara;

    bool m_bTimeAdded = false;

    CharacterImageChaceAccessor m_CharaImageCache;

    private IGameoverControll m_GameoverControll;


    IEnumerator Start()
    {

        // A null or unrelated sceneArg makes the cast yield null, so the default GameoverControll
        // is used.
        m_GameoverControll = userData.sceneArg as IGameoverControll;
        if (m_GameoverControll == null)
            m_GameoverControll = new GameoverControll();

        m_IdChara = m_GameoverControll.GetCharacter();


        // チェイサーセーブ
        ChaseGame.Customize.CustomizeMain.SaveNewData(m_IdChara);
        GimmickManager.Instance.PlayGimmick(GimmickPattern.UIGameOver);

        var (effect, role) = ChaseGame.UserData.XrpcDataManager.Instance.CharaCustomize.GetCharaEffect(m_IdChara, ChaseGame.GameConstants.Role.Chaser);

        // The role is passed to the image loader only for the ShortHair effect; any other effect
        // loads with an empty role.
        string role2 = effect == SpecialEffect.ShortHair ? role : "";

        m_CharaImageCache = CharacterImageChaceAccessor.AddComponet(this.gameObject);
        CallbackReceiver<CharacterImageDataset> callback = new CallbackReceiver<CharacterImageDataset>();
        m_CharaImageCache.Cache.Load(m_IdChara, ContentsAssetLoader.CharaSpriteVariation.Default, role2, callback.Callback);
        yield return callback;
        m_CharaImage.SetDataset(callback.result);
        // Only IDs 10 and 13 get the FaceDeep face; every other ID uses Normal.
        switch (m_IdChara)
        {
            case 10:
            case 13:
                m_CharaImage.faceType = CharacterImage.FaceType.FaceDeep;
                break;
            default:
                m_CharaImage.faceType = CharacterImage.FaceType.Normal;
                break;
        }

        // ライセンスOpen
        m_BtnLicense.onClick.AddListener(OnToggleLicense);

        // タッチでぬける
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener(OnTouchScreen);
        m_Touch.triggers.Add(entry);

        m_ObjLicense.SetActive(false);

        WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.UI);


        // Card entry shows the pass text; otherwise the baggage text shows and the data-save
        // animation is triggered.
        if (m_GameoverControll.IsCardEntry())
        {
            m_TextPass.SetActive(true);
            m_TextNimotsu.SetActive(false);
        }
        else
        {
            // 手荷物
            m_TextPass.SetActive(false);
            m_TextNimotsu.SetActive(true);
            m_AnimatorDataSave.SetTrigger("in");
        }
        UJKAudio.PlayMenuBgm("BGM_GAMEOVER");
        UJKAudio.PlayCharaVox(UJKAudio.SLOT.MAIN, m_IdChara, UJKAudio.CharaType.Chaser, "END1");

        // Set only after the image load, so the 20 second countdown starts once the screen is
        // ready.
        m_Timer = 20.0f;
        StartCoroutine(CoUpdate());
    }
    IEnumerator CoUpdate()
    {
        while (true)
        {
            m_Timer -= Time.deltaTime;
            // OnTouchScreen may already have set m_bFinish, so this loop skips starting a second
            // exit.
            if (!m_bFinish)
            {
                if (m_Timer < 0f || UJKIO.IsDecidePress())
                {
                    m_bFinish = true;
                    StartCoroutine(CoExitGameOver());
                    yield break;
                }
            }

            // Moving up by 1 on the Move axis lowers pos.y by 15 each frame, and Axis0 is added
            // unscaled.
            if (m_LicenseOpen)
            {
                var pos = m_SrContent.anchoredPosition;
                pos.y -= UJKIO.GetVector2(Vector2InputType.Move).y * 15.0f;
                pos.y += UJKIO.GetInt(IntInputType.Axis0);
                m_SrContent.anchoredPosition = pos;
            }

            yield return null;
        }
    }
    IEnumerator CoExitGameOver()
    {
        WipeManager.Instance.WipeIn(WipeType.NORMAL, WipeManager.ScreenFlag.EVENT);
        WipeManager.Instance.WipeIn(WipeType.BLACK, WipeManager.ScreenFlag.MAP_EFFECT);
        yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.EVENT | WipeManager.ScreenFlag.MAP_EFFECT);
        Exit();
    }
    private void OnToggleLicense()
    {
        // The button stays disabled for the 0.5 seconds CoButtonEnable waits, so a toggle can't
        // interrupt the open or close animation.
        m_BtnLicense.enabled = false;
        m_LicenseOpen = !m_LicenseOpen;
        if (m_LicenseOpen)
        {
            if (!m_ObjLicense.activeSelf)
            {
                m_ObjLicense.SetActive(true);
                // The 30 second bonus is given only on the first opening, so a timer at 12 becomes
                // 42 once and never again.
                if (!m_bTimeAdded)
                {
                    m_Timer += 30.0f;
                    m_bTimeAdded = true;
                }
            }

            // Each opening resets the scroll to the top.
            var anchored = m_SrContent.anchoredPosition;
            anchored.y = 0f;
            m_SrContent.anchoredPosition = anchored;

            StartCoroutine(CoButtonEnable(activeOff: false));
        }
        else
        {
            // On close, the panel stays active while the out animation plays and is hidden only
            // after the wait.
            m_AnimatorLicense.SetTrigger("out");
            StartCoroutine(CoButtonEnable(activeOff: true));
        }
    }
    IEnumerator CoButtonEnable(bool activeOff)
    {
        yield return new WaitForSeconds(0.5f);
        m_BtnLicense.enabled = true;
        if (activeOff)
        {
            m_ObjLicense.SetActive(false);
        }
    }
    private void OnTouchScreen(BaseEventData e)
    {
        // Uses the same flag as CoUpdate, so a touch after a timeout starts no second exit.
        if (!m_bFinish)
        {
            m_bFinish = true;
            StartCoroutine(CoExitGameOver());
        }
    }

    /// <summary>
    /// Removes the button listener and the touch triggers added in Start.
    /// </summary>
    private void OnDestroy()
    {
        base.OnDestroy();

        m_CharaImageCache = null;
        m_BtnLicense.onClick.RemoveListener(OnToggleLicense);
        m_Touch.triggers.Clear();
    }

}
