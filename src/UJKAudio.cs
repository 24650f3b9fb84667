/*
 * Keeps audio state as static bookkeeping: a set of loaded labels, a table of one-shot sounds by
 * id, and the current BGM and sub BGM labels. Nothing here drives an audio source. Load and Unload
 * wrappers build labels from a kind or chara id with a prefix such as SFX:, VOX: or BATTLEVOX:.
 * Each play call hands out a new id that counts as playing for SoundLength seconds of Time.time,
 * and the Stop calls remove entries. Unloading a label first stops the one-shots under it, and the
 * BGM if it carries that label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestModeSkeleton;
using UnityEngine;

public class UJKAudio : SingletonBehaviour<UJKAudio>
{
    public enum SfxKind { Bgm_Demo, Battle, Tutorial, FACEVOICE_ALL }
    public enum SLOT { NONE, MAIN, Battle, PLAYER1, SLOT1, SLOT_1 = SLOT1, VOICE_ACTOR, VOICE_FOR_PRIVATE, VOICE_VS, Character1, Character2, Character3, Character4, Character5, Character6 }
    public enum CharaType { MAIN, Hito, Oni, Hunter, Hunted, Chaser, SURVIVOR, CLOSER, CAKE, CHOCO, UTAU, SYOKO }
    public enum CharaVoiceID { GACYA1 }
    public enum SystemType { MALE, FEMALE }
    public enum SubBgm { CursedSadako }
    public enum BattleBgmType { IntroH, IntroO, BattleH, BattleO, BattleHDanger, EscapeH, EscapeO, MyHunter, MyHunted, Final, SwitchBattle, Goal_Win, Goal_Lose, Win, Lose, Draw }

    /// <summary>
    /// Maps every BattleBgmType to a label. The constructor fills all 16 keys from 14 strings.
    /// </summary>
    public class BattleBgmParameter
    {
        public readonly Dictionary<BattleBgmType, string> labels = new Dictionary<BattleBgmType, string>();

        public BattleBgmParameter(string introH, string introO, string battleH, string battleO, string battleHDanger, string goalWinH, string goalLoseO,
            string final, string switchBattle, string goalWin, string goalLose, string win, string lose, string draw)
        {
            labels[BattleBgmType.IntroH] = introH;
            labels[BattleBgmType.IntroO] = introO;
            labels[BattleBgmType.BattleH] = battleH;
            labels[BattleBgmType.BattleO] = battleO;
            labels[BattleBgmType.BattleHDanger] = battleHDanger;
            // The Escape entries take the goalWinH and goalLoseO arguments.
            labels[BattleBgmType.EscapeH] = goalWinH;
            labels[BattleBgmType.EscapeO] = goalLoseO;
            // MyHunter and MyHunted reuse the battleH and battleO labels, so Values holds
            // duplicates. Loading adds each label to the set once, and the second Unload of a
            // duplicate finds nothing left to remove.
            labels[BattleBgmType.MyHunter] = battleH;
            labels[BattleBgmType.MyHunted] = battleO;
            labels[BattleBgmType.Final] = final;
            labels[BattleBgmType.SwitchBattle] = switchBattle;
            labels[BattleBgmType.Goal_Win] = goalWin;
            labels[BattleBgmType.Goal_Lose] = goalLose;
            labels[BattleBgmType.Win] = win;
            labels[BattleBgmType.Lose] = lose;
            labels[BattleBgmType.Draw] = draw;
        }
    }

    /// <summary>
    /// One entry in s_Playing: the label, which StopLabel and StopAllVox match against, and the
    /// Time.time at which it stops counting as playing.
    /// </summary>
    class Voice
    {
        public string label;
        public float endTime;
    }

    /// <summary>
    /// Seconds each one-shot counts as playing, whatever its label.
    /// </summary>
    public const float SoundLength = 1f;

    /// <summary>
    /// Loaded labels. Because this is a set, loading a label twice keeps one entry and one Unload
    /// removes it.
    /// </summary>
    static readonly HashSet<string> s_Loaded = new HashSet<string>();
    /// <summary>
    /// One-shots by id. Entries stay past endTime until a Stop call removes them, so IsPlaying
    /// compares the time instead.
    /// </summary>
    static readonly Dictionary<int, Voice> s_Playing = new Dictionary<int, Voice>();
    /// <summary>
    /// Pre-incremented, so the first id handed out is 1.
    /// </summary>
    static int s_NextId;
    static BattleBgmParameter s_BattleBgm;

    /// <summary>
    /// A percentage from 0 to 100. SetVolume is its only writer.
    /// </summary>
    public static int Volume { get; private set; } = 100;
    public static string CurrentBgm { get; private set; }
    public static string CurrentSubBgm { get; private set; }
    /// <summary>
    /// Each subscriber can veto a label in PlayBgm by returning false.
    /// </summary>
    public static event Func<string, bool> BgmPlayCheck;

    static void Load(string label, Action onLoaded)
    {
        // The callback runs synchronously, after the label is already in the set.
        s_Loaded.Add(label);
        onLoaded?.Invoke();
    }

    static void Unload(string label, Action onUnloaded = null)
    {
        // Stopping first removes the one-shots under this label and clears CurrentBgm if it holds
        // this label.
        StopLabel(label);
        s_Loaded.Remove(label);
        onUnloaded?.Invoke();
    }

    public static bool IsLoaded(string label) => s_Loaded.Contains(label);

    public static void SetVolumeViaTestModeValue(bool inAttractMode)
    {
        // Both test-mode values are passed with max 100, so they act as percentages clamped to
        // 0..100.
        if (inAttractMode)
        {
            SetVolume((int)CabinetManager.Sound.Data.SoundVolumeInAttractMode, 100);
        }
        else
        {
            SetVolume((int)CabinetManager.Sound.Data.SoundVolume, 100);
        }
    }

    public static void SetVolume(int volume, int max)
    {
        // Scales to a percentage with integer division, then clamps. Volume 7 of max 10 gives 70,
        // 1 of 3 gives 33, and 15 of 10 gives 100. Any max of 0 or less gives 0.
        Volume = max <= 0 ? 0 : Mathf.Clamp(volume * 100 / max, 0, 100);
    }

    /// <summary>
    /// A label is the prefix plus the enum name, e.g. SFX:Battle.
    /// </summary>
    public static void LoadSfx(SfxKind kind, Action onLoaded = null) => Load("SFX:" + kind, onLoaded);
    public static void UnloadSfx(SfxKind kind, Action onUnloaded = null) => Unload("SFX:" + kind, onUnloaded);
    public static void LoadBgm(string label, Action onLoaded) => Load(label, onLoaded);
    public static void UnloadBgm(string label) => Unload(label);
    public static void LoadVoxLabel(string label, Action onLoaded = null) => Load(label, onLoaded);
    public static void UnloadVoxLabel(string label, Action onUnloaded = null) => Unload(label, onUnloaded);
    public static void LoadVox(int charaId, Action onLoaded) => Load("VOX:" + charaId, onLoaded);
    public static void UnloadVox(int charaId) => Unload("VOX:" + charaId);
    public static void LoadBattleVox(int charaId, Action onLoaded) => Load("BATTLEVOX:" + charaId, onLoaded);

    public static void UnloadVoxBattleAll()
    {
        // ToList copies the matches first, because Unload removes items from the set being
        // searched and a HashSet cannot change while it is enumerated.
        foreach (var label in s_Loaded.Where(l => l.StartsWith("BATTLEVOX:")).ToList())
        {
            Unload(label);
        }
    }

    public static void LoadBattleBgm(BattleBgmParameter parameter, Action onLoaded)
    {
        // Replaces any earlier set. UnloadBattleBgm only unloads the newest set, so labels from an
        // earlier set stay in s_Loaded.
        s_BattleBgm = parameter;
        foreach (var label in parameter.labels.Values)
        {
            s_Loaded.Add(label);
        }
        onLoaded?.Invoke();
    }

    public static void UnloadBattleBgm()
    {
        if (s_BattleBgm == null)
        {
            return;
        }
        // Clears CurrentBgm whatever label it holds, before each label is unloaded.
        StopBattleBgm();
        foreach (var label in s_BattleBgm.labels.Values)
        {
            Unload(label);
        }
        // Nulling the set makes a repeat call return at the guard.
        s_BattleBgm = null;
    }

    public static void UnloadAll(Action onUnloaded)
    {
        // Clears the one-shots, CurrentBgm and CurrentSubBgm before forgetting every loaded label.
        StopAll(-1);
        s_Loaded.Clear();
        s_BattleBgm = null;
        onUnloaded?.Invoke();
    }

    public static void PlayBgm(string label, float fadeTime = -1)
    {
        // Any calls the subscribers in order and stops at the first one that returns false,
        // leaving CurrentBgm unchanged. With no subscribers the label plays. The label does not
        // have to be loaded.
        if (BgmPlayCheck != null && BgmPlayCheck.GetInvocationList().Any(c => !((Func<string, bool>)c)(label)))
        {
            return;
        }
        CurrentBgm = label;
    }

    public static void StopBgm(string label, float fadeTime = -1)
    {
        // Only a matching label is cleared. A different current BGM is left alone.
        if (CurrentBgm == label)
        {
            CurrentBgm = null;
        }
    }

    public static void PlayMenuBgm(string label, Action onPlay = null)
    {
        // Skips loading and replaying when this label is already current.
        if (CurrentBgm != label)
        {
            Load(label, null);
            PlayBgm(label);
        }
        // Runs even when the label was already current or a BgmPlayCheck subscriber vetoed it.
        onPlay?.Invoke();
    }

    /// <summary>
    /// Clears whatever BGM is current, menu or battle alike.
    /// </summary>
    public static void StopMenuBgm() => CurrentBgm = null;

    public static void PlayBattleBgm(BattleBgmType type)
    {
        // Does nothing until LoadBattleBgm has registered a set.
        if (s_BattleBgm != null && s_BattleBgm.labels.TryGetValue(type, out var label))
        {
            PlayBgm(label);
        }
    }

    public static void StopBattleBgm(float fadeTime = -1) => CurrentBgm = null;
    /// <summary>
    /// Stores the enum name, e.g. CursedSadako. It bypasses both BgmPlayCheck and the loaded set.
    /// </summary>
    public static void PlayBattleSubBgm(SubBgm bgm) => CurrentSubBgm = bgm.ToString();
    public static void StopBattleSubBgm() => CurrentSubBgm = null;

    static int PlayOneShot(string label)
    {
        // Ids only grow, so a stopped id is not handed out again.
        var id = ++s_NextId;
        s_Playing[id] = new Voice { label = label, endTime = Time.time + SoundLength };
        return id;
    }

    public static int PlaySfx(string label) => PlayOneShot(label);
    public static int PlayVox(string label) => PlayOneShot(label);
    public static int PlaySysVox(string label) => PlayOneShot(label);
    /// <summary>
    /// Puts the enum name in front of the label, e.g. FEMALE_ followed by the label.
    /// </summary>
    public static int PlaySysVox(SystemType type, string label) => PlayOneShot($"{type}_{label}");

    public static int PlayCharaVox(SLOT slot, int charaId, CharaType type, string voiceId, int delay = 0)
    {
        // charaId is padded to at least three digits: charaId 7, type Oni and voiceId GACYA1 give
        // VOX_007_Oni_GACYA1.
        return PlayOneShot($"VOX_{charaId:D3}_{type}_{voiceId}");
    }

    public static int PlayCharaVox(SLOT slot, int charaId, string voiceId, int delay = 0)
    {
        return PlayOneShot($"VOX_{charaId:D3}_{voiceId}");
    }

    /// <summary>
    /// Returns false for unknown, stopped or expired ids.
    /// </summary>
    public static bool IsPlaying(int id) => s_Playing.TryGetValue(id, out var voice) && Time.time < voice.endTime;

    public static void Stop(int id, float fadeTime = -1) => s_Playing.Remove(id);

    public static void StopLabel(string label, float fadeTime = -1)
    {
        // Ids are gathered into a list first, because the dictionary cannot change while it is
        // enumerated. Afterwards the BGM is also cleared if it carries this label.
        foreach (var id in s_Playing.Where(p => p.Value.label == label).Select(p => p.Key).ToList())
        {
            s_Playing.Remove(id);
        }
        StopBgm(label);
    }

    public static void StopAllVox(float fadeTime = -1)
    {
        // Matches any label starting with VOX, so it catches PlayCharaVox labels. PlaySysVox
        // labels built from SystemType start with MALE or FEMALE and never match. CurrentBgm is
        // not touched.
        foreach (var id in s_Playing.Where(p => p.Value.label.StartsWith("VOX")).Select(p => p.Key).ToList())
        {
            s_Playing.Remove(id);
        }
    }

    public static void StopAll(float fadeTime)
    {
        s_Playing.Clear();
        CurrentBgm = null;
        CurrentSubBgm = null;
    }

    public static int Play3DSfx(string label, GameObject source) => PlayOneShot(label);

    /// <summary>
    /// Instance forwarders to the static methods, for callers that hold the singleton.
    /// </summary>
    public int playSfx(string label) => PlaySfx(label);

    public int play3DSfx(string label, GameObject source) => Play3DSfx(label, source);
}
