/*
 * Manages a pool of six slashes and sends each release to all clients over the network. Prepare
 * picks the next slot in turn and starts its charge display, and Update adds frame time to
 * PressingTime for every slash whose activeSkillId is non-negative. Activate finds the prepared
 * slash, turns its charge into a scale rate and sends a SlashSpawn stream; slashes are only shown
 * when a client receives that stream and calls ActivateObj. Init must run first to hook up sending
 * and receiving.
 */
using System.IO;
using System.Linq;
using MLAPI.Serialization.Pooled;
using UnityEngine;

// 浄化の斬撃の管理クラス
public class JoukaSlashDataStore : MonoBehaviour, IJoukaSlashDataStore
{
    [SerializeField]
    private JoukaSlash JoukaSlashPrefab;
    private int selectIndex = 0;

    /// <summary>
    /// These are the clamp bounds for the scale rate, used both when sending and when receiving.
    /// </summary>
    private float SCALE_RATE_MIN = 0.4f;
    private float SCALE_RATE_MAX = 1f;
    private const int countMax = 6;
    /// <summary>
    /// The scale rate travels as an int in thousandths: 0.73 is sent as 730 and read back as 0.73.
    /// </summary>
    private const int scaleRateResolution = 1000;
    /// <summary>
    /// Two seconds of pressing reaches full scale, and the same value sets how fast the range
    /// indicator grows.
    /// </summary>
    private const float ChargeTimeMax = 2f;
    private JoukaSlash[] joukaSlashes;
    /// <summary>
    /// This lets OnDisable unsubscribe only when Init actually subscribed.
    /// </summary>
    private bool isGetEventHub = false;
    private NetworkingEventHub eventHub;
    private NetworkingModulesControlEvent netControlEvent;

    public ISkillEffectArea[] SkillEffectAreas
    {
        get
        {
            ISkillEffectArea[] eff = joukaSlashes;
            return eff;
        }
    }

    private void OnEnable()
    {
        // タイマー用に毎度ロードしておく
        joukaSlashes = new JoukaSlash[countMax];
        for (int i = 0; i < joukaSlashes.Length; i++)
        {
            JoukaSlash obj = GameObject.Instantiate(JoukaSlashPrefab, this.transform);
            // Id equals the array index, and both DeactivateObj and received messages rely on
            // that.
            obj.Init(i);
            joukaSlashes[i] = obj;
            // Setting activeSkillId to -1 here keeps Update from counting time until Prepare runs.
            DeactivateObj(i);
        }
    }

    public void OnDisable()
    {
        if (isGetEventHub)
        {
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream -= ReceiveSlashSpawnData;
        }
    }

    public void Init(IGameMainDataStores iGMDS)
    {
        eventHub = FindObjectOfType<NetworkingEventHub>();
        // Without a hub, this class neither subscribes nor sets netControlEvent.
        if (eventHub != null)
        {
            netControlEvent = eventHub.NetworkingModulesControlEventHub;
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream += ReceiveSlashSpawnData;

            isGetEventHub = true;
        }
    }

    public void Prepare(int aId, Transform actTransform, Transform accumulateTransform)
    {
        // selectIndex starts at 0, so the first Prepare uses slot 1; a slot still in use is simply
        // prepared again.
        selectIndex = (selectIndex + 1) % joukaSlashes.Length;

        joukaSlashes[selectIndex].Prepare(aId, ChargeTimeMax, actTransform, accumulateTransform);
    }

    // スキル発動
    public int Activate(int aId, int actor, Rigidbody actorRigidBody)
    {
        // Finds the slash prepared with this skill id; with none prepared there is nothing to fire.
        JoukaSlash joukaSlash = joukaSlashes.FirstOrDefault(x => x.activeSkillId == aId);
        if (joukaSlash == null) return -1;

        // PressingTime 0.5 gives 0.25, clamped to 0.4; 1.46 gives 0.73; anything of 2 or more
        // gives 1.
        float scaleRate = Mathf.Clamp(joukaSlash.PressingTime / ChargeTimeMax, SCALE_RATE_MIN, SCALE_RATE_MAX);
        SendJoukaSlashData(joukaSlash.Id, actor, scaleRate, actorRigidBody.position, actorRigidBody.transform.forward);

        // Returns the slot Id, or -1 when no slash was prepared with this id.
        return joukaSlash.Id;
    }

    public void Deactivate(int aId)
    {
        // Only the first slash prepared with this id is stopped.
        JoukaSlash joukaSlash = joukaSlashes.FirstOrDefault(x => x.activeSkillId == aId);
        if (joukaSlash != null)
        {
            DeactivateObj(joukaSlash.Id);
        }
    }

    public void DeactivateAll()
    {
        foreach (JoukaSlash joukaSlash in joukaSlashes)
        {
            joukaSlash.Deactivate();
        }
    }

    private void ActivateObj(int id, int actEntryNumber, Vector3 position, Vector3 forward, float scaleRate)
    {
        joukaSlashes[id].Activate(actEntryNumber, position, forward, scaleRate);
    }

    private void DeactivateObj(int id)
    {
        joukaSlashes[id].Deactivate();
    }

    private void SendJoukaSlashData(int id, int actEntryNumber, float scaleRate, Vector3 position, Vector3 forward)
    {
        // The writer is disposed before sending, so the buffer already holds every field; the
        // write order must match the read order in ReceiveSpawnSlashData.
        using (PooledNetworkBuffer buffer = PooledNetworkBuffer.Get())
        {
            using (PooledNetworkWriter writer = PooledNetworkWriter.Get(buffer))
            {
                writer.WriteInt32(id);
                writer.WriteInt32(actEntryNumber);
                // The cast truncates, so 0.7349 is sent as 734.
                int scaleScaletoInt = (int)(scaleRate * scaleRateResolution);
                writer.WriteInt32(scaleScaletoInt);
                writer.WriteVector3(position);
                writer.WriteVector3(forward);
            }
            // With no subscriber, nothing is sent, and the buffer goes back to the pool when the
            // using block ends.
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.SlashSpawn, buffer);
        }
    }

    private void ReceiveSlashSpawnData(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        if (command == NetworkingModulesControlEvent.ServerSendStreamCommand.SlashSpawn)
        {
            ReceiveSpawnSlashData(stream);
        }
    }

    private void ReceiveSpawnSlashData(Stream stream)
    {
        using (PooledNetworkReader reader = PooledNetworkReader.Get(stream))
        {
            int id = reader.ReadInt32();
            int actEntryNumber = reader.ReadInt32();
            // The value is clamped again on receipt, keeping it within the same bounds used when
            // sending.
            float scaleRate = Mathf.Clamp((float)reader.ReadInt32() / scaleRateResolution, SCALE_RATE_MIN, SCALE_RATE_MAX);
            Vector3 position = reader.ReadVector3();
            Vector3 forward = reader.ReadVector3();
            // All fields are read first, and then an id outside the pool is ignored.
            if (id < 0 || joukaSlashes == null || id >= joukaSlashes.Length)
            {
                return;
            }
            ActivateObj(id, actEntryNumber, position, forward, scaleRate);
        }
    }

    private void Update()
    {
        foreach (var item in joukaSlashes)
        {
            // Only slashes between Prepare and Deactivate accumulate time, and it keeps growing
            // after Activate until Deactivate.
            if (0 <= item.activeSkillId)
            {
                item.PressingTime += Time.deltaTime;
            }
        }
    }
}
