/*
 * Manages a pool of nine ground-warning attack effects and keeps them in step over the network. A
 * skill call on the acting side picks a target, works out a spawn point and tilt under that
 * target, and broadcasts the pool slot, the two entry numbers, the position and the angles as one
 * general sync stream. Every client that gets a stream with that command reads the fields back in
 * the same order and starts the matching pooled effect. The effect's warning start and end are
 * passed on through OnOmenEnable with the target's entry number. Init must run before any
 * activation, since the pool array is created there.
 */
using ChaseGame;
using ChaseGame.Datas.Common;
using MLAPI.Serialization;
using MLAPI.Serialization.Pooled;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static ChaseGame.GameConstants;

public class TsubakiInvideDataStore : MonoBehaviour, ITsubakiInvideDataStore
{
    [SerializeField]
    private TsubakiInvide tsubakiInvidePrefab;
    /// <summary>
    /// Fixed pool filled by Init; each slot index is also the id sent over the network, so every
    /// client must build the same count.
    /// </summary>
    private TsubakiInvide[] tsubakiInvides;

    private IGameMainDataStores gameMainDataStores;

    /// <summary>
    /// The forward offset is multiplied by this, so at zero the probe starts straight above the
    /// rigidbody.
    /// </summary>
    private const float Distance = 0f;
    /// <summary>
    /// Enemies within this many degrees of the actor's facing count as priority targets in
    /// SearchForwardPlayer.
    /// </summary>
    private const float PRIORITY_TARGET_ANGLE = 30f;

    public ISkillEffectArea[] SkillEffectAreas => tsubakiInvides;
    public Action<int, bool> OnOmenEnable { get; set; }

    /// <summary>
    /// Each instance is parented under this object and reset by Deactivate before its own Init. It
    /// is off at that point, so no end-warning callback fires.
    /// </summary>
    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;

