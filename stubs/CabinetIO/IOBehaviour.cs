// Stand-in for the cabinet I/O device library: buttons, stick, trackball, lamps/LEDs, coin counter and the card reader, set by the player or a test.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

// One input under several names where the files name it differently (decide button, trackball X/Y, the analog stick).
public enum BooleanInputType
{
    Decision, DECIDE = Decision, START, UP, L, R, BU, BD, MENU_LEFT, MENU_RIGHT, UpButtonLeft, DownButtonLeft,
    COIN, ComMmech, ServiceButton, BoostButton, SkillButton, AttackButton, JumpButton, SlidingButton,
    AnalogThreeTriger3, IoCardEe, EaInfomationForward, EaInfomationNext, EaShowList, EaShowBack, ARENA_MOSAIC,
}

public enum BooleanOutputType
{
    Application, Occupation, Screen, Decide, ENABLE_DECIDE_INPUT, GAME_OPERATABLE, STAFF_MESS, SakasamaSelect, IsReplay,
    BT00_LAMP, LAMP_25, SkillButtonLamp, CoinLamp, CoinBlocker, CoinBlocker1, CoinBlockerReset, CardReader2, SpecialButtonLed,
    Led_TitleLogo, SHOP_SHOPSPECIALBTN, HIDE_SHOP_URL, ResultEventCanExit, GameIconBtnNewLabel, GACHA_AWAKINING_CHARACTER,
    EVPOPUP, EaShowOpen, MissionFinished, ARENA_EXTRA, CameraLed,
}

public enum IntInputType
{
    Trackball_x, TRACK_BALL_X = Trackball_x, Trackball1_X = Trackball_x, HorizontalRight = Trackball_x, Rot_R_X = Trackball_x,
    Trackball_y, Axis0 = Trackball_y, PedalX, PedalY, TOUCH_SCROLL, CoinCounter,
}

public enum IntOutputType { CoinCounter, HeadPhoneVolume }

public enum Vector2InputType { Pedal, Move = Pedal, Menu = Pedal, ARENA_STICK = Pedal, R_STICK }

public enum ByteArrayOutputType { TitleLogo, SidePanels, CardReader }

public enum DeviceType { ICCC }

public class CardUid
{
    public enum CardType { ISO15693, FeliCa }
    public CardType type;
    public string uid;
    public CardUid(CardType type, string uid) { this.type = type; this.uid = uid; }
}

// Operation counts of the stick and trackball since start (for the cabinet's wear log).
public static class IOCounter
{
    public enum Kind { AnalogStick_U, AnalogStick_D, AnalogStick_L, AnalogStick_R, JoyStickButton, TrackballOp_X, TrackballOp_Y, TrackballMv_X, TrackballMv_Y }
    static readonly int[] counts = new int[9];
    public static int Get(Kind kind) => counts[(int)kind];
    internal static void Add(Kind kind, int n) => counts[(int)kind] += n;
}

public class IOBehaviour : MonoBehaviour
{
    public const int CardHoldFrames = 30;

    readonly HashSet<BooleanInputType> down = new HashSet<BooleanInputType>(), pressed = new HashSet<BooleanInputType>();
    readonly Dictionary<IntInputType, int> ints = new Dictionary<IntInputType, int>();
    readonly Dictionary<Vector2InputType, Vector2> vectors = new Dictionary<Vector2InputType, Vector2>();
    readonly Dictionary<BooleanOutputType, bool> boolOut = new Dictionary<BooleanOutputType, bool>();
    readonly Dictionary<IntOutputType, int> intOut = new Dictionary<IntOutputType, int>();
    readonly Dictionary<ByteArrayOutputType, byte[]> bytesOut = new Dictionary<ByteArrayOutputType, byte[]>();
    CardUid card;
    int cardFrames;

    static IOBehaviour main;

    // The device found in the scene, or made (kept across scenes) when there is none.
    public static IOBehaviour Main
    {
        get
        {
            if (main) return main;
            main = FindObjectOfType<IOBehaviour>();
            if (main) return main;
            main = new GameObject("IOBehaviour").AddComponent<IOBehaviour>();
            DontDestroyOnLoad(main.gameObject);
            return main;
        }
    }

    public (short, short) gimmickMove { get; private set; }

    void OnEnable() => Engine.AfterUpdate += EndFrame;
    void OnDisable() => Engine.AfterUpdate -= EndFrame;

