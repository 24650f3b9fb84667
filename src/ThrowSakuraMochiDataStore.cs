/*
 * Pools thrown projectiles and syncs each launch over the network. The Activate overload that
 * takes an IPlayerSkill looks up the caster's rigidbody. SendTsubakiInvidePosData then computes a
 * grounded spawn point and heading and broadcasts them with the next pool slot. Each receiver's
 * ReceiveServerPosData unpacks the message into the id-based Activate. Init must run before any
 * send, since it builds the pool; the hub is hooked up in OnEnable.
 */
using System.Linq;
using UnityEngine;
using uGameMain;
using System.IO;
using MLAPI;
using MLAPI.Serialization;
using MLAPI.Serialization.Pooled;

public class ThrowSakuraMochiDataStore : MonoBehaviour, IThrowSakuraMochiDataStore
{

    [SerializeField]
    private ThrowSakuraMochi throwSakuraMochiPrefab;
    private ThrowSakuraMochi[] throwSakuraMochies;

    private IGameMainDataStores gameMainDataStores;
    private bool isGetEventHub ;
    private NetworkingEventHub      eventHub;
    private NetworkingModulesControlEvent netControlEvent;

    /// <summary>
    /// Advanced before each send, so the first throw uses slot 1, and slot 0 follows slot 8 in a
    /// pool of 9.
    /// </summary>
    private int effectIndex;

    /// <summary>
    /// The spawn point sits 0.5 ahead of the rigidbody plus 0.1 seconds of its velocity.
    /// HeightOffset also lifts the final point 0.1 above the ground hit.
    /// </summary>
    private const float Distance = 0.5f;
    private const float HeightOffset = 0.1f;
    
    public ISkillEffectArea[] SkillEffectAreas
    {
        get
        {
            // Array covariance returns the same pool array typed as ISkillEffectArea, without
            // copying.
            ISkillEffectArea[] areas = throwSakuraMochies;
            return areas;
        }
    }
    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;

        var objectCount = 9; //桜餅のプール数はここ変えて
        throwSakuraMochies = new ThrowSakuraMochi[objectCount];
        for (int i = 0; i < throwSakuraMochies.Length; ++i)
        {
            ThrowSakuraMochi clone = Instantiate(throwSakuraMochiPrefab, transform);
            throwSakuraMochies[i] = clone;
            DeactivateEffect(i);
            // Each clone is hidden first and then initialised, so its contact list exists before
            // any launch.
            throwSakuraMochies[i].Init(gameMainDataStores);
        }
    }

    /// <summary>
    /// Drops references only; the cloned objects stay as children of this transform.
    /// </summary>
    public void Dispose()
    {
        gameMainDataStores = null;
        throwSakuraMochiPrefab = null;
        throwSakuraMochies = null;
    }

    private void OnEnable() {
        // isGetEventHub stays true once set, so each later disable unsubscribes from the hub held
        // at that time.
        eventHub                = FindObjectOfType<NetworkingEventHub>();
        if(eventHub != null) {
            netControlEvent         = eventHub.NetworkingModulesControlEventHub;
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream += ReceiveServerPosData;
            isGetEventHub = true;
        }
    }
    private void OnDisable()
    {
        if (isGetEventHub) {
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream -= ReceiveServerPosData;
        }
    }
    /// <summary>
    /// Wire order is entry number, slot, position, direction, and ReceiveTsubakiInvidePosData reads
    /// in the same order. A null rigidbody is still sent, as zero position and zero direction.
    /// </summary>
    public void SendTsubakiInvidePosData(int actEntryNumber, Rigidbody rigidbody) {
        using (var stream = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(stream))
            {
                effectIndex = (effectIndex + 1)%throwSakuraMochies.Length;
                var(position, direction) = CalcSpawnPos(rigidbody);
                writer.WriteInt32(actEntryNumber);
                writer.WriteInt32(effectIndex);
                writer.WriteVector3(position);
                writer.WriteVector3(direction);
            }
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.TsubakiInvide, stream);
        }
    }
    /// <summary>
    /// Each stream carries exactly one launch.
    /// </summary>
    private void ReceiveTsubakiInvidePosData(Stream stream) {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            var actEntryNumber = reader.ReadInt32();
            var id = reader.ReadInt32();
            var position = reader.ReadVector3();
            var direction = reader.ReadVector3();
            Debug.Log( $"{GetType()} {id} {position}");
            Activate(id, actEntryNumber, position, direction);
        }
    }
    
    private void ReceiveServerPosData(NetworkingModulesControlEvent.ServerSendStreamCommand command,System.IO.Stream stream) {
        switch(command) {
            case NetworkingModulesControlEvent.ServerSendStreamCommand.TsubakiInvide:
                Debug.Log($"{GetType()} command {command} {stream.Position} {stream.Length}");
                ReceiveTsubakiInvidePosData(stream);
                break;
            // The end command is accepted but does nothing.
            case NetworkingModulesControlEvent.ServerSendStreamCommand.TsubakiInvideEnd:
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// スキル発動
    /// </summary>
    /// <param name="actEntryNumber">発動者のエントリ番号</param>
    /// <param name="playerSkill">スキル効果の担当クラス</param>
    public void Activate(int actEntryNumber, IPlayerSkill playerSkill)
    {
        // Returns early outside the battle phase.
        if(gameMainDataStores == null
          || gameMainDataStores.BattlePlayerUnitRoot == null )
        {
            return;//対戦フェイズでない場合はスキル未使用
        }
        var units = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        // An out-of-range entry number gives a null rigidbody, which CalcSpawnPos turns into zero
        // vectors.
        var rb = units != null && 0 <= actEntryNumber && actEntryNumber < units.Length
            ? units[actEntryNumber].Rigidbody
            : null;
        SendTsubakiInvidePosData(actEntryNumber, rb);
    }

    public void Activate(int id, int actEntryNumber, Vector3 position, Vector3 direction)
    {
        Debug.Log( $"{GetType()} activate {actEntryNumber}");
        // Ids outside the pool are ignored.
        if (0 <= id && id < throwSakuraMochies.Length)
        {
            throwSakuraMochies[id].Activate(id, actEntryNumber, position, direction);
        }
    }

    public void Deactivate(int actEntryNumber)
    {
        Debug.Log( $"{GetType()} deactivate {actEntryNumber}");
        // Only the first projectile owned by that entry number is stopped; others from the same
        // caster keep flying.
        throwSakuraMochies.FirstOrDefault(x => x.ActivatePlayerEntryNumber == actEntryNumber)?.Deactivate();
    }
    private void DeactivateEffect(int index)
    {
        throwSakuraMochies[index].Deactivate();
    }

    private (Vector3 position, Vector3 direction) CalcSpawnPos(Rigidbody rb)
    {
        if (rb == null)
            return (Vector3.zero, Vector3.zero);
        var position = rb.position + rb.transform.forward * Distance + rb.velocity * HeightOffset;
        var position2 = position;
        position2.y += 2;
        // Casts down 2 units from 2 above the spawn point and keeps the nearest hit. For example,
        // a hit 1.5 down gives y = (y + 2) - 1.5 + 0.1 = y + 0.6, and with no hit height stays 2,
        // so y becomes y + 0.1.
        var hitObjects = Physics.RaycastAll(position2, Vector3.down, 2f, (int)GameMainLayerMask.Collider);
        var height = 2f;
        foreach (var raycastHit in hitObjects)
        {
            if (height > raycastHit.distance)
            {
                height = raycastHit.distance;
            }
        }

        position.y = position2.y - height + HeightOffset;
        return (position, rb.transform.forward);
    }

}
