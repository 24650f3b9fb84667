/*
 * Keeps a fixed pool of thunderbolt objects and spawns them over the network. Activate reserves
 * free entries and starts a coroutine that places one bolt every 0.2 seconds at growing distances
 * ahead of the actor, snapped to static ground by a downward raycast. Each placement goes to all
 * clients as a stream message, and the receive handler activates the pool entry by index. Init
 * subscribes that handler and must run before any send; OnDisable removes it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using MLAPI.Serialization.Pooled;
using ChaseGame;
using MLAPI.Serialization;
using System.Collections;

public interface IMirokuThunderboltDataStore
{
	ISkillEffectArea[] SkillSpeedChangeAreaEffectAreas { get; }
	ISkillEffectArea[] SkillAtttackEffectAreas { get; }
	void Init(IGameMainDataStores iGMDS);
	List<int> Activate(int actor, Transform actorTransform, Transform target, int objCount = 4);
	void Deactivate(int id);
	void DeactivateAll();
}

public class MirokuThunderboltDataStore : MonoBehaviour, IMirokuThunderboltDataStore
{
	[SerializeField] MirokuThunderbolt MirokuThunderboltPrefab = default;

	const float CYCLE_TIME = 0.2f;
	const float DIRECT_ATTACK_DAISTANCE = 12.5f;
	const int countMax = 24;

	MirokuThunderbolt[] MirokuThunderbolts;

	/// <summary>
	/// Set only when Init found a hub, so OnDisable unsubscribes only what was subscribed.
	/// </summary>
	bool isGetEventHub;
	NetworkingEventHub eventHub;
	NetworkingModulesControlEvent netControlEvent;
    
	public ISkillEffectArea[] SkillSpeedChangeAreaEffectAreas => MirokuThunderbolts.Select(x => x.SpeedChangeArea).ToArray();
	public ISkillEffectArea[] SkillAtttackEffectAreas => MirokuThunderbolts.Select(x => x.HitArea).ToArray();
    

	private void OnEnable()
	{
		// Each enable builds the whole pool and starts every entry deactivated, so pool index i
		// holds the object initialised with i.
		MirokuThunderbolts = new MirokuThunderbolt[countMax];
		for (int i = 0; i < MirokuThunderbolts.Length; ++i)
		{
			var mirokuThunderbolt = GameObject.Instantiate(MirokuThunderboltPrefab, transform);
			mirokuThunderbolt.Init(i);
			MirokuThunderbolts[i] = mirokuThunderbolt;
			DeactivateObj(i);
		}
	}

	public void OnDisable()
	{
		if (isGetEventHub)
		{
			var eventHubs = eventHub.NetworkingModulesPresenterEventHub;
			eventHubs.OnClientRecvStream -= ReceiveThunderboltSpawnData;
		}
	}

	public void Init(IGameMainDataStores iGMDS)
	{
		eventHub = GameObject.FindObjectOfType<NetworkingEventHub>();
		if (eventHub != null) 
		{
			netControlEvent = eventHub.NetworkingModulesControlEventHub;
			
			var eventHubs = eventHub.NetworkingModulesPresenterEventHub;
			eventHubs.OnClientRecvStream += ReceiveThunderboltSpawnData;
			
			isGetEventHub = true;
		}
	}
	
	/// <summary>
	/// Takes free entries (negative ActivatePlayerEntryNumber) in pool order, so fewer than
	/// objCount come back when the pool runs short; their ids are returned at once, while the bolts
	/// are sent later by the coroutine.
	/// </summary>
	public List<int> Activate(int actor, Transform actorTransform, Transform target, int objCount = 4)
	{
		// 未使用のものから順に取得する
		var activateTargetList = MirokuThunderbolts.Where(x => x.ActivatePlayerEntryNumber < 0).Take(objCount).ToList();

		foreach (var mirokuThunderbolt in activateTargetList)
			mirokuThunderbolt.Reserve(actor);

		StartCoroutine(CoCreateSkillObj(activateTargetList, actor, actorTransform, target));

		return activateTargetList.Select(x => x.ObjectId).ToList();
	}

	IEnumerator CoCreateSkillObj(List<MirokuThunderbolt> bolts, int actor, Transform actorTransform, Transform target)
	{
		Vector3 actorForward = actorTransform.forward;
		Vector3 actorPosition = actorTransform.position;
		float cycleCount = 1.0f;
		foreach (var bolt in bolts)
		{
			// Bolt k, counting from 1, sits 10*k units ahead, so four bolts land at 10, 20, 30 and
			// 40; the ray starts 3 units above that point and reaches 27 below it.
			Vector3 position = actorPosition + actorForward * 10f * cycleCount;
			position.y += 3.0f;
			var hits = Physics.RaycastAll(position, Vector3.down, 30f);
			bool isHitGround = false;
			float groundDistance = float.MaxValue;
			if (hits.Length > 0)
			{
				foreach (var hit in hits)
				{
					// Only StaticCollider stage objects count as ground; the nearest one wins, and
					// subtracting its distance puts y at that hit's height.
					StageObjectAttribute sta = StageObjectAttribute.FindStageObjectAttribute(hit.collider.gameObject);
					if (sta != null)
					{
						if (sta.type == StageObjectType.StaticCollider)
						{
							if (groundDistance > hit.distance)
							{
								groundDistance = hit.distance;
							}
							isHitGround = true;
						}
					}
				}
				if (isHitGround)
				{
					position.y -= groundDistance;
				}
			}

			// 名様雷生成
			if (isHitGround)
			{
				SendThunderboltData(bolt.ObjectId, actor, position);
			}
			// A bolt with no ground below is not sent, but the wait and the distance step still
			// happen, so later bolts keep their spacing.
			yield return new WaitForSeconds(CYCLE_TIME);
			cycleCount += 1.0f;
		}
	}

	public void Deactivate(int id)
	{
		var mirokuThunderbolt = MirokuThunderbolts.FirstOrDefault(x => x.ObjectId == id);
		if (mirokuThunderbolt != null)
			DeactivateObj(mirokuThunderbolt.ObjectId);
	}

	public void DeactivateAll()
	{
		foreach (var mirokuThunderbolt in MirokuThunderbolts)
			mirokuThunderbolt.Deactivate();
	}

	private void ActivateObj(int id, int actEntryNumber, Vector3 position)
	{
		MirokuThunderbolts[id].Activate(actEntryNumber, position);
	}

	private void DeactivateObj(int id)
	{
		MirokuThunderbolts[id].Deactivate();
	}

	/// <summary>
	/// Field order must match the reads in ReceiveSpawnThunderboltData: id, entry number, position.
	/// </summary>
	private void SendThunderboltData(int id, int actEntryNumber, Vector3 position)
	{
		using (PooledNetworkBuffer buffer = PooledNetworkBuffer.Get())
		{
			using (PooledNetworkWriter writer = PooledNetworkWriter.Get(buffer))
			{
				writer.WriteInt32(id);
				writer.WriteInt32(actEntryNumber);
				writer.WriteVector3(position);
			}
			netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.MirokuThunderbolt, buffer);
		}
	}

	private void ReceiveThunderboltSpawnData(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
	{
		if(command == NetworkingModulesControlEvent.ServerSendStreamCommand.MirokuThunderbolt)
			ReceiveSpawnThunderboltData(stream);
	}

        

	private void ReceiveSpawnThunderboltData(Stream stream)
	{
		using (PooledNetworkReader reader = PooledNetworkReader.Get(stream))
		{
			int id = (int)reader.ReadInt32();
			int entNum = (int)reader.ReadInt32();
			Vector3 pos = reader.ReadVector3();
			// id indexes the array directly, so it must lie in 0 to 23.
			ActivateObj(id, entNum, pos);
		}
	}
}
