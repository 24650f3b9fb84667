/*
 * Callbacks through which the battle drives the game UI. They cover setup, role changes in start,
 * change, end and finished steps, and the timer, score, key power and skills. They also cover
 * check points, downs and kills, chat, phase banners, the game end, the minimap, danger and
 * special effects. Each is a settable delegate property, so plain assignment replaces any earlier
 * handler; += keeps several. GetPlayerInfoId maps a player id to an int, and Dispose ends use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IGameUIEvent
{
    void Dispose();
    int GetPlayerInfoId(int playerId);
    Action InitializeVoid { get; set; }
    /// <summary>
    /// The string and ShogoParam match the types IBattlePlayerForUI uses for PlayerName and
    /// PlayerTitle.
    /// </summary>
    Action<int, int, int, string, ShogoParam, GameConstants.Role, int> InitializeCharacters { get; set; }
    Action<int> InitializeMyCharacter { get; set; }
    /// <summary>
    /// Eight positional arguments (two ints, four strings, two int lists), so handlers depend on
    /// this exact order.
    /// </summary>
    Action<int, int, string, string, string, string, List<int>, List<int>> InitializeMyPlayerDetail { get; set; }
    Action OnUiEnter { get; set; }
    Action<GameConstants.Role> OnChangeRoleStart { get; set; }
    /// <summary>
    /// Of the four role-change steps, only this one also carries an int.
    /// </summary>
    Action<GameConstants.Role, int> OnChangeRole { get; set; }
    Action<GameConstants.Role> OnChangeRoleEnd { get; set; }
    Action<GameConstants.Role> OnChangeRoleFinished { get; set; }
    Action<int> OnTimerChange { get; set; }
    Action<int, int> OnScoreChange { get; set; }
    Action<int, int> OnKeyPowerChangePlayer { get; set; }
    Action<int> OnSkillActivate { get; set; }
    Action<int, string, int, bool, bool, int> PlaySkillCutIn { get; set; }
    Action<GameConstants.Skill> OnSkillChange { get; set; }
    Action<bool, bool> SetSkillEnable { get; set; }
    Action<bool, bool> SetSkillEnough { get; set; }
    Action<float, float> SetSkillGauge { get; set; }
    Action<GameConstants.Role> OnFeverEnable { get; set; }
    Action<int> PlayCheckPointBalloon { get; set; }
    Action<int, int> OnCheckPointChanged { get; set; }
    Action<int> OnDown { get; set; }
    Action<int, string, int> OnGekihaOwn { get; set; }
    /// <summary>
    /// Eight positional arguments of bools, ints and strings; unlike OnGekihaOwn it leads with a
    /// bool.
    /// </summary>
    Action<bool, int, int, string, int, int, string, int> OnGekihaOther { get; set; }
    Action<int, int, int> OnDownPlayer { get; set; }
    Action<int> OnResetDownPlayer { get; set; }
    Action<int, int> OnChatReceived { get; set; }
    Action OnGameStartReady { get; set; }
    Action OnGameStartGo { get; set; }
    Action OnIntoOverTime { get; set; }
    Action<GameConstants.Role> OnFailedOverTime { get; set; }
    Action OnIntoSuddenDeath { get; set; }
    Action<GameConstants.Role> OnRoleChangeStartReady { get; set; }
    Action<GameConstants.Role> OnRoleChangeStartGo { get; set; }
    Action<string> PlayStageName { get; set; }
    Action<GameConstants.WINTYPE> OnGoalCutScene { get; set; }
    Action<GameConstants.WINTYPE, GameConstants.SETTLETYPE> OnGameEnd { get; set; }
    Action<float, Vector3> InitStageStatus { get; set; }
    Action<Transform> InitChargePointMiniMap { get; set; }
    /// <summary>
    /// Takes a transform, two flags and an int per player, while SetPlayerPositionMiniMap passes an
    /// int and two transforms.
    /// </summary>
    Action<Transform, bool, bool, int> InitPlayerMiniMap { get; set; }
    Action<int, bool> SetPlayerMiniMapIconVisible { get; set; }
    Action<int, Transform, Transform> SetPlayerPositionMiniMap { get; set; }
    /// <summary>
    /// OnTargetNear and OnDanger have the same Action&lt;bool&gt; shape as IClientDanger's
    /// OnTargetNear and OnClientDanger, so those can be forwarded directly.
    /// </summary>
    Action<bool> OnTargetNear { get; set; }
    Action<bool> OnDanger { get; set; }
    Action OnStartSadakoEffect { get; set; }
    Action OnEndSadakoEffect { get; set; }
    Action<float> SetSadakoEffectAlpha { get; set; }
    Action<GameConstants.SkillType> OnStartInfoPressButton { get; set; }
    Action<GameConstants.SkillType> OnEndInfoPressButton { get; set; }
    Action<int, int> OnPlayerGetItem { get; set; }
    Action<int, float, ISakasamaDataStore.RULE_STATUS> OnChangeSakasamaRuleStatus { get; set; }
    Action<int, GameConstants.Role, SpecialEffect, string> OnPlayerSpecialEffect { get; set; }
}
