/*
 * UI record of one player: read-only identity and display fields, plus setters for character,
 * name, title and both skill names. The title is set by an int id but read as a ShogoParam.
 * Disposable, so its owner disposes it.
 */
using System;
using ChaseGame;
using UnityEngine;

public interface IBattlePlayerForUI : IDisposable
{
    int EntryNumber { get; }
    int UIId { get; }
    int CharacterId { get; }
    string PlayerName { get; }
    ShogoParam PlayerTitle { get; }
    string Skill1 { get; }
    string Skill2 { get; }
    Transform Transform { get; }
    void SetCharacterId(int id);
    void SetPlayerName(string pn);
    void SetPlayerTitle(int titleID);
    void SetSkill(string skill1Name, string skill2Name);
}
