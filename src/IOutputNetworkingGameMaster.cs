/*
 * Network output for the game master. It holds a player-entity array and passes snapshots on; the
 * server side and the client side each pair a method with a settable Action that takes the same
 * snapshot type. It also has battle-over, result-sync and end callbacks and three log values.
 * Handlers are registered by assigning the Action properties.
 */
using UnityEngine;

/// <summary>
/// ネットワークのためのゲームマスターの出力
/// </summary>
public interface IOutputNetworkingGameMaster
{
  /// <summary>
  /// プレイヤーの位置情報
  /// </summary>
  NetworkingGameMasterWorldSnapshotPlayerEntity[] PlayerEntities { get; }
  //-----------------------------------------------------
  // サーバー
  //-----------------------------------------------------

  /// <summary>
  /// サーバーワールドに記録済みの情報
  /// </summary>
  void ServerCollectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);
  /// <summary>
  /// ↑に対して登録したいイベント
  /// </summary>
  System.Action<NetworkingGameMasterWorldSnapshot> OnServerCollectedWorldSnapshot { set; get; }

  //-----------------------------------------------------
  // クライアント
  //-----------------------------------------------------

  /// <summary>
  /// サーバーから届いたワールドの情報
  /// </summary>
  void ClientApplyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);
  /// <summary>
  /// クライアントはサーバーから伝えられたワールド情報を適用することを伝達
  /// </summary>
  System.Action<NetworkingGameMasterWorldSnapshot> OnClientApplyWorldSnapshot { set; get; }

  /// <summary>
  /// お互い同期して行っていたバトルが終わりになった
  /// </summary>
  System.Action OnBattleIsOver { set; get; }
  /// <summary>
  /// Carries an IResultInfo, the same type that IEventMain.PlayResult accepts.
  /// </summary>
  System.Action<IResultInfo> OnSyncResult { set; get; }
  System.Action OnGameMasterEnd { set; get; }

  /// <summary>
  /// Three LogValue slots for traffic, latency and frame time, each with get and set, named as
  /// declared.
  /// </summary>
  LogValue Trafic { set; get; }
  LogValue Latency { set; get; }
  LogValue FrameTime { set; get; }
}
