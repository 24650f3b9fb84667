/*
 * Pools pine bombs and their blasts, and carries them over the network as two stream commands.
 * ActivateBombs picks a bomb count from a per-level chance, scatters positions around a rigidbody
 * and broadcasts them. Every receiver's ReceiveServerBombsData arms those ids and plays one sound
 * at the bomb nearest its own player. Each frame LateUpdate ticks lifetimes and collects
 * time-outs, and Update queues timed-out bombs for ignition and hides finished blasts. Queued ids,
 * including bombs chained by a blast trigger, go out as an explode command that each receiver
 * turns into blasts. Init must run before ActivateBombs or any explode send, since it supplies
 * netControlEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChaseGame;
using MLAPI;
using MLAPI.Serialization;
using MLAPI.Serialization.Pooled;
using UnityEngine;

public class PineBombDataStore : MonoBehaviour, IPineBombDataStore
{
    /// <summary>
    /// Bombs per activation: MAX when the level's roll succeeds, DEFAULT otherwise. MAX also sets
    /// the pool size, as MAX times one less than GameConstants.MaxPlayerNum.
    /// </summary>
    private const int PINE_BOMB_DEFAULT = 4;
    private const int PINE_BOMB_MAX = 5;
    /// <summary>
    /// Bomb i is raised HEIGHT + i * HEIGHT_PER_BOMB above the caster, so five bombs are stacked at
    /// 3, 4, 5, 6 and 7 units up.
    /// </summary>
    private const float PINE_BOMB_HEIGHT = 3.0f;
    private const float PINE_BOMB_HEIGHT_PER_BOMB = 1.0f;
    private const float PINE_BOMB_ANGLE_RANGE = 90.0f;
    /// <summary>
    /// Degrees-to-radians factor, 2π/360 = π/180, so 90 degrees becomes about 1.571.
    /// </summary>
    private const float TO_RADIAN = Mathf.PI * 2.0f / 360.0f;

    /// <summary>
    /// Seconds a bomb stays armed before it is queued to explode, and seconds a blast lasts before
    /// it is hidden.
    /// </summary>
    private const float BOMB_LIFE_TIME = 2.0f;
    private const float BOMB_BLAST_LIFE_TIME = 0.5f;
    
    /// <summary>
    /// Half-widths of the random scatter in the caster's frame before rotation: up to ±2.5 sideways
    /// and ±0.8 along its facing.
    /// </summary>
    private const float BOMB_SPAWN_RANGE_X = 2.5f;
    private const float BOMB_SPAWN_RANGE_Z = 0.8f;

    /// <summary>
    /// The drop offset is 0.9 of the horizontal velocity, but it is never shorter than 1.3 units
    /// along the facing, so a nearly stopped caster still drops bombs in front of itself.
    /// </summary>
    private const float MARGIN_RATE_NORMAL = 0.9f;
    private const float MARGIN_RATE_STOP = 1.3f;

    [SerializeField] private PineBomb PineBomb;
    [SerializeField] private PineBombBlast PineBombBlast;
    
    /// <summary>
    /// Parallel pools: bomb i and blast i share index i, and that index is also the id sent over
    /// the network.
    /// </summary>
    private PineBomb[] pineBombs;
    private PineBombBlast[] pineBombBlasts;
    /// <summary>
    /// The active lists hold entries that are ticking. The timeup lists collect entries whose
    /// lifetime ran out during LateUpdate's loop, so the active lists are not changed while they
    /// are being iterated.
    /// </summary>
    private List<PineBomb> activePineBombList;
    private List<PineBomb> timeupPineBombList;
    private List<PineBombBlast> activePineBombBlastList;
    private List<PineBombBlast> timeupPineBombBlastList;
    /// <summary>
    /// Bomb ids waiting to be broadcast as explode commands, filled by time-outs, blast triggers
    /// and IgniteBomb callers. Duplicates are kept as they are.
    /// </summary>
    private List<int> explodeBombIdList;

    // サーバー
    private NetworkingEventHub      eventHub;
    private NetworkingModulesControlEvent netControlEvent;
    
    private IGameMainDataStores gameMainDataStores;
    /// <summary>
    /// Per-level chance of dropping MAX bombs, taken from the PineBomb skill's effectLevel2 and
    /// indexed by level - 1.
    /// </summary>
    private float[] pbEffectTable;

    /// <summary>
    /// Set only when Init found a hub, so OnDisable unsubscribes only a handler that was actually
    /// added.
    /// </summary>
    private bool isGetEventHub ;
    /// <summary>
    /// Last pool slot handed out. It is advanced before use, so the first bomb gets slot 1, and
    /// slots wrap round to reuse the oldest ones.
    /// </summary>
    private int bombIndex;

    public Action<IPineBomb, Collider> OnTriggerEnteredBombPlayer { get; set; }
    public Action<IPineBomb, Collider> OnTriggerEnteredBlastPlayer { get; set; }

    private void OnEnable()
    {
        // For example, with a MaxPlayerNum of 4 this gives 5 * 3 = 15 bombs and 15 blasts.
        int pineBombNum = PINE_BOMB_MAX*(GameConstants.MaxPlayerNum-1);
        pineBombs = new PineBomb[pineBombNum];
        pineBombBlasts = new PineBombBlast[pineBombs.Length];
        activePineBombList = new List<PineBomb>(pineBombs.Length);
        timeupPineBombList = new List<PineBomb>(pineBombs.Length);
        activePineBombBlastList = new List<PineBombBlast>(pineBombBlasts.Length);
        timeupPineBombBlastList = new List<PineBombBlast>(pineBombBlasts.Length);
        explodeBombIdList = new List<int>();
        var param = MasterDataManager.GetInstance().SkillData.param.FirstOrDefault(x => x.skillID == (int) GameConstants.SkillType.PineBomb);
        pbEffectTable = param.effectLevel2;
        for (int i = 0; i < pineBombs.Length; ++i)
        {
            PineBomb clone = Instantiate(PineBomb, transform);
            pineBombs[i] = clone;
            // Each clone starts hidden until activateBomb arms it.
            deactivateBomb(i);
            // Player hits from every clone are re-raised through the two public actions, so
            // listeners attach once to this store rather than to each clone.
            clone.OnTriggerEnteredPlayer += (PineBomb b, Collider c) =>
            {
                OnTriggerEnteredBombPlayer?.Invoke(b, c);
            };
   
            PineBombBlast blast = Instantiate(PineBombBlast, transform);
            pineBombBlasts[i] = blast;
            deactivateBombBlast(i);
            // Blast-to-bomb contact drives the chain reaction through onTriggerEnteredBomb.
            blast.OnTriggerEnteredBomb += onTriggerEnteredBomb;
            blast.OnTriggerEnteredPlayer += (PineBombBlast b, Collider c) =>
            {
                OnTriggerEnteredBlastPlayer?.Invoke(b, c);
            };

        }
    }

    public void OnDisable()
    {
        if (isGetEventHub) {
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream -= ReceiveServerBombsData;
        }
    }

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // サーバー
        eventHub                = FindObjectOfType<NetworkingEventHub>();
        if(eventHub != null) {
            netControlEvent         = eventHub.NetworkingModulesControlEventHub;
            eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream += ReceiveServerBombsData;
            isGetEventHub = true;
        }

    }

    /// <summary>
    /// level is 1-based. If the table value is 0.3, a roll of 0.25 gives 5 bombs and a roll of 0.6
    /// gives 4. The stream holds the caster's entry number, then one (slot, position) pair per
    /// bomb. Bombs only appear when receiveBomb handles the broadcast.
    /// </summary>
    public void ActivateBombs(int level, int actEntryNumber, Rigidbody rigidbody)
    {
        int bombNum = PINE_BOMB_MAX;
        var rnd = UnityEngine.Random.Range(0f, 1f);
        if (pbEffectTable[level-1] > rnd)
        {
            bombNum = PINE_BOMB_MAX;
        }
        else
        {
            bombNum = PINE_BOMB_DEFAULT;
        }

        // Heading about the down axis in degrees, converted to radians for the 2D rotation below.
        var rad = Vector3.SignedAngle(Vector3.forward, rigidbody.transform.forward, Vector3.down);
        rad *= TO_RADIAN;

        using (var stream = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(stream))
            {
                writer.WriteInt32(actEntryNumber);
                for (int i = 0; i < bombNum; ++i)
                {
                    bombIndex = (bombIndex + 1)%pineBombs.Length;
                    var margin = rigidbody.velocity*MARGIN_RATE_NORMAL;
                    margin.y = 0;
                    var stop = rigidbody.transform.forward * MARGIN_RATE_STOP;
                    if (margin.sqrMagnitude < stop.sqrMagnitude)
                        margin = stop;
                    var marginRandom = new Vector3(UnityEngine.Random.Range(-BOMB_SPAWN_RANGE_X,BOMB_SPAWN_RANGE_X),0,UnityEngine.Random.Range(-BOMB_SPAWN_RANGE_Z,BOMB_SPAWN_RANGE_Z));
                    var marginLocal = marginRandom;
                    // Standard 2D rotation of the scatter by rad. For example, at rad π/2 the
                    // scatter (2, 0, 0.5) becomes (-0.5, 0, 2).
                    marginLocal.x = marginRandom.x * Mathf.Cos(rad) - marginRandom.z * Mathf.Sin(rad);
                    marginLocal.z = marginRandom.x * Mathf.Sin(rad) + marginRandom.z * Mathf.Cos(rad);
                    
                    margin += marginLocal;
                    Vector3 position = margin + rigidbody.position;
                    position.y += PINE_BOMB_HEIGHT + PINE_BOMB_HEIGHT_PER_BOMB * i;
                    //*** サーバー
                    writer.WriteInt32(bombIndex);
                    writer.WriteVector3(position);
                }
            }
            Debug.Log( $"{stream.Length}" );
            // If ServerSendAllClientsStream has no handler, nothing is sent.
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.PineBomb, stream);
        }
    }
    
    public void ReceiveServerBombsData(NetworkingModulesControlEvent.ServerSendStreamCommand command,System.IO.Stream stream)
    {
        switch(command)
        {
            case NetworkingModulesControlEvent.ServerSendStreamCommand.PineBomb:
                Debug.Log($"{GetType()} command {command} {stream.Position} {stream.Length}");
                receiveBomb(stream);
                break;
            case NetworkingModulesControlEvent.ServerSendStreamCommand.PineBombExplode:
                Debug.Log($"{GetType()} command {command} {stream.Position} {stream.Length}");
                receiveBombBlast(stream);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// The entry number is read once, then (id, Vector3) pairs are read until the stream ends, so
    /// the pair count comes from the stream length rather than a header.
    /// </summary>
    private void receiveBomb(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {

            var actEntryNumber = reader.ReadInt32();
            Debug.Log( $"{GetType()} {actEntryNumber}");
            while (stream.Position < stream.Length)
            {
                var id = reader.ReadInt32();
                var position = reader.ReadVector3();
                Debug.Log( $"{GetType()} {id} {position}"); 
                activateBomb(id, actEntryNumber, position);
            }
            // Finds the active bomb nearest the local player by squared distance and plays one
            // sound there, so a drop of several bombs gives a single sound. Bombs still active
            // from earlier drops are included in the search.
            var shortestDist = float.MaxValue;
            var myPosition = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit().Rigidbody.position;
            Transform shortestTransform = null;
            foreach (var pineBomb in activePineBombList)
            {
                var dist = Vector3.SqrMagnitude(pineBomb.transform.position - myPosition);
                if (shortestDist > dist)
                {
                    shortestDist = dist;
                    shortestTransform = pineBomb.transform;
                }
            }

            if (shortestTransform != null)
            {
                UJKAudio.Play3DSfx("SFX_BTL_004_SKILL1", shortestTransform.gameObject);
            }
        }
    }

    /// <summary>
    /// The explode stream is a bare list of ids with no header, and each id becomes a blast.
    /// </summary>
    private void receiveBombBlast(Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            while (stream.Position < stream.Length)
            {
                var id = reader.ReadInt32();
                applyBlast(id);
            }
        }
    }

    /// <summary>
    /// The blast reuses the bomb's slot, entry number and current position. The bomb is then hidden
    /// and removed from the active list, so it stops ticking.
    /// </summary>
    private void applyBlast(int bombId)
    {
        var pineBomb = pineBombs[bombId];
        activateBombBlast(pineBomb.Id, pineBomb.ActEntryNumber, pineBomb.transform.position);
        deactivateBomb(pineBomb.Id);
        activePineBombList.Remove(pineBomb);
    }

    private void activateBomb(int id, int actEntryNum, Vector3 position)
    {
        var pineBomb = pineBombs[id];
        // Arms the pooled bomb with BOMB_LIFE_TIME seconds; LateUpdate counts it down from then
        // on.
        pineBomb.Activate(id, actEntryNum, position, BOMB_LIFE_TIME);
        activePineBombList.Add(pineBomb);
    }
    
    private void deactivateBomb(int id)
    {
        pineBombs[id].Deativate();
    }

    private void activateBombBlast(int id, int actEntryNum, Vector3 position)
    {
        var blast = pineBombBlasts[id];
        blast.Activate(id, actEntryNum, position, BOMB_BLAST_LIFE_TIME);
        activePineBombBlastList.Add(blast);
    }
    
    private void deactivateBombBlast(int id)
    {
        pineBombBlasts[id].Deativate();
    }


    /// <summary>
    /// Time-up bombs are queued for ignition once here and stop ticking; the blast spreads once the
    /// id list is sent and received.
    /// </summary>
    private void igniteTimeupBomb()
    {
        foreach (var pineBomb in timeupPineBombList)
        {
            IgniteBomb(pineBomb.Id);
            activePineBombList.Remove(pineBomb);
        }
        timeupPineBombList.Clear();
    }

    /// <summary>
    /// Hides blasts whose lifetime ran out and removes them from the active list.
    /// </summary>
    private void eraseBombBlast()
    {
        foreach (var pineBombBlast in timeupPineBombBlastList)
        {
            deactivateBombBlast(pineBombBlast.Id);
            activePineBombBlastList.Remove(pineBombBlast);
        }
        timeupPineBombBlastList.Clear();
    }

    /// <summary>
    /// Only queues the id. It is broadcast at the next sendClientExplodeBomb and turned into a
    /// blast when received.
    /// </summary>
    public void IgniteBomb(int bombId)
    {
        explodeBombIdList.Add(bombId);
    }
    
    /// <summary>
    /// A blast touching another bomb queues that bomb, so explosions chain through later frames. A
    /// collider that is not one of the pooled bombs is ignored.
    /// </summary>
    private void onTriggerEnteredBomb(PineBombBlast blast, Collider collider)
    {
        // Linear search over the whole pool, including bombs that are not armed.
        var b = pineBombs.FirstOrDefault(bomb => bomb.gameObject == collider.gameObject);
        if (b != null) IgniteBomb(b.Id);
    }

    /// <summary>
    /// Update runs before LateUpdate, so bombs that time out in one LateUpdate are queued here in
    /// the next frame and broadcast in that frame's LateUpdate.
    /// </summary>
    private void Update()
    {
        igniteTimeupBomb();
        eraseBombBlast();
    }
    
    private void LateUpdate()
    {
        foreach (var pineBomb in activePineBombList)
        {
            // An entry whose PastTime result is zero or below is only collected here; it is
            // handled in the next Update.
            if (pineBomb.PastTime(Time.deltaTime) <= 0f)
            {
                timeupPineBombList.Add(pineBomb);
            }
        }
        
        foreach (var pineBombBlast in activePineBombBlastList)
        {
            if (pineBombBlast.PastTime(Time.deltaTime) <= 0f)
            {
                timeupPineBombBlastList.Add(pineBombBlast);
            }
        }
        
        // At most one explode message is sent per frame, after this frame's queuing.
        sendClientExplodeBomb();
    }

    private void sendClientExplodeBomb()
    {
        // An empty queue sends no message.
        if (explodeBombIdList.Count() > 0)
        {

            using (var stream = PooledNetworkBuffer.Get())
            {
                using (var writer = PooledNetworkWriter.Get(stream))
                {
                    foreach (var id in explodeBombIdList)
                    {
                        writer.WriteInt32(id);
                    }
                    netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.PineBombExplode, stream);
                }
            }
            // Cleared after the send, so each queued id is broadcast once.
            explodeBombIdList.Clear();
        }
    }
}
