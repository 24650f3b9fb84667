/*
 * Keeps a fixed pool of six land mine objects and six matching blast objects, creates them hidden
 * on enable, and places or detonates them through network messages. Activate picks the next slot
 * in turn, detonates the actor's earlier mine and broadcasts the placement with
 * ServerSendAllClientsStream. ReceiveLandMineData, hooked up by Init, applies placement and blast
 * messages to the local objects. Init must find a NetworkingEventHub in the scene before any send,
 * because sends go through the control event it stores. Each mine's trigger, attack and stay
 * events are raised again through this store's own events.
 */
using UnityEngine;
using MLAPI.Serialization.Pooled;
using System.IO;
using System.Linq;

public class WaterMelonLandMineDataStore : MonoBehaviour, IWaterMelonLandMineDataStore
{
    [SerializeField]
    WaterMelonLandMine waterMelonLandMinePrefab;
    [SerializeField]
    WaterMelonLandMineBlast waterMelonLandMineBlastPrefab;

    /// <summary>
    /// Exposes the blast objects as skill effect areas; the array is created in OnEnable.
    /// </summary>
    public ISkillEffectArea[] SkillEffectAreas => waterMelonLandMineBlasts;

    /// <summary>
    /// Slot counter that is incremented before use, so the first mine goes to slot 1, then slots 2
    /// to 5, then slot 0.
    /// </summary>
    private int effectIndex = 0;
    /// <summary>
    /// Pool size. Mines and blasts share the index, so mine i always pairs with blast i.
    /// </summary>
    private const int countMax = 6;

    private WaterMelonLandMine[] waterMelonLandMines;

    private WaterMelonLandMineBlast[] waterMelonLandMineBlasts;

    public System.Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
    public System.Action<IWaterMelonLandMine> OnAttacked { get; set; }

    public System.Action<IWaterMelonLandMine, Collider> OnStay { get; set; }

    private float[] pbEffectTable;

    private bool isGetEventHub;
    private NetworkingEventHub eventHub;
    private NetworkingModulesControlEvent netControlEvent;
    private IGameMainDataStores gameMainDataStores;

    private void OnEnable()
    {
        // The arrays are rebuilt and new objects are instantiated on each enable.
        waterMelonLandMines = new WaterMelonLandMine[countMax];
        waterMelonLandMineBlasts = new WaterMelonLandMineBlast[waterMelonLandMines.Length];

        var skillinfo = MasterDataManager.GetInstance().SkillData.param.FirstOrDefault(x => x.skillID == (int)CharacterConst.SkillID.LandMine);
        pbEffectTable = skillinfo.effectLevel2;

        for (int i = 0; i < waterMelonLandMines.Length; i++)
        {
            var landmine = Instantiate(waterMelonLandMinePrefab, transform);
            waterMelonLandMines[i] = landmine;
            // Each new mine is deactivated at once, so the pool starts with no active mine.
            DeactivateLandMineObj(i);

            // Forwarded through the interface properties, so the store's subscribers get the mine
            // that fired and the collider.
            landmine.OnTriggerEnteredPlayer += (IWaterMelonLandMine lm, Collider col) =>
            {
                ((IWaterMelonLandMineDataStore)this).OnTriggerEnteredPlayer?.Invoke(lm, col);
            };
            landmine.OnTriggerAttacked += (IWaterMelonLandMine lm) =>
            {
                ((IWaterMelonLandMineDataStore)this).OnAttacked?.Invoke(lm);
            };
            landmine.OnStay += (IWaterMelonLandMine lm, Collider col) =>
            {
                ((IWaterMelonLandMineDataStore)this).OnStay?.Invoke(lm, col);
            };

            var blast = Instantiate(waterMelonLandMineBlastPrefab, transform);
            waterMelonLandMineBlasts[i] = blast;
            DeactivateLandMineBlastObj(i);
        }
    }