        int effectPoolNum = 9;
        tsubakiInvides = new TsubakiInvide[effectPoolNum];
        for (int i = 0; i < tsubakiInvides.Length; i++)
        {
            TsubakiInvide effect = Instantiate(tsubakiInvidePrefab, transform);
            tsubakiInvides[i] = effect;

            DeactivateEffect(i);
            tsubakiInvides[i].Init(gameMainDataStores);
        }
    }


    public void Dispose()
    {
        gameMainDataStores = null;
        tsubakiInvidePrefab = null;
        tsubakiInvides = null;
    }


    private NetworkingEventHub eventHub;
    private NetworkingModulesControlEvent netControlEvent;
    private bool isGetEventHub;

    /// <summary>
    /// Last pool slot handed out; it is shared by the network send and the debug key path, so both
    /// rotate through the same slots.
    /// </summary>
    private int effectIndex;

    /// <summary>
    /// Subscribes to incoming client streams if a hub exists in the scene. The flag records that,
    /// so OnDisable only unsubscribes what was subscribed.
    /// </summary>
    private void OnEnable()
    {
        eventHub = FindObjectOfType<NetworkingEventHub>();
        if (eventHub != null)
        {
            netControlEvent = eventHub.NetworkingModulesControlEventHub;

            var module = eventHub.NetworkingModulesPresenterEventHub;

            module.OnClientRecvStream += ReceiveServerPosData;

            isGetEventHub = true;
        }
    }

    private void OnDisable()
    {
        if (isGetEventHub)
        {
            var module = eventHub.NetworkingModulesPresenterEventHub;

            module.OnClientRecvStream -= ReceiveServerPosData;
        }

    }

    /// <summary>
    /// Advances the slot before writing, wrapping 8 to 0 with nine slots. The five fields must stay
    /// in the order ReceiveTsubakiInvidePosData reads them.
    /// </summary>
    public void SendTsubakiInvidePosData(int actEntryNumber, int targetEntryNumber, Rigidbody rigidbody)
    {
        using (var buffer = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(buffer))
            {
                effectIndex = (effectIndex + 1) % tsubakiInvides.Length;


                (Vector3 pos, Vector3 vec) = CalcSpawnPos(rigidbody);

                writer.WriteInt32(actEntryNumber);
                writer.WriteInt32(targetEntryNumber);
                writer.WriteInt32(effectIndex);
                writer.WriteVector3(pos);
                writer.WriteVector3(vec);
            }

            // The buffer is sent only after the writer's using block has closed, so all written
            // data is in it.
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.GeneralSyncData, buffer);
        }
    }

    private void ReceiveTsubakiInvidePosData(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            int entryNum = reader.ReadInt32();
            int targetNum = reader.ReadInt32();
            int id = reader.ReadInt32();
            var pos = reader.ReadVector3();
            var vec = reader.ReadVector3();

            Debug.Log($"{GetType()} {id} {pos}");

            Activate(id, entryNum, targetNum, pos, vec);
        }
    }


    /// <summary>
    /// Any stream tagged GeneralSyncData is read as this effect's layout.
    /// </summary>
    private void ReceiveServerPosData(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        if (command == NetworkingModulesControlEvent.ServerSendStreamCommand.GeneralSyncData)
        {
            Debug.Log($"{GetType()} command {command} {stream.Position} {stream.Length}");

            ReceiveTsubakiInvidePosData(stream);
        }
    }

    /// <summary>
    /// Does nothing until the data stores and the unit root exist. Otherwise it picks a target and
    /// only sends. Starting the effect happens where the stream is received.
    /// </summary>
    public void Activate(int actEntryNumber, IPlayerSkill playerSkill)
    {
        if (gameMainDataStores == null ||
            gameMainDataStores.BattlePlayerUnitRoot == null)
        {
            return;
        }


        var actor = SearchForwardPlayer(actEntryNumber);

        SendTsubakiInvidePosData(actEntryNumber, actor.EntryNumber, actor.Rigidbody);
    }

    /// <summary>
    /// An id outside 0 to 8 is ignored. The start and end callbacks report the target's entry
    /// number with true and then false.
    /// </summary>
    public void Activate(int id, int actEntryNumber, int targetEntryNumber, Vector3 position, Vector3 direction)
    {
        Debug.Log($"{GetType()} activate {actEntryNumber}");

        if (0 <= id && id < tsubakiInvides.Length)
        {
            tsubakiInvides[id].Activate(id, actEntryNumber, targetEntryNumber, position, direction, (en) =>
            {
                OnOmenEnable?.Invoke(en, true);
            }, (en) =>
            {
                OnOmenEnable?.Invoke(en, false);
            });
        }
    }


    /// <summary>
    /// Stops only the first slot started by this actor; if none matches, nothing happens.
    /// </summary>
    public void Deactivate(int actEntryNumber)
    {
        Debug.Log($"{GetType()} deactivate {actEntryNumber}");
        var tsubakiInvide = tsubakiInvides.FirstOrDefault(x => x.ActivatePlayerEntryNumber == actEntryNumber);
        tsubakiInvide?.Deactivate();
    }

    private void DeactivateEffect(int index)
    {
        tsubakiInvides[index].Deactivate();
    }

    /// <summary>
    /// With no rigidbody it returns the origin and up. Otherwise it probes from one unit above the
    /// body, 30 units down, and keeps the nearest ReverseSide hit. Example: body at y 5 with the
    /// hit 1.2 units below the start gives y 4.8. The angles are then the tilt from up to that
    /// surface normal, with yaw set to 0. With no hit, the point stays one unit up and the body's
    /// own local angles are kept.
    /// </summary>
    private (Vector3 pos, Vector3 vec) CalcSpawnPos(Rigidbody rb)
    {
        if(rb == null)
        {
            return (Vector3.zero, Vector3.up);
        }

        var normal = rb.position + rb.transform.forward * Distance;
        normal.y += 1f;

        var vec = rb.transform.localEulerAngles;

        RaycastHit[] hitList = Physics.RaycastAll(normal, Vector3.down, 30f);
        var closestDist = float.MaxValue;
        var isHit = false;
        var normalVec = Vector3.forward;
        if(hitList.Length != 0)
        {
            foreach(var hit in hitList)
            {
                var attr = StageObjectAttribute.FindStageObjectAttribute(hit.collider.gameObject);
                if(attr != null && attr.type == StageObjectType.ReverseSide)
                {
                    if(closestDist > hit.distance)
                    {
                        closestDist = hit.distance;
                        normalVec = hit.normal;
                    }
                    isHit = true;
                }
            }
            if (isHit)
            {

                normal.y -= closestDist;

                var rot = new Quaternion();
                rot.SetFromToRotation(Vector3.up, normalVec);
                vec.x = rot.eulerAngles.x;
                vec.y = 0f;
                vec.z = rot.eulerAngles.z;
            }
        }

        return (normal, vec);
    }


    /// <summary>
    /// Lists enemies that are not down, sorted by distance. The first one under 8 units away or
    /// within 30 degrees wins. Example: enemies at 10 units and 45 degrees and at 12 units and 20
    /// degrees pick the second. If none qualify, the nearest is used. With no enemies, the actor
    /// itself is returned.
    /// </summary>
    private IBattlePlayerUnit SearchForwardPlayer(int actEntryNumber)
    {
        IBattlePlayerUnit[] actorList = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        IBattlePlayerUnit actor = actorList.FirstOrDefault(x => x.EntryNumber == actEntryNumber);
        var actTrans = actor.Rigidbody.transform;
        var actorDistList = actorList
            .Where(x =>
                x.TeamMember.Team != actor.TeamMember.Team &&
                !x.TeamMember.IsDown)
            .Select(x =>
            {
                var targetPos = x.Rigidbody.position - actTrans.position;
                var dist = Vector3.Magnitude(targetPos);
                var angle = Vector3.Angle(actTrans.forward, targetPos);
                return (x, dist, angle);
            })
            .OrderBy(x => x.dist);

        if (actorDistList == null || actorDistList.Count() <= 0)
        {
            return actor;
        }

        foreach (var act in actorDistList)
        {
            if (act.dist < 8 || act.angle <= PRIORITY_TARGET_ANGLE)
            {
                return act.x;
            }
        }

        return actorDistList.First().x;
    }

    /// <summary>
    /// Ctrl+T starts an effect locally on the client's own unit, without a network send. The actor
    /// is the first unit on another team, or entry 1 if none is found.
    /// </summary>
    public void Update()
    {
        if (gameMainDataStores != null && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.T))
        {
            var actEntryNum = 1;
            var units = gameMainDataStores.BattlePlayerUnitRoot;
            var playerUnit = units.ClientBattlePlayerUnit();
            foreach (var actPlayerUnit in units.BattlePlayerUnits)
            {
                if (playerUnit.TeamMember.Team != actPlayerUnit.TeamMember.Team)
                {
                    actEntryNum = actPlayerUnit.EntryNumber;
                    break;
                }
            }

            effectIndex = (effectIndex + 1) % tsubakiInvides.Length;
            (Vector3 pos, Vector3 vec) = CalcSpawnPos(playerUnit.Rigidbody);
            Activate(effectIndex, actEntryNum, playerUnit.EntryNumber, pos, vec);
        }

    }
}
