/*
 * Caches one PlayableDirector per label, reusing it on later plays, and remembers the last one
 * played for IsPlaying. It also holds spawned model and pet objects by slot index. Terminate stops
 * the current director, destroys every stored model and pet and drops PlayerEvent, while the
 * cached directors stay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using ChaseGame;

// Plays the timeline cut scenes by label; each label is a child director, created on first use.
public class CutSceneMng : MonoBehaviour
{
    private readonly Dictionary<string, PlayableDirector> directors = new Dictionary<string, PlayableDirector>();
    private readonly Dictionary<int, (GameObject model, GameObject pet)> models = new Dictionary<int, (GameObject, GameObject)>();
    private PlayableDirector current;

    // Raised by the timeline for an actor slot: (slot, flag, event name).
    public Action<int, bool, string> PlayerEvent { get; set; }

    /// <summary>
    /// Character 7 as Role.Oni gives "GameStart2nd_Oni_007".
    /// </summary>
    public static string GetStart2ndLabel(int charaId, GameConstants.Role role) => $"GameStart2nd_{role}_{charaId:000}";
    public static string GetRoleChangeLabel(int charaId, GameConstants.Role role) => $"RoleChange_{role}_{charaId:000}";

    public void Init()
    {
        current = null;
    }

    public PlayableDirector Play(string label) => Play(label, transform);

    public PlayableDirector Play(string label, Transform parent)
    {
        // Unity's == treats a destroyed director as null, so it is replaced; the parent only
        // matters when one is created.
        if (!directors.TryGetValue(label, out var director) || director == null)
        {
            var go = new GameObject(label);
            go.transform.SetParent(parent, false);
            director = go.AddComponent<PlayableDirector>();
            directors[label] = director;
        }
        current = director;
        director.Play();
        return director;
    }

    /// <summary>
    /// A director whose time has reached its duration counts as finished even if still in the
    /// playing state.
    /// </summary>
    public bool IsPlaying() => current != null && current.state == PlayState.Playing && current.time < current.duration;

    public void ChangeModel(GameObject model, GameObject pet, int index) => models[index] = (model, pet);

    public void DestroyModel(int index)
    {
        if (!models.TryGetValue(index, out var m)) return;
        if (m.model != null) Destroy(m.model);
        if (m.pet != null) Destroy(m.pet);
        models.Remove(index);
    }

    public void Terminate()
    {
        current?.Stop();
        current = null;
        // Keys are copied first because DestroyModel removes entries.
        foreach (var index in new List<int>(models.Keys)) DestroyModel(index);
        PlayerEvent = null;
    }
}
