/*
 * Stores the latest character stats and update flags passed to Apply. It lazily creates one
 * MedalView per medal id and keeps it in a dictionary. Repeated Get calls with the same id return
 * the same object, so its unlock and mark flags persist.
 */
using System.Collections.Generic;
using ChaseGame.UserData;
using UnityEngine;

public class CharacterAchievementView : MonoBehaviour
{
    public class MedalView
    {
        public string id;
        public bool IsUnlocked { get; set; }
        public bool IsMarked { get; set; }
    }

    readonly Dictionary<string, MedalView> m_Medals = new Dictionary<string, MedalView>();

    public CharaStats stats { get; private set; }
    public int accessoryCount { get; private set; }
    public bool isWinUpdated { get; private set; }
    public bool isMvpUpdated { get; private set; }
    public bool isKillUpdated { get; private set; }

    public void Apply(CharaStats stats, int accessoryCount, bool isWinUpdated = false, bool isMvpUpdated = false, bool isKillUpdated = false, bool isAccessoryUpdated = false)
    {
        this.stats = stats;
        this.accessoryCount = accessoryCount;
        this.isWinUpdated = isWinUpdated;
        this.isMvpUpdated = isMvpUpdated;
        this.isKillUpdated = isKillUpdated;
    }

    public MedalView Get(string medalId)
    {
        // A null id returns null instead of throwing on the dictionary lookup.
        if (medalId == null)
        {
            return null;
        }
        if (!m_Medals.TryGetValue(medalId, out var view))
        {
            // A new view takes the key as its id.
            m_Medals[medalId] = view = new MedalView { id = medalId };
        }
        return view;
    }
}
