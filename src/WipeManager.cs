/*
 * Keeps a covered flag, wipe type and end time for each single bit of ScreenFlag, creating a bit's
 * state the first time any flag names it. WipeIn and WipeOut both go through Set, which stamps
 * each named screen with an end time WipeTime ahead. IsCovered and IsEnd hold only when all named
 * screens agree, and CoWaitForWipeEnd polls IsEnd once per frame until it does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WipeManager : SingletonBehaviour<WipeManager>
{
    /// <summary>
    /// Many names alias one bit. ALL sets bits 0 to 29, the same 30 bits Screens walks, and
    /// combined values such as DISPLAY_3_AND_4 expand into their single bits.
    /// </summary>
    [Flags]
    public enum ScreenFlag : long
    {
        Main = 1L << 0,
        MAIN = Main,
        MainScreen = Main,
        MAIN_SCREEN = Main,
        Default = Main,
        Sub = 1L << 1,
        SUB = Sub,
        SubScreen = Sub,
        Sub1 = 1L << 2,
        Sub2 = 1L << 3,
        SubScreen0 = 1L << 4,
        SubScreen1 = 1L << 5,
        Top = 1L << 6,
        UPPER = Top,
        Bottom = 1L << 7,
        LOWER = Bottom,
        DISPLAY_1 = 1L << 8,
        ONE = DISPLAY_1,
        DISPLAY_2 = 1L << 9,
        TWO = DISPLAY_2,
        DISPLAY_3_AND_4 = DISPLAY_1 | DISPLAY_2,
        FRONT = 1L << 10,
        FOREGROUND = FRONT,
        Fg = FRONT,
        BG = 1L << 11,
        Bg0 = BG,
        Back = BG,
        Underlay = 1L << 12,
        Logo = 1L << 13,
        Action = 1L << 14,
        UI = 1L << 15,
        MENU = 1L << 16,
        MENU_SCREEN = 1L << 17,
        EVENT = 1L << 18,
        KEY = 1L << 19,
        BODY_MSG = 1L << 20,
        LIMITTER = 1L << 21,
        MAP_EFFECT = 1L << 22,
        TRANSITION = 1L << 23,
        SCREEN_HITO = 1L << 24,
        SCREEN_ONI = 1L << 25,
        BATTLE_START_CRYWOLF = 1L << 26,
        BATTLE_START_CRYWOLF_POSITION = 1L << 27,
        Big = 1L << 28,
        Monitor = 1L << 29,
        ALL = (1L << 30) - 1,
        All = ALL,
        AllScreen = ALL,
        SCREEN_ALL = ALL,
        BOTH = ALL,
        AllFront = ALL,
    }

    public const float WipeTime = 0.5f;

    class Screen
    {
        public bool covered;
        public WipeType type;
        public float endTime;
    }

    /// <summary>
    /// Keyed by one bit value, never by a combined flag.
    /// </summary>
    readonly Dictionary<long, Screen> m_Screens = new Dictionary<long, Screen>();

    IEnumerable<Screen> Screens(ScreenFlag flag)
    {
        // A flag with no bit in the 0 to 29 range yields no screens, so IsCovered and IsEnd then
        // return true.
        for (int i = 0; i < 30; i++)
        {
            long bit = 1L << i;
            if (((long)flag & bit) == 0)
            {
                continue;
            }
            if (!m_Screens.TryGetValue(bit, out var screen))
            {
                m_Screens[bit] = screen = new Screen();
            }
            yield return screen;
        }
    }

    public void WipeIn(WipeType type = WipeType.Default, ScreenFlag flag = ScreenFlag.Default, bool instant = false, bool isPause = false, bool isUseScreenShot = false)
    {
        // WipeType.None is treated as instant.
        Set(true, type, flag, instant || type == WipeType.None);
    }

    public void WipeOut(ScreenFlag flag = ScreenFlag.ALL, bool instant = false)
    {
        Set(false, WipeType.None, flag, instant);
    }

    void Set(bool covered, WipeType type, ScreenFlag flag, bool instant)
    {
        foreach (var screen in Screens(flag))
        {
            // Uncovering an already uncovered screen is skipped and keeps its end time. Covering
            // always restarts the timer: WipeIn at time 3.0 on a covered screen moves its end to
            // 3.5.
            if (screen.covered == covered && covered == false)
            {
                continue;
            }
            screen.covered = covered;
            screen.type = type;
            screen.endTime = instant ? Time.time : Time.time + WipeTime;
        }
    }

    /// <summary>
    /// A screen first seen here starts uncovered, so this returns false for it.
    /// </summary>
    public bool IsCovered(ScreenFlag flag)
    {
        foreach (var screen in Screens(flag))
        {
            if (!screen.covered)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsEnd(ScreenFlag flag = ScreenFlag.ALL)
    {
        foreach (var screen in Screens(flag))
        {
            // endTime starts at 0, so a screen never wiped counts as ended.
            if (Time.time < screen.endTime)
            {
                return false;
            }
        }
        return true;
    }

    public IEnumerator CoWaitForWipeEnd(ScreenFlag flag = ScreenFlag.ALL)
    {
        while (!IsEnd(flag))
        {
            yield return null;
        }
    }
}