    /// <summary>
    /// 廃棄処理
    /// </summary>
    public void OnDisable()
    {
        // Unsubscribes only if Init found a hub and subscribed.
        if (isGetEventHub)
        {
            var csmod = eventHub.NetworkingModulesPresenterEventHub;
            csmod.OnClientRecvStream -= ReceiveLandMineData;
        }
    }

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // Looks up the hub in the scene; if none is found, no receive handler is added and
        // netControlEvent stays unset.
        eventHub = FindObjectOfType<NetworkingEventHub>();
        if (eventHub != null)
        {
            // 通信処理の取得
            netControlEvent = eventHub.NetworkingModulesControlEventHub;
            // クライアントからの通信受け取り処理を追加
            var csmod = eventHub.NetworkingModulesPresenterEventHub;
            csmod.OnClientRecvStream += ReceiveLandMineData;
            isGetEventHub = true;
        }
    }

    public void Activate(int level, int actor, Rigidbody rb)
    {
        // The first mine owned by this actor is detonated before the new one is placed; the
        // detonation reaches receivers as a blast message.
        var wml = waterMelonLandMines.FirstOrDefault(x => x.ActEntryNumber == actor);
        if (wml != null)
        {
            ((IWaterMelonLandMineDataStore)this).ActivateBlast(wml.Id);
        }

        effectIndex++;
        // Example: after five calls effectIndex is 5 and id is 5; the sixth call gives 6 % 6 = 0,
        // so slot 0 is reused whatever it holds.
        var id = effectIndex % waterMelonLandMines.Length;

        Vector3 position = AdjustSpawnPosition(rb.position);

        SendActiveLandMine(id, level, actor, position);
    }

    private Vector3 AdjustSpawnPosition(Vector3 position)
    {
        return position;
    }

    public void ActivateBlast(int id)
    {
        SendActiveLandMineBlast(id);
    }

    public void DeactivateAll()
    {
        if (waterMelonLandMines == null || waterMelonLandMines.Length == 0)
        {
            return;
        }

        // Takes the mines whose ActEntryNumber is not negative and sends all their ids in one
        // blast message. With none, an empty message is sent and the receiver's loop reads
        // nothing.
        int[] idArray = waterMelonLandMines.Where(x => x != null && x.ActEntryNumber >= 0).Select(x => x.Id).ToArray();
        SendActiveLandMineBlast(idArray);
    }

    private void ActivateLandMineObj(int id, int actEntryNumber, Vector3 position, bool isImmediateExplosion)
    {
        waterMelonLandMines[id].Activate(id, actEntryNumber, position, isImmediateExplosion);
    }

    private void ActivateLandMineBlastObj(int id)
    {
        var landmine = waterMelonLandMines[id];
        // Owner and position come from the mine in the same slot.
        waterMelonLandMineBlasts[id].Activate(id, landmine.ActEntryNumber, landmine.transform.position, 0.3f);
    }

    private void DeactivateLandMineObj(int id)
    {
        waterMelonLandMines[id].Deativate();
    }

    private void DeactivateLandMineBlastObj(int id)
    {
        waterMelonLandMineBlasts[id].Deactivate();
    }

    /// <summary>
    /// 設置コマンドの送信
    /// </summary>
    /// <param name="id"></param>
    /// <param name="level"></param>
    /// <param name="actEntryNumber"></param>
    private void SendActiveLandMine(int id, int level, int actEntryNumber, Vector3 position)
    {
        using (var stream = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(stream))
            {
                // The field order id, level, entry number, position must match ReceiveLandMine.
                writer.WriteInt32(id);
                writer.WriteInt32(level);
                writer.WriteInt32(actEntryNumber);
                writer.WriteVector3(position);
            }
            // Placement uses the SendManHoleActive command and detonation uses
            // SendManHoleBlastActive; ReceiveLandMineData dispatches on these two only.
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.SendManHoleActive, stream);
        }
    }

    private void SendActiveLandMineBlast(int id)
    {
        using (var stream = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(stream))
            {
                writer.WriteInt32(id);
            }
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.SendManHoleBlastActive, stream);
        }
    }

    private void SendActiveLandMineBlast(int[] ids)
    {
        using (var stream = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(stream))
            {
                foreach (var id in ids)
                {
                    writer.WriteInt32(id);
                }
            }
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.SendManHoleBlastActive, stream);
        }
    }

    public void ReceiveLandMineData(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        // Any other command passes through without action.
        switch (command)
        {
            case NetworkingModulesControlEvent.ServerSendStreamCommand.SendManHoleActive:
                ReceiveLandMine(stream);
                break;
            case NetworkingModulesControlEvent.ServerSendStreamCommand.SendManHoleBlastActive:
                ReceiveLandMineBlast(stream);
                break;

        }
    }

    private void ReceiveLandMine(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            var id = reader.ReadInt32();
            // The level is read to keep the stream aligned but is not used on receipt.
            reader.ReadInt32();
            var actEntryNumber = reader.ReadInt32();
            var position = reader.ReadVector3();

            // The receiving side decides this from the position in the message.
            bool isImmediateExplosion = IsImmediateExplosion(position);

            ActivateLandMineObj(id, actEntryNumber, position, isImmediateExplosion);
        }
    }

    private void ReceiveLandMineBlast(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            // Reads ids until the stream ends, so one message can carry one id or many, as sent by
            // DeactivateAll.
            while (stream.Position < stream.Length)
            {
                var id = reader.ReadInt32();
                // The blast runs first because it reads the owner and position of the mine in the
                // same slot before that mine is deactivated.
                ActivateLandMineBlastObj(id);
                DeactivateLandMineObj(id);
            }
        }
    }

    private bool IsImmediateExplosion(Vector3 spawnPos)
    {
        Vector3 sp = spawnPos;
        Vector3 ep = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;

        Vector3 ppos = ep - sp;
        // Height is ignored. Example: spawn (3,0,4) and button (0,5,0) give (-3,0,-4) once y is
        // zeroed, a length of 5, which is under 7, so the mine explodes at once.
        ppos.y = 0f;
        return ppos.magnitude < 7;
    }
}
