/*
 * Runs the quick-check screen for the cabinet hardware. Start applies the stored sound volume and
 * the default headphone volume, and starts the movie into a render texture. It then waits for the
 * DemoRoot scene and sends both volumes again after half a second. Each frame, Update copies the
 * button, coin, headphone-jack and card reader inputs into QCInputValue labels and sends any
 * slider volume change to the hardware. UI buttons toggle the card reader, coin blocker and LED
 * outputs. Each LED group has one pattern field and one coroutine field, and every pattern change
 * stops the old coroutine before starting a new one. OnDestroy sets the headphone volume to its
 * minimum and releases the movie resources.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

/// <summary>クイックチェック画面の管理を行うクラス</summary>
public class QC : MonoBehaviour {
    #region SerializeField
    [SerializeField] QCInputValue m_IvServiceButton;
    [SerializeField] QCInputValue m_IvCoinMech;
    [SerializeField] QCInputValue m_IvBoostButton;
    [SerializeField] QCInputValue m_IvSkillButton;
    [SerializeField] QCInputValue m_IvAttackButton;
    [SerializeField] QCInputValue m_IvJumpButton;
    [SerializeField] QCInputValue m_IvSlidingButton;
    [SerializeField] QCInputValue m_IvHeadphoneJack;
    [SerializeField] QCInputValue m_IvCardReaderStatus;
    [SerializeField] QCInputValue m_IvCardReaderType;
    [SerializeField] QCInputValue m_IvCardReaderUID;
    [SerializeField] Text m_TextAudioVolume;
    [SerializeField] Slider m_SliderAudioVlume;
    [SerializeField] Text m_TextHeadphoneVolume;
    [SerializeField] Slider m_SliderHeadphoneVlume;
    [SerializeField] VideoPlayer m_VideoPlayer;
    [SerializeField] RawImage m_MovieImage;
    [SerializeField] Text m_IccaCnt;
    #endregion

    #region non-SerializeField
    /// <summary>カードリーダー作動中ならtrue</summary>
    bool m_CardReaderRunning;
    /// <summary>コインブロッカーON(作動中)ならtrue</summary>
    bool m_CoinBlocker;
    /// <summary>音量設定</summary>
    int m_AudioVolume;
    /// <summary>ヘッドフォン音量設定</summary>
    int m_HeadphoneVolume;
    /// <summary>特殊ボタンLED有効/無効</summary>
    bool m_SpecialButtonLed;
    /// <summary>カメラLED有効/無効</summary>
    bool m_CameraLed;
    /// <summary>タイトル下部灯体 LEDパターン</summary>
    LedPattern m_TitlePanelLedPattern;
    /// <summary>タイトル下部灯体 LED表示更新コルーチン情報</summary>
    Coroutine m_CoTitlePanelLedPattern;
    /// <summary>側面灯体 LEDパターン</summary>
    LedPattern m_SidePanelLedPattern;
    /// <summary>側面灯体 LED表示更新コルーチン情報</summary>
    Coroutine m_CoSidePanelLedPattern;
    /// <summary>カードリーダー灯体 LEDパターン</summary>
    LedPattern m_CardReaderLedPattern;
    /// <summary>カードリーダー灯体 LED表示更新コルーチン情報</summary>
    Coroutine m_CoCardReaderLedPattern;
    /// <summary>IO</summary>
    IOBehaviour m_Io;
    /// <summary>Movie用RenderTexture</summary>
    RenderTexture m_MovieTexture;
    #endregion

    /// <summary>
    /// Real time of the last frame in which the coin mech read ON. It keeps the coin label ON for
    /// half a second after a short pulse.
    /// </summary>
    float m_CoinMechTimestamp = 0.0f;

    #region MonoBehaviour

    /// <summary>開始処理</summary>
    IEnumerator Start() {
        // IO取得
        m_Io = UJKIO.GetMainBehaviour();

        // Hooks in BgmPlayCheck, which returns true until OnPlayBgm has run. OnDestroy removes the
        // hook.
        UJKAudio.BgmPlayCheck += BgmPlayCheck;
        UJKAudio.LoadBgm("BGM_SELECT1", null);

        // サウンドVolume設定値をそのままセットしてしまう（テストスキップしても音量が変わらないように）
        m_AudioVolume = TestModeSkeleton.CabinetManager.Sound.Data.SoundVolume;
        // The slider starts at the same value as m_AudioVolume, so Update does not send it again
        // on the first frame, as long as the slider range can hold the value.
        m_SliderAudioVlume.value = m_AudioVolume;
        UJKAudio.SetVolume(m_AudioVolume, 100);
        m_TextAudioVolume.text = string.Format("SOUND VOLUME {0}", m_SliderAudioVlume.value);

        // ヘッドフォン音量設定を初期値にする（テストモードから帰ってきても戻らないように）
        m_HeadphoneVolume = TestModeSkeleton.CabinetDef.SoundOptionsDef.HeadPhoneVolumeSetting.Default;
        m_SliderHeadphoneVlume.value = m_HeadphoneVolume;
        UJKIO.SetInt(IntOutputType.HeadPhoneVolume, m_HeadphoneVolume);
        m_TextHeadphoneVolume.text = string.Format("HEADPHONE VOLUME {0}", m_SliderHeadphoneVlume.value);

        // ムービー初期化
        m_MovieTexture = new RenderTexture(2048, 840, 24);
        // The 2048x840 render texture with a 24-bit depth buffer created above receives the video.
        // OnDestroy destroys it.
        m_VideoPlayer.targetTexture = m_MovieTexture;
        m_VideoPlayer.Play();
        m_MovieImage.texture = m_MovieTexture;

        bool loadEnd = false;
        // Checks once per frame until a valid scene named DemoRoot is among the loaded scenes.
        while (!loadEnd) {
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++) {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.name.CompareTo("DemoRoot") == 0 &&
                    scene.IsValid()) {
                    loadEnd = true;
                    break;
                }
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        // Sends both volumes again half a second after DemoRoot appears, using the values held by
        // this screen at that moment.
        UJKAudio.SetVolume(m_AudioVolume, 100);
        UJKIO.SetInt(IntOutputType.HeadPhoneVolume, m_HeadphoneVolume);
    }

    /// <summary>終了処理</summary>
    void OnDestroy()
    {
        // On leaving, the headphone output is set to the configured minimum, not to the slider
        // value.
        UJKIO.SetInt(IntOutputType.HeadPhoneVolume, TestModeSkeleton.CabinetDef.SoundOptionsDef.HeadPhoneVolumeSetting.Min);
        UJKAudio.BgmPlayCheck -= BgmPlayCheck;

        // The texture is detached from the player and from the RawImage before it is destroyed, so
        // neither keeps a reference to a destroyed texture.
        m_VideoPlayer.targetTexture = null;
        m_VideoPlayer.Stop();
        m_MovieImage.texture = null;
        Destroy(m_MovieTexture);
    }

    /// <summary>更新処理</summary>
    void Update()
    {
        // IO取得
        m_IvServiceButton.SetValue(GetInputValue(BooleanInputType.ServiceButton));
        // The coin mech uses the timestamped overload, so a pulse lasting one frame still shows as
        // ON for a while.
        m_IvCoinMech.SetValue(GetInputValue(BooleanInputType.ComMmech, ref m_CoinMechTimestamp));
        m_IvBoostButton.SetValue(GetInputValue(BooleanInputType.BoostButton));
        m_IvSkillButton.SetValue(GetInputValue(BooleanInputType.SkillButton));
        m_IvAttackButton.SetValue(GetInputValue(BooleanInputType.AttackButton));
        m_IvJumpButton.SetValue(GetInputValue(BooleanInputType.JumpButton));
        m_IvSlidingButton.SetValue(GetInputValue(BooleanInputType.SlidingButton));
        m_IvHeadphoneJack.SetValue(GetInputValue(BooleanInputType.AnalogThreeTriger3));

        // カードリーダー作動中か
        if (m_CardReaderRunning)
        {
            m_IvCardReaderStatus.SetValue("<color=green>RUNNING</color>");
        }
        else
        {
            m_IvCardReaderStatus.SetValue("STOP");
        }

        // カードリーダーIO
        CardUid uid = UJKIO.GetCardUid();
        if (uid != null)
        {
            m_IvCardReaderType.SetValue(uid.type.ToString());
            m_IvCardReaderUID.SetValue(uid.uid);
        }
        else
        {
            m_IvCardReaderType.SetValue("");
            m_IvCardReaderUID.SetValue("");
        }

        // 音量変更されていたら値を更新
        if (m_AudioVolume != (int)m_SliderAudioVlume.value)
        {
            m_AudioVolume = (int)m_SliderAudioVlume.value;
            UJKAudio.SetVolume(m_AudioVolume, 100);
            m_TextAudioVolume.text = string.Format("SOUND VOLUME {0}", m_AudioVolume);
        }

        // ヘッドフォン音量変更されていたら値を更新
        if (m_HeadphoneVolume != (int)m_SliderHeadphoneVlume.value)
        {
            m_HeadphoneVolume = (int)m_SliderHeadphoneVlume.value;
            UJKIO.SetInt(IntOutputType.HeadPhoneVolume, m_HeadphoneVolume);
            m_TextHeadphoneVolume.text = string.Format("HEADPHONE VOLUME {0}", m_HeadphoneVolume);
        }

        // Shows the command loop counter of the serial reader device every frame.
        m_IccaCnt.text = KAMUNITY.IO.SERIAL.DEVICE.Iccc.commandLoop.ToString();
    }
    #endregion

    /// <summary>入力状態からUIに表示する文字列を取得</summary>
    /// <param name="type">IOのBoolean型</param>
    /// <returns>ONまたはOFF</returns>
    string GetInputValue(BooleanInputType type) {
        if (UJKIO.GetBoolean(type))
        {
            return "<color=red>ON</color>";
        }
        else
        {
            return "OFF";
        }
    }

    /// <summary>入力状態からUIに表示する文字列を取得 引数でonのタイムスタンプを取ってくる</summary>
    /// <param name="type">IOのBoolean型</param>
    /// <returns>ONまたはOFF</returns>
    string GetInputValue(BooleanInputType type, ref float timestamp) {
        // Every ON frame refreshes the timestamp. The label then stays ON until 0.5 s of real time
        // pass without ON; a pulse at t=10.0 shows ON until t=10.5. Because the timestamp starts
        // at 0, the label also reads ON during the first 0.5 s after startup.
        if (UJKIO.GetBoolean(type))
        {
            timestamp = Time.realtimeSinceStartup;
        }
        if ((Time.realtimeSinceStartup - timestamp) < 0.5f)
        {
            return "<color=red>ON</color>";
        }
        else
        {
            return "OFF";
        }        
    }

    int cntCardReader;
    /// <summary>テスト用ボタン：カードリーダー有効化</summary>
    public void OnToggleCardReaderEnable()
    {
        // Flips the local state and then sends it, so the status label in Update and the output
        // stay in step.
        m_CardReaderRunning = !m_CardReaderRunning;
        m_Io.SetBoolean(BooleanOutputType.CardReader2, m_CardReaderRunning);
        cntCardReader++;
    }
    int cntCoinBlocker;
    /// <summary>テスト用ボタン：コインブロッカー動作テスト</summary>
    public void OnToggleCoinBlocker()
    {
        m_CoinBlocker = !m_CoinBlocker;
        m_Io.SetBoolean(BooleanOutputType.CoinBlocker1, m_CoinBlocker);

        cntCoinBlocker++;
    }
    /// <summary>カウンター増加</summary>
    public void OnCoinCounterAdd()
    {
        // Every press sends 1 to the coin counter output.
        m_Io.SetInt(IntOutputType.CoinCounter, 1);
    }

    /// <summary>テスト用ボタン：ALLON-OFF</summary>
    /// <param name="isAllOn">点灯するならばtrue</param>
    public void OnAllLED(bool isAllOn)
    {
        LedPattern ledPattern;
        if (isAllOn)
        {
            ledPattern = LedPattern.All;
        }
        else
        {
            ledPattern = LedPattern.None;
        }

        // The last argument becomes the byte array length: 0x90, 0x93 and 0x03 are 144, 147 and 3
        // bytes, which is 48, 49 and 1 RGB triples. All three are multiples of 3, which the RGB
        // loops need.
        ChangeLedPattern(ledPattern, ByteArrayOutputType.TitleLogo, ref m_TitlePanelLedPattern, ref m_CoTitlePanelLedPattern, 0x90);
        ChangeLedPattern(ledPattern, ByteArrayOutputType.SidePanels, ref m_SidePanelLedPattern, ref m_CoSidePanelLedPattern, 0x93);
        ChangeLedPattern(ledPattern, ByteArrayOutputType.CardReader, ref m_CardReaderLedPattern, ref m_CoCardReaderLedPattern, 0x03);

        // The special button LED and camera LED are plain on/off outputs; they are set to match
        // the all-on or all-off choice.
        m_SpecialButtonLed = isAllOn;
        m_Io.SetBoolean(BooleanOutputType.SpecialButtonLed, m_SpecialButtonLed);

        m_CameraLed = isAllOn;
        m_Io.SetBoolean(BooleanOutputType.CameraLed, m_CameraLed);
    }

    /// <summary>テスト用ボタン：ALLレインボー発光</summary>
    public void OnAllLEDAuto()
    {
        ChangeLedPattern(LedPattern.Rainbow, ByteArrayOutputType.TitleLogo, ref m_TitlePanelLedPattern, ref m_CoTitlePanelLedPattern, 0x90);
        ChangeLedPattern(LedPattern.Rainbow, ByteArrayOutputType.SidePanels, ref m_SidePanelLedPattern, ref m_CoSidePanelLedPattern, 0x93);
        ChangeLedPattern(LedPattern.Rainbow, ByteArrayOutputType.CardReader, ref m_CardReaderLedPattern, ref m_CoCardReaderLedPattern, 0x03);

        // Auto mode turns both on/off LEDs on, in addition to the rainbow on the three LED groups.
        m_SpecialButtonLed = true;
        m_Io.SetBoolean(BooleanOutputType.SpecialButtonLed, m_SpecialButtonLed);

        m_CameraLed = true;
        m_Io.SetBoolean(BooleanOutputType.CameraLed, m_CameraLed);
    }

    /// <summary>テスト用ボタン：タイトルロゴLED点灯パターンを切り替え()</summary>
    public void OnTitlePanelLED()
    {
        // Moves the title logo to the next pattern in the cycle None, All, Dimming, Rainbow, None.
        ChangeLedPattern(ByteArrayOutputType.TitleLogo, ref m_TitlePanelLedPattern, ref m_CoTitlePanelLedPattern, 0x90);
    }

    /// <summary>テスト用ボタン：側面LED点灯パターンを切り替え()</summary>
    public void OnSidePanelLED()
    {
        ChangeLedPattern(ByteArrayOutputType.SidePanels, ref m_SidePanelLedPattern, ref m_CoSidePanelLedPattern, 0x93);
    }

    /// <summary>テスト用ボタン：カードリーダーLED点灯パターンを切り替え</summary>
    public void OnCardReaderLED()
    {
        ChangeLedPattern(ByteArrayOutputType.CardReader, ref m_CardReaderLedPattern, ref m_CoCardReaderLedPattern, 0x03);
    }
    
    /// <summary>テスト用ボタン：特殊ボタンLED点灯 オンオフトグル</summary>
    public void OnSpecialButtonLED()
    {
        m_SpecialButtonLed = !m_SpecialButtonLed;
        m_Io.SetBoolean(BooleanOutputType.SpecialButtonLed, m_SpecialButtonLed);
    }
    
    /// <summary>テスト用ボタン：カメラLED点灯 オnoffトグル</summary>
    public void OnCameraLED()
    {
        m_CameraLed = !m_CameraLed;
        m_Io.SetBoolean(BooleanOutputType.CameraLed, m_CameraLed);
    }

    /// <summary>LED点灯パターンを変更</summary>
    /// <param name="type">対象のLEDタイプ</param>
    /// <param name="pattern">保持しているLED点灯パターンの参照</param>
    /// <param name="co">保持しているコルーチンの参照</param>
    /// <param name="led_count">対象LEDの個数</param>
    void ChangeLedPattern(ByteArrayOutputType type, ref LedPattern pattern, ref Coroutine co, int led_count)
    {
        // The pattern advances first. A fresh zeroed array is made on every call, so the new
        // coroutine never shares its buffer with the stopped one.
        pattern = SwitchPattern(pattern);
        byte[] data = new byte[led_count];
        // Dimming and Rainbow never end by themselves, so the old coroutine must be stopped, or
        // two coroutines would write the same output.
        if (co != null)
        {
            StopCoroutine(co);
            co = null;
        }
        co = StartCoroutine(CoUpdateLed(type, pattern, data));
    }

    /// <summary>LED点灯パターンを変更</summary>
    /// <param name="forcedPattern">変更する点灯パターン</param>
    /// <param name="type">対象のLEDタイプ</param>
    /// <param name="pattern">保持しているLED点灯パターンの参照</param>
    /// <param name="co">保持しているコルーチンの参照</param>
    /// <param name="led_count">対象LEDの個数</param>
    void ChangeLedPattern(LedPattern forcedPattern, ByteArrayOutputType type, ref LedPattern pattern, ref Coroutine co, int led_count)
    {
        // Same as the cycling overload, except that the pattern is set directly instead of
        // advanced.
        pattern = forcedPattern;
        byte[] data = new byte[led_count];
        if (co != null)
        {
            StopCoroutine(co);
            co = null;
        }
        co = StartCoroutine(CoUpdateLed(type, pattern, data));
    }

    /// <summary>LED点灯パターンを変更して、実際にLEDコマンド送信をするコルーチン</summary>
    /// <param name="type">対象のLEDタイプ</param>
    /// <param name="pattern">変更後のパターン</param>
    /// <param name="data">LED点灯時データ送信用配列</param>
    /// <returns></returns>
    IEnumerator CoUpdateLed(ByteArrayOutputType type, LedPattern pattern, byte[] data)
    {
        // None and All write once and finish; Dimming and Rainbow keep running until their
        // coroutine is stopped.
        switch (pattern)
        {
            case LedPattern.None:       yield return CoLedUpdateNone(type, data);       break;
            case LedPattern.All:        yield return CoLedUpdateAll(type, data);        break;
            case LedPattern.Dimming:    yield return CoLedUpdateDimming(type, data);    break;
            case LedPattern.Rainbow:    yield return CoLedUpdateRainbow(type, data);    break;
        }
    }

    /// <summary>LED点灯パターン：なし（消灯）</summary>
    /// <param name="type">対象のLEDタイプ</param>
    /// <param name="data">LED点灯時データ送信用配列</param>
    IEnumerator CoLedUpdateNone(ByteArrayOutputType type, byte[] data)
    {
        // Steps in threes, one R, G, B triple per LED, so the array length must be a multiple of
        // 3.
        for (int i = 0; i < data.Length; i += 3)
        {
            // RGB
            data[i] = 0x00;
            data[i + 1] = 0x00;
            data[i + 2] = 0x00;
        }
        m_Io.SetByteArray(type, data);
        yield break;
    }

    /// <summary>LED点灯パターン：全点灯</summary>
    /// <param name="type">対象のLEDタイプ</param>
    /// <param name="data">LED点灯時データ送信用配列</param>
    IEnumerator CoLedUpdateAll(ByteArrayOutputType type, byte[] data)
    {
        for (int i = 0; i < data.Length; i += 3)
        {
            // RGB
            data[i] = 0xff;
            data[i + 1] = 0xff;
            data[i + 2] = 0xff;
        }
        m_Io.SetByteArray(type, data);
        yield break;
    }

    /// <summary>LED点灯パターン：点灯量激変</summary>
    /// <param name="type">対象のLEDタイプ</param>
    /// <param name="data">LED点灯時データ送信用配列</param>
    IEnumerator CoLedUpdateDimming(ByteArrayOutputType type, byte[] data)
    {
        // pow counts up by one per frame from 1 to 64, then wraps to 0.
        int pow = 0;

        while (true)
        {
            yield return null;

            if (++pow > 0x40)
                pow = 0;

            // Triangle wave: param = min(pow, 64 - pow) * 8, capped at 255. For example, pow 10
            // gives 80, pow 40 gives 192, and pow 32 gives 256, which the cap reduces to 255. One
            // full cycle is 65 frames.
            int param = (pow > 0x20 ? 0x40 - pow : pow) * 8;
            if (0xff < param) param = 0xff;

            for (int i = 0; i < data.Length; i += 3)
            {
                // RGB
                data[i] = (byte)param;
                data[i + 1] = (byte)param;
                data[i + 2] = (byte)param;
            }
            m_Io.SetByteArray(type, data);
        }
    }


    /// <summary>LED点灯パターン：レインボー</summary>
    /// <param name="type">対象のLEDタイプ</param>
    /// <param name="data">LED点灯時データ送信用配列</param>
    IEnumerator CoLedUpdateRainbow(ByteArrayOutputType type, byte[] data)
    {
        while (true)
        {
            // Cycles white, red, green, blue, yellow, cyan and purple at 0.5 s per colour, which
            // is 3.5 s per loop. The first colour appears only after the first 0.5 s wait.
            yield return new WaitForSeconds(0.5f);

            // 白
            for (int i = 0; i < data.Length; i += 3)
            {
                // R G B
                data[i] = 0xff;
                data[i + 1] = 0xff;
                data[i + 2] = 0xff;
            }
            m_Io.SetByteArray(type, data);

            yield return new WaitForSeconds(0.5f);

            // 赤
            for (int i = 0; i < data.Length; i += 3)
            {
                // R G B
                data[i] = 0xff;
                data[i + 1] = 0x00;
                data[i + 2] = 0x00;
            }
            m_Io.SetByteArray(type, data);

            yield return new WaitForSeconds(0.5f);

            // 緑
            for (int i = 0; i < data.Length; i += 3)
            {
                // R G B
                data[i] = 0x00;
                data[i + 1] = 0xff;
                data[i + 2] = 0x00;
            }
            m_Io.SetByteArray(type, data);

            yield return new WaitForSeconds(0.5f);

            // 青
            for (int i = 0; i < data.Length; i += 3)
            {
                // R G B
                data[i] = 0x00;
                data[i + 1] = 0x00;
                data[i + 2] = 0xff;
            }
            m_Io.SetByteArray(type, data);

            yield return new WaitForSeconds(0.5f);

            // 黄色
            for (int i = 0; i < data.Length; i += 3)
            {
                // R G B
                data[i] = 0xff;
                data[i + 1] = 0xff;
                data[i + 2] = 0x00;
            }
            m_Io.SetByteArray(type, data);

            yield return new WaitForSeconds(0.5f);

            // 水
            for (int i = 0; i < data.Length; i += 3)
            {
                // R G B
                data[i] = 0x00;
                data[i + 1] = 0xff;
                data[i + 2] = 0xff;
            }
            m_Io.SetByteArray(type, data);

            yield return new WaitForSeconds(0.5f);

            // 紫
            for (int i = 0; i < data.Length; i += 3)
            {
                // R G B
                data[i] = 0xff;
                data[i + 1] = 0x00;
                data[i + 2] = 0xff;
            }
            m_Io.SetByteArray(type, data);
        }
    }

    /// <summary>LED点灯パターンを変更 なしから順にすべてのパターンでループする</summary>
    /// <param name="pattern">LED点灯パターン</param>
    /// <returns>次のLED点灯パターン</returns>
    LedPattern SwitchPattern(LedPattern pattern)
    {
        switch (pattern)
        {
            case LedPattern.None:       return LedPattern.All;
            case LedPattern.All:        return LedPattern.Dimming;
            case LedPattern.Dimming:    return LedPattern.Rainbow;
            case LedPattern.Rainbow:    return LedPattern.None;
        }
        // Any value not listed falls back to All.
        return LedPattern.All;
    }
    
    #region SE
    /// <summary>試しにBGMを流す</summary>
    public void OnPlayBgm()
    {
        UJKAudio.PlayBgm("BGM_SELECT1", -1f);
        // From now on, BgmPlayCheck returns false.
        bgmPlay = true;
    }

    bool bgmPlay;
    bool BgmPlayCheck(string label)
    {
        // The label argument is not used; the result depends only on whether OnPlayBgm has been
        // called.
        return !bgmPlay;
    }
    #endregion

    #region LedPattern
    /// <summary>
    /// None is 0, so each new LED pattern field starts as None, and the first press on a group's
    /// button selects All.
    /// </summary>
    enum LedPattern {
        None = 0,       // 消灯
        All,            // 光る
        Dimming,        // 激しく明暗させる
        Rainbow         // イロチがどろどろ
    }
    #endregion
}