    // Presses count as triggers until the end of the frame that reads them; trackball and touch-scroll moves last one frame; a touched card stays on the reader for CardHoldFrames.
    void EndFrame()
    {
        pressed.Clear();
        foreach (var k in new[] { IntInputType.Trackball_x, IntInputType.Trackball_y, IntInputType.TOUCH_SCROLL }) ints.Remove(k);
        KAMUNITY.IO.SERIAL.DEVICE.Iccc.commandLoop++;
        if (card != null && --cardFrames <= 0) card = null;
    }

    // Player/test side.
    public void SetInput(BooleanInputType type, bool on)
    {
        if (on && down.Add(type))
        {
            pressed.Add(type);
            if (type == BooleanInputType.Decision) IOCounter.Add(IOCounter.Kind.JoyStickButton, 1);
        }
        else if (!on) down.Remove(type);
    }

    public void SetInput(IntInputType type, int value)
    {
        ints[type] = value;
        if (value == 0) return;
        if (type == IntInputType.Trackball_x) { IOCounter.Add(IOCounter.Kind.TrackballOp_X, 1); IOCounter.Add(IOCounter.Kind.TrackballMv_X, Math.Abs(value)); }
        if (type == IntInputType.Trackball_y) { IOCounter.Add(IOCounter.Kind.TrackballOp_Y, 1); IOCounter.Add(IOCounter.Kind.TrackballMv_Y, Math.Abs(value)); }
    }

    public void SetInput(Vector2InputType type, Vector2 value)
    {
        var old = GetVector2(type);
        vectors[type] = value;
        if (type != Vector2InputType.Pedal) return;
        if (value.y > 0.5f && old.y <= 0.5f) IOCounter.Add(IOCounter.Kind.AnalogStick_U, 1);
        if (value.y < -0.5f && old.y >= -0.5f) IOCounter.Add(IOCounter.Kind.AnalogStick_D, 1);
        if (value.x < -0.5f && old.x >= -0.5f) IOCounter.Add(IOCounter.Kind.AnalogStick_L, 1);
        if (value.x > 0.5f && old.x <= 0.5f) IOCounter.Add(IOCounter.Kind.AnalogStick_R, 1);
    }

    public void TouchCard(string uid, CardUid.CardType type = CardUid.CardType.FeliCa)
    {
        card = new CardUid(type, uid);
        cardFrames = CardHoldFrames;
    }

    // Game side: inputs.
    public bool GetBoolean(BooleanInputType type) => down.Contains(type);
    public bool IsTrigger(BooleanInputType type) => pressed.Contains(type);
    public Vector2 GetVector2(Vector2InputType type) => vectors.TryGetValue(type, out var v) ? v : Vector2.zero;
    public CardUid GetCardUid() => card;

    // The stick's raw axes span -127..127; the coin counter input reads the pulses counted on its output.
    public int GetInt(IntInputType type)
    {
        switch (type)
        {
            case IntInputType.PedalX: return (int)Math.Round(GetVector2(Vector2InputType.Pedal).x * 127);
            case IntInputType.PedalY: return (int)Math.Round(GetVector2(Vector2InputType.Pedal).y * 127);
            case IntInputType.CoinCounter: return GetInt(IntOutputType.CoinCounter);
            default: return ints.TryGetValue(type, out var v) ? v : 0;
        }
    }

    // Game side: outputs.
    public void SetBoolean(BooleanOutputType type, bool on) => boolOut[type] = on;
    public bool GetBoolean(BooleanOutputType type) => boolOut.TryGetValue(type, out var v) && v;

    public void SetInt(IntOutputType type, int value)
    {
        if (type == IntOutputType.CoinCounter) value += GetInt(type);
        intOut[type] = value;
    }

    public int GetInt(IntOutputType type) => intOut.TryGetValue(type, out var v) ? v : 0;
    public void SetByteArray(ByteArrayOutputType type, byte[] data) => bytesOut[type] = (byte[])data.Clone();
    public byte[] GetByteArray(ByteArrayOutputType type) => bytesOut.TryGetValue(type, out var v) ? v : new byte[0];
    public void MoveGimmick(short a, short b) => gimmickMove = (a, b);
    public string GetDeviceInfo(DeviceType type) => $"{type}: stand-in reader, loops {KAMUNITY.IO.SERIAL.DEVICE.Iccc.commandLoop}";
}
