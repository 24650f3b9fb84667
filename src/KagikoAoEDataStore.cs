/*
 * Keeps a pool of three Kageko areas and starts them from network messages. On the server,
 * ActivateEffect writes level, player, slot, position and facing into a stream and sends it to all
 * clients. Each client subscribed through Init reads the stream back in the same order and
 * activates the matching pool slot with the range for that level. LateUpdate ticks active areas
 * and queues finished ones, and the next Update deactivates them. OnEnable must run before
 * messages arrive, because it builds the pool and loads the range table.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using MLAPI.Serialization.Pooled;
using ChaseGame;

public interface IKagikoAoEDataStore
{
    ISkillEffectArea[] SkillEffectAreas { get; }
}

public class KagikoAoEDataStore : MonoBehaviour, IKagikoAoEDataStore
{
    [SerializeField] private KagikoAoE kagikoAoEPrefab = null;

    private KagikoAoE[] kagikoAoEs;

    public ISkillEffectArea[] SkillEffectAreas => kagikoAoEs;

    private List<KagikoAoE> activeKagikoAoEList;
    private List<KagikoAoE> timeupKagikoAoEList;
    private NetworkingEventHub eventHub;
    private NetworkingModulesControlEvent netControlEvent;
    private float[] aoeEffectTable;
    private int effectIndex = 0;
    private bool isGetEventHub = false;

    private void OnEnable()
    {
        // Pool size; a fourth activation reuses the slot of the first.
        int effectNum = 3;

        kagikoAoEs = new KagikoAoE[effectNum];
        activeKagikoAoEList = new List<KagikoAoE>();
        timeupKagikoAoEList = new List<KagikoAoE>();
        for (int i = 0; i < kagikoAoEs.Length; i++)
        {
            var agentKandObj = Instantiate(kagikoAoEPrefab, transform);
            agentKandObj.Init();
            kagikoAoEs[i] = agentKandObj;
        }

        // Takes the master-data entry for the Kageko skill, whose effectLevel2 array gives the hit
        // range per level.
        var table = MasterDataManager.GetInstance().SkillData.param.FirstOrDefault(x => x.skillID == (int)GameConstants.SkillType.Kageko);
        aoeEffectTable = table.effectLevel2;
    }

    private void OnDisable()
    {
        // Unsubscribes only when Init found a hub and subscribed.
        if (isGetEventHub)
        {
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream -= ReceiveServerKagikoAoEData;
        }
    }

    public void Init()
    {
        // With no hub in the scene, no messages are received and netControlEvent stays null.
        eventHub = FindObjectOfType<NetworkingEventHub>();
        if (eventHub != null)
        {
            netControlEvent = eventHub.NetworkingModulesControlEventHub;
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream += ReceiveServerKagikoAoEData;
            isGetEventHub = true;
        }
    }

    public void ActivateEffect(int level, int actEntryNumber, Rigidbody rigidbody)
    {
        using (var buf = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(buf))
            {
                // Advances before writing, so successive calls use slots 1, 2, 0, 1 …
                effectIndex = (effectIndex + 1) % kagikoAoEs.Length;
                // The field order here must match the reads in receiveAreaOfEffect.
                writer.WriteInt32(level);
                writer.WriteInt32(actEntryNumber);
                writer.WriteInt32(effectIndex);
                writer.WriteVector3(rigidbody.position);
                writer.WriteVector3(rigidbody.transform.forward);
            }

            // Sent after the writer is disposed and before the pooled buffer is returned.
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.KagikoAoE, buf);
        }
    }

    //クライアントが受け取るサーバー送信
    public void ReceiveServerKagikoAoEData(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        if (command == NetworkingModulesControlEvent.ServerSendStreamCommand.KagikoAoE)
        {
            Debug.Log($"{GetType()} command {command} {stream.Position} {stream.Length}");
            receiveAreaOfEffect(stream);
        }
    }

    //KagikoAoEのデータを受け取って，エフェクトを起動する．
    private void receiveAreaOfEffect(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            int level = reader.ReadInt32();
            int actEntryNumber = reader.ReadInt32();
            // The sender's slot index, also used as the area's Id.
            int kagikoAoEId = reader.ReadInt32();

            var position = reader.ReadVector3();
            var direction = reader.ReadVector3();
            Debug.Log($"{GetType()} {kagikoAoEId} {position}");
            activateEffect(kagikoAoEId, actEntryNumber, level, position, direction);
        }
    }

    private void activateEffect(int id, int actEntryNumber, int level, Vector3 position, Vector3 direction)
    {
        var effect = kagikoAoEs[id];
        // The level is 1-based, so level 1 reads aoeEffectTable[0] as the hit range.
        effect.Activate(id, actEntryNumber, aoeEffectTable[level - 1], position, direction);
        // A slot re-used while still active stays in the list once.
        if (!activeKagikoAoEList.Contains(effect)) activeKagikoAoEList.Add(effect);
    }

    private void deactivateEffect(int id)
    {
        var effect = kagikoAoEs[id];
        effect.Deactivate();
        activeKagikoAoEList.Remove(effect);
    }

    //一定時間後に実行中のエフェクトを無効化する．
    private void eraseEffect()
    {
        // Walks the queue rather than the active list, so removing from the active list here is
        // allowed.
        foreach (var kagikoAoE in timeupKagikoAoEList)
        {
            deactivateEffect(kagikoAoE.Id);
            activeKagikoAoEList.Remove(kagikoAoE);
        }
        // Without this, areas would be deactivated again every frame.
        timeupKagikoAoEList.Clear();
    }

    private void Update()
    {
        eraseEffect();
    }

    private void LateUpdate()
    {
        var dt = Time.deltaTime;
        // Finished areas are queued rather than removed, because this list cannot change while it
        // is enumerated; the next frame's Update removes them.
        foreach (var item in activeKagikoAoEList)
        {
            float remainingTime = item.PastTime(dt);
            if (remainingTime <= 0)
            {
                timeupKagikoAoEList.Add(item);
            }
        }
    }
}
