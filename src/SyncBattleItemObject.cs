/*
 * Coordinates item objects over the network by routing each activation and removal through a
 * server-to-all-clients stream. Init finds the event hub and the item managers among its children,
 * initialises each manager and forwards its expiry callback to Deactivate. Activate and Deactivate
 * only serialise a command and send it; objects change state when ReceiveServerData decodes that
 * command and calls the matching manager. Changes to the disconnect, death or base-destruction
 * phases clear every manager's objects locally, and Dispose unhooks the phase handler.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;
using MLAPI.Serialization.Pooled;
using System.IO;

/// <summary>
/// オンライン対戦のアイテムオブジェ管理
/// </summary>
public class SyncBattleItemObject : MonoBehaviour, ISyncBattleItemObject
{
    /// <summary>アイテムのオブジェを管理するリスト</summary>
    List<ISyncBattleItemObjectManager> itemObjectManagers = default;
    /// <summary>ゲームメインのデータストア群</summary>
    IGameMainDataStores gameMainDataStores = default;
    /// <summary>イベントハブ</summary>
    NetworkingEventHub eventHub = default;
    /// <summary>制御用イベントハブ</summary>
    NetworkingModulesControlEvent netControlEvent = default;
    /// <summary>イベントハブを取得できているか</summary>
    bool isGetEventHub = default;

    /// <summary>初期化</summary>
    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        eventHub = FindObjectOfType<NetworkingEventHub>();
        if (eventHub != null)
        {
            netControlEvent = eventHub.NetworkingModulesControlEventHub;
            NetworkingModulesPresenterEvent presenter = eventHub.NetworkingModulesPresenterEventHub;
            presenter.OnClientRecvStream += ReceiveServerData;
            // This flag records that the stream handler was added, so OnDisable removes it only in
            // that case.
            isGetEventHub = true;
        }

        //アイテムマネージャー取得
        itemObjectManagers = new List<ISyncBattleItemObjectManager>();
        var managers = GetComponentsInChildren<ISyncBattleItemObjectManager>();
        foreach (var manager in managers)
        {
            itemObjectManagers.Add(manager);
        }
        foreach (var mng in itemObjectManagers)
        {
            mng.Init();
            // Each lambda captures its own manager, so an expiry reports that manager's item type
            // together with the slot index.
            mng.OnDeactivateObject += (int index) => Deactivate(mng.ItemType, index);
        }

        var phaseStore = gameMainDataStores.PhaseStore;
        phaseStore.OnChange += OnChangePhase;
    }

    /// <summary>破棄</summary>
    public void Dispose()
    {
        var phaseStore = gameMainDataStores.PhaseStore;
        phaseStore.OnChange -= OnChangePhase;

        foreach (var mng in itemObjectManagers)
        {
            mng.DeactivateAllObject();
            mng.Dispose();
        }
        gameMainDataStores = null;
    }

    /// <summary>OnDisable</summary>
    void OnDisable()
    {
        if (isGetEventHub)
        {
            NetworkingModulesPresenterEvent presenter = eventHub.NetworkingModulesPresenterEventHub;
            presenter.OnClientRecvStream -= ReceiveServerData;
        }
    }

    /// <summary>アイテムオブジェをアクティブにする</summary>
    public void Activate(int actEntryNum, GameConstants.ItemType itemType)
    {
        ISyncBattleItemObjectManager itemObjectManager = GetManager(itemType);
        // The slot and the pose are decided here from the acting player's rigidbody, so every
        // receiver activates the same slot at the same position and angle.
        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(actEntryNum);
        Vector3 spawnPosition = itemObjectManager.CalcSpawnPosition(playerUnit);
        int index = itemObjectManager.GetNextSpawnItemIndex();

        using (var data = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(data))
            {
                // The fields are written in the order type, index, entry number, position, angles;
                // receiveActivateItemObject reads them in the same order, so both sides must
                // change together.
                writer.WriteInt32((int)itemType);
                writer.WriteInt32(index);
                writer.WriteInt32(actEntryNum);
                writer.WriteVector3(spawnPosition);
                writer.WriteVector3(playerUnit.Rigidbody.transform.eulerAngles);
            }
            // The command is sent after the writer's using block has ended and before the buffer's
            // own using returns it to the pool.
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.ActivateItemObject, data);
        }
    }

    /// <summary>アイテムオブジェを削除する</summary>
    public void Deactivate(GameConstants.ItemType itemType, int index)
    {
        //serverからを呼ぶ場合は、絶対にイベントを出さないといけない
        using (var data = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(data))
            {
                // Only the type and the index are sent, and receiveDectivateItemObject reads
                // exactly these two.
                writer.WriteInt32((int)itemType);
                writer.WriteInt32(index);
            }
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.DeactivateItemObject, data);
        }
    }

    /// <summary>
    /// ネットワークからデータを受け取る
    /// </summary>
    void ReceiveServerData(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        // Any other command on the shared stream is ignored here.
        switch (command)
        {
            case NetworkingModulesControlEvent.ServerSendStreamCommand.ActivateItemObject:
                receiveActivateItemObject(stream);
                break;
            case NetworkingModulesControlEvent.ServerSendStreamCommand.DeactivateItemObject:
                receiveDectivateItemObject(stream);
                break;
        }
    }

    /// <summary>
    /// アイテム発動の受け取り
    /// </summary>
    void receiveActivateItemObject(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            int itemType = reader.ReadInt32();
            int itemIndex = reader.ReadInt32();
            // The entry number is read to keep the stream position in step, but it is not used on
            // the receiving side.
            int entryNum = reader.ReadInt32();
            Vector3 spawnPosition = reader.ReadVector3();
            Vector3 spawnAngle = reader.ReadVector3();

            ISyncBattleItemObjectManager itemObjectManager = GetManager((GameConstants.ItemType)itemType);
            itemObjectManager.ActivateObject(itemIndex, spawnPosition, spawnAngle);
        }
    }

    /// <summary>
    /// アイテム削除の受け取り
    /// </summary>
    void receiveDectivateItemObject(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            int itemType = reader.ReadInt32();
            int itemIndex = reader.ReadInt32();

            ISyncBattleItemObjectManager itemObjectManager = GetManager((GameConstants.ItemType)itemType);
            itemObjectManager.DeactivateObject(itemIndex);
        }
    }

    /// <summary>
    /// マネージャーを取得する
    /// </summary>
    ISyncBattleItemObjectManager GetManager(GameConstants.ItemType itemType)
    {
        // Returns the first child manager whose ItemType matches; a second manager of the same
        // type would never be reached.
        var itemObjectManager = itemObjectManagers.FirstOrDefault(x => x.ItemType == itemType);
        return itemObjectManager;
    }

    /// <summary>
    /// フェーズの切り替え時
    /// </summary>
    void OnChangePhase(GameMainPhaseDefine.Phase prePhase, GameMainPhaseDefine.Phase nextPhase)
    {
        // These three phases clear every item object locally on each peer without sending any
        // stream command.
        switch (nextPhase)
        {
            case GameMainPhaseDefine.Phase.DisConnectReady:
            case GameMainPhaseDefine.Phase.PhaseDeath2:
            case GameMainPhaseDefine.Phase.DestoryBase:
                foreach (var mng in itemObjectManagers)
                {
                    mng.DeactivateAllObject();
                }
                break;
        }
    }
}
