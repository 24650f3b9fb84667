/*
 * Serves as a shared set of delegate slots between game logic and the battle UI, holding one
 * UIFrame. Each event is a public get/set Action property, so assigning replaces earlier handlers
 * while += chains them. Invoking a slot that nobody set throws unless the caller uses ?. on it.
 * The class invokes only FinalizeVoid itself, from Dispose, and GetPlayerInfoId is the one call it
 * passes on to the UIFrame.
 */
using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;
using GameConstants = ChaseGame.GameConstants;

public class GameUIEventMlapi : IGameUIEvent, IDisposable
{
    private UIFrame uIFrame;

    public GameUIEventMlapi(UIFrame uif)
    {
        uIFrame = uif;
    }
    public void Dispose()
    {
        // FinalizeVoid runs before the frame is dropped, so its handlers can still call
        // GetPlayerInfoId; after Dispose that method throws because uIFrame is null.
        FinalizeVoid?.Invoke();
        uIFrame = null;
    }

    public int GetPlayerInfoId(int playerId)
    {
        // Passes the id straight to the frame's GetsortID without checking it.
        return uIFrame.GetsortID(playerId);
    }
    
    /// <summary>
    /// １フレーム目に呼ぶ。配信用
    /// </summary>
    public Action InitializeVoid { get; set; }

    /// <summary>
    /// Dispose invokes this through ?., so leaving it unset is allowed.
    /// </summary>
    public Action FinalizeVoid { get; set; }

    public Action<int, int, int, string, ShogoParam, GameConstants.Role, int> InitializeCharacters { get; set; }

    public Action<int> InitializeMyCharacter { get; set; }

    public Action<int, int, string, string, string, string, List<int>, List<int>> InitializeMyPlayerDetail { get; set; }

    public Action OnUiEnter { get; set; }

    /// <summary>
    /// ロール変更処理が始まる時に呼ぶ
    /// </summary>
    public Action<GameConstants.Role> OnChangeRoleStart { get; set; }

    public Action<GameConstants.Role, int> OnChangeRole { get; set; }

    /// <summary>
    /// 変身完了を受けて各プレイヤーの出現エフェクトを再生
    /// </summary>
    public Action<GameConstants.Role> OnChangeRoleEnd { get; set; }

    /// <summary>
    /// 変身終了演出が完全に終わるタイミング
    /// </summary>
    public Action<GameConstants.Role> OnChangeRoleFinished { get; set; }

    public Action<int> OnTimerChange { get; set; }

    public Action<int, int> OnScoreChange { get; set; }

    public Action<int, int> OnScoreChangePlayer { get; set; }

    public Action<int, int> OnKeyPowerChangePlayer { get; set; }

    public Action<int> OnSkillActivate { get; set; }

    public Action<int, string, int, bool, bool, int> PlaySkillCutIn { get; set; }

    public Action<GameConstants.Skill> OnSkillChange { get; set; }

    public Action<bool, bool> SetSkillEnable { get; set; }

    public Action<bool, bool> SetSkillEnough { get; set; }

    /// <summary>
    /// skillGauge, memberSkillGauge
    /// </summary>
    public Action<float, float> SetSkillGauge { get; set; }

    public Action<GameConstants.Role> OnFeverEnable { get; set; }

    public Action OnFeverTimeStart { get; set; }

    public Action OnFeverTimeEnd { get; set; }

    public Action<int> PlayCheckPointBalloon { get; set; }

    // 同期側からチャージポイントの個数が変更されたとき.
    public Action<int, int> OnCheckPointChanged { get; set; }

    // 個数固定チャージポイントの点灯状態が変更されたとき.
    public Action<int, bool, int> OnCheckPointStatusChanged { get; set; }

    public Action<int> OnDown { get; set; }

    public Action<int, string, int> OnGekihaOwn { get; set; }

    public Action<bool, int, int, string, int, int, string, int> OnGekihaOther { get; set; }

    public Action<int, int, int> OnDownPlayer { get; set; }

    public Action<int> OnResetDownPlayer { get; set; }

    public Action<int, int> OnChatReceived { get; set; }

    public Action<int, List<UnityEngine.Sprite>> OnBuffChange { get; set; }

    public Action OnGameStartReady { get; set; }

    public Action OnGameStartGo { get; set; }

    public Action OnIntoOverTime { get; set; }

    public Action<GameConstants.Role> OnFailedOverTime { get; set; }

    public Action OnIntoSuddenDeath { get; set; }

    /// <summary>
    /// ロール交替開始前の初期化
    /// </summary>
    public Action<GameConstants.Role> OnRoleChangeStartReady { get; set; }

    /// <summary>
    /// ロール交替開始でGO
    /// </summary>
    public Action<GameConstants.Role> OnRoleChangeStartGo { get; set; }

    public Action<string> PlayStageName { get; set; }

    public Action<GameConstants.WINTYPE> OnGoalCutScene { get; set; }

    public Action<GameConstants.WINTYPE, GameConstants.SETTLETYPE> OnGameEnd { get; set; }

    public Action<float, Vector3> InitStageStatus { get; set; }

    public Action<Transform> InitChargePointMiniMap { get; set; }

    public Action<int, bool> SetChargePointMiniMapMode { get; set; }

    public Action<Transform, bool, bool, int> InitPlayerMiniMap { get; set; }

    public Action<int, bool> SetPlayerMiniMapIconVisible { get; set; }

    public Action<int, Transform, Transform> SetPlayerPositionMiniMap { get; set; }

    public Action<bool> OnRecoveryEnable { get; set; }
    public Action OnRecoveryStart { get; set; }
    public Action<float> OnRecoveryProgress { get; set; }
    public Action<int> OnRecoveryEnd { get; set; }
    public Action<int, int> OnRecoveryPlayer { get; set; }

    public Action<int, int> OnSpeedShoesChange { get; set; }
    public Action<bool, bool, bool, bool> OnEnemyAlert { get; set; }
    public Action<bool> OnTargetNear { get; set; }
    public Action<bool> OnDanger { get; set; }

    public Action OnStartSadakoEffect { get; set; }
    public Action OnEndSadakoEffect { get; set; }
    public Action<float> SetSadakoEffectAlpha { get; set; }

    public Action<GameConstants.SkillType> OnStartInfoPressButton { get; set; }
    public Action<GameConstants.SkillType> OnEndInfoPressButton { get; set; }

    public Action<int, int> OnPlayerGetItem { get; set; }

    public Action<int, float, ISakasamaDataStore.RULE_STATUS> OnChangeSakasamaRuleStatus { get; set; }

    public Action<int, GameConstants.Role, SpecialEffect, string> OnPlayerSpecialEffect { get; set; }
}
