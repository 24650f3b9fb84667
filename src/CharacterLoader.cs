/*
 * Keeps one process-wide instance that CreateInstance makes on demand, replacing its owner on each
 * call. DestroyInstance disposes every model set and forgets the instance, so the next
 * CreateInstance starts fresh. LoadAsync keeps one CharacterModels per slot and reuses it while
 * the key matches and its hito model exists. The callback runs before LoadAsync returns. isReady
 * is always true, so CoWaitForReady ends without yielding.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterLoader
{
    static CharacterLoader s_Instance;

    readonly Dictionary<CharacterSlot, (string key, CharacterModels models)> m_Slots = new Dictionary<CharacterSlot, (string, CharacterModels)>();

    public object owner { get; private set; }
    public bool isReady => true;

    public static CharacterLoader CreateInstance(object owner = null)
    {
        if (s_Instance == null)
        {
            s_Instance = new CharacterLoader();
        }
        s_Instance.owner = owner;
        return s_Instance;
    }

    public static void DestroyInstance()
    {
        if (s_Instance == null)
        {
            return;
        }
        foreach (var slot in s_Instance.m_Slots.Values)
        {
            slot.models.Dispose();
        }
        s_Instance.m_Slots.Clear();
        s_Instance = null;
    }

    public IEnumerator CoWaitForReady()
    {
        while (!isReady)
        {
            yield return null;
        }
    }

    static string Key(int charaId, CharacterModelCustomize c)
    {
        // E.g. character 3 without customize gives "3"; with one it gives "3|" plus nine part ids
        // joined by "|", with null ids as empty text.
        return c == null ? $"{charaId}" : string.Join("|", charaId, c.idHitoHeadAcc, c.idHitoBody, c.idHitoShoes, c.idHitoOthers,
            c.idOniHeadAcc, c.idOniBody, c.idOniShoes, c.idOniOthers, c.idOniWeapon);
    }

    public void LoadAsync(CharacterSlot slot, int charaId, CharacterModelCustomize customize, Action<CharacterModels> onLoaded)
    {
        var key = Key(charaId, customize);
        // A disposed set has a null HitoModel, so it is rebuilt even when the key matches.
        if (!m_Slots.TryGetValue(slot, out var loaded) || loaded.key != key || loaded.models.HitoModel == null)
        {
            loaded = (key, new CharacterModels(charaId));
            m_Slots[slot] = loaded;
        }
        onLoaded?.Invoke(loaded.models);
    }
}
