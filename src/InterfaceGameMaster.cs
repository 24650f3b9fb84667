/*
 * Three network sync contracts. The disposable player-sync input gets an event hub, snapshot
 * collect and apply calls and fixed-update input. The player-sync output sets targets and resets
 * the camera look. The item manager spawns and removes objects by integer index. Snapshots share
 * the NetworkingGameMasterWorldSnapshot type with IOutputNetworkingGameMaster.
 */
using UnityEngine;

/// <summary>
/// ゲームが利用するプレイヤーキャラクタ同士の同期処理
/// </summary>
public interface IInputNetworkingSyncPlayerCharacter : System.IDisposable
{
  void ActionStart(NetworkingEventHub eh);
  /// <summary>
  /// Collect and Collected are separate server calls on the same snapshot type; the client side
  /// gets a single apply call.
  /// </summary>
  void ServerCollectWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);
  void ServerCollectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);
  void OnClientApplyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);
  /// <summary>
  /// Input is given per entry number, while OnPlayerFixedUpdate takes only an isServer flag.
  /// </summary>
  void OnPlayerInputFixedUpdate(int entryNumber, NetworkingPlayerInput input);
  void OnPlayerFixedUpdate(bool isServer);
}

/// <summary>
/// ゲームが利用するプレイヤーキャラクタ同士の同期処理
/// </summary>
public interface IOutputNetworkingSyncPlayerCharacter
{
  void SetTarget(int clientEntryNumber, IBattlePlayerUnit player, IClientDanger clientStatus);
  void OnCameraLookForwardReset(int entryNumber, IWarpPointPlayer.State wppState);
  /// <summary>
  /// This overload names no entry and no warp-point state.
  /// </summary>
  void OnCameraLookForwardReset();
}

/// <summary>
/// バトルアイテムオブジェクトの同期処理
/// </summary>
public interface ISyncBattleItemObjectManager : System.IDisposable
{
  ChaseGame.GameConstants.ItemType ItemType { get; }
  System.Action<int> OnDeactivateObject { get; set; }

  /// <summary>
  /// Item objects are referred to by int index in ActivateObject, DeactivateObject and the
  /// OnDeactivateObject callback.
  /// </summary>
  int GetNextSpawnItemIndex();
  Vector3 CalcSpawnPosition(IBattlePlayerUnit playerUnit);
  void Init();
  void ActivateObject(int itemIndex, Vector3 spawnPosition, Vector3 spawnAngle);
  void DeactivateObject(int itemIndex);
  void DeactivateAllObject();
}
