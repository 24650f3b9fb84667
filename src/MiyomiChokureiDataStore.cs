/*
 * Runs a pool of twenty chase circles: when the server broadcasts an activation, each peer spawns
 * one circle per listed target player, the circle steers toward that player over floor surfaces
 * for three seconds, and on expiry the skill effect is applied to every collider still inside it.
 * Init must run first; it loads skill data, subscribes to down and phase events, builds the pool
 * and hooks the network receive stream. Activate only sends the request, and ReceiveData parses it
 * and calls Generate once per target, moving a pooled entry into activeDataList. FixedUpdate
 * steers each active circle, counts down its timer and, on expiry, calls EnterSkill for the
 * colliders gathered by OnPlayerEnter and OnPlayerExit in hitList. UpdateSkill then ticks effect
 * durations in skillEffectTable and raises OnSkillDeactivate when one runs out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MLAPI.Serialization;
using MLAPI.Serialization.Pooled;

using MLAPI.Transports;
using MLAPI.Messaging;

using UnityEngine;
using UnityEngine.Events;

using ChaseGame;



//========================================
//	ススキ団子の基底
//----------------------------------------
public class MiyomiChokureiDataStore : MonoBehaviour, IMiyomiChokureiDataStore {
	/// <summary>
	/// Prefab cloned POOL_MAX times in Init, each clone parented under this object.
	/// </summary>
	[SerializeField] private MiyomiChokureiChaseObject circleObject;

	// 管理データオブジェクトのプール
	private Queue<data> dataPool = new Queue<data>();
	// 有効なデータオブジェクトのリスト
	private List<data> activeDataList = new List<data>();
	// 衝突チェックリスト
	private Dictionary<MiyomiChokureiChaseObject, List<Collider>> hitList = new Dictionary<MiyomiChokureiChaseObject, List<Collider>>();

	// スキル効果対象リスト
	private Dictionary<Collider, float> skillEffectTable = new Dictionary<Collider, float>();
	// 削除エントリーリスト
	private List<data> removeList = new List<data>();

	// ネット同期用
	private NetworkingModulesControlEvent netControlEvent;

	/// <summary>
	/// Kept so OnDestroy can unsubscribe ReceiveData from the same hub Init found; stays null when
	/// the scene has no NetworkingEventHub.
	/// </summary>
	private NetworkingEventHub eventHub;


	/// <summary>
	/// Looked up in Init; EnterSkill reads the effect duration for a level from it through
	/// GetEffect2.
	/// </summary>
	private SkillDataParam skillData;

	// ゲームデータストア
	private IGameMainDataStores gameMainDataStores;

	//===========================
	//	プライベート
	//---------------------------
	private const int POOL_MAX		= 20;
	/// <summary>
	/// Scales the per-step steering nudge: at the fast gain of 0.07 one step adds 6 × 0.07 = 0.42
	/// to velocity along each axis of the unit direction.
	/// </summary>
	private const float SPPED		= 6f;
	/// <summary>
	/// Cap on horizontal speed; see the clamp in FixedUpdate.
	/// </summary>
	private const float MAX_SPPED	= 6f;

	// 動き出すまでの時間
	private const float ACTIVATE_TIME = 3f;
	// プレイヤーがこの値よりも下にいる場合は上にいるとして計算する(空中判定のチラつきを抑えるのが目的)
	private const float FLOAT_IN_AIR_DISTANCE = 0.2f;
	//===========================



	//========================================
	//	初期化
	//----------------------------------------
	public void Init(IGameMainDataStores iGMDS) {
		var skill = MasterDataManager.GetInstance().SkillData;
		skillData = skill.GetSkillData(GameConstants.SkillType.MiyomiChokurei);

		gameMainDataStores = iGMDS;
		// A downed target loses its circles; a role change clears them all.
		iGMDS.BattleTeamStore.OnDown += (killer, target, downRemain) => Down(target);
		// Only entering BattleRoleChangeEnter clears the circles; every other phase transition is
		// ignored.
		iGMDS.PhaseStore.OnChange += (from, to) => { if(to == GameMainPhaseDefine.Phase.BattleRoleChangeEnter) RoleChange(); };

		// プールを作成
		for(int i = 0; i < POOL_MAX; ++i) {
			MiyomiChokureiChaseObject obj = Instantiate(circleObject, transform);
			obj.SetActive(false);
			// Each clone reports itself to these handlers, so hitList keeps a separate collider
			// list per circle.
			obj.OnPlayerEnter += OnPlayerEnter;
			obj.OnPlayerExit += OnPlayerExit;

			data d = new data() {
				enable = false,
				obj = obj,
				timer = 0f
			};
			dataPool.Enqueue(d);
		}

		// ネットワーク受信登録
		NetworkingEventHub nethub = FindObjectOfType<NetworkingEventHub>();
		if(nethub != null) {
			eventHub = nethub;
			netControlEvent = nethub.NetworkingModulesControlEventHub;
			var presenterEvent = nethub.NetworkingModulesPresenterEventHub;
			// ReceiveData is called for every server stream command and filters out the ones it
			// does not handle.
			presenterEvent.OnClientRecvStream += ReceiveData;
		}
	}



	//========================================
	//	破棄
	//----------------------------------------
	private void OnDestroy() {
		if(eventHub != null) {
			eventHub.NetworkingModulesPresenterEventHub.OnClientRecvStream -= ReceiveData;
		}

		// The null checks matter because the fields are set to null at the end of this method.
		if(dataPool != null) {
			while(dataPool.Count > 0) {
				data d = dataPool.Dequeue();
				d.obj.OnPlayerEnter -= OnPlayerEnter;
				d.obj.OnPlayerExit -= OnPlayerExit;
			}
		}

		if(activeDataList != null) {
			foreach(var d in activeDataList) {
				d.obj.OnPlayerEnter -= OnPlayerEnter;
				d.obj.OnPlayerExit -= OnPlayerExit;
			}
			activeDataList.Clear();
		}

		gameMainDataStores = null;
		dataPool = null;
		activeDataList = null;

		eventHub = null;
	}



	//========================================
	//	アクティブ化
	//----------------------------------------
	// The server broadcasts the circles; every peer, the server included, generates them on receipt.
	public void Activate(int entryNumber, int level, BattleTeamDefs.EntryTeam senderTeam, List<int> targetList) {
		SendActivate(entryNumber, level, senderTeam, targetList);
	}



	//========================================
	//	ダウン
	//----------------------------------------
	public void Down(int entryNumber) {
		// Matches are collected first because removing from activeDataList inside its own foreach
		// would throw; only the target is compared, so the circles of every sender chasing that
		// player are returned to the pool.
		List<data> deleteList = new List<data>();

		// マサムネが倒されたので該当エントリ番目のススキ団子を削除
		foreach(var d in activeDataList) {
			if(d.targetEntryNumber == entryNumber) {
				deleteList.Add(d);
			}
		}

		foreach(var d in deleteList) {
			activeDataList.Remove(d);
			d.obj.SetActive(false);
			dataPool.Enqueue(d);
		}
	}



	//========================================
	//	役割交代
	//----------------------------------------
	public void RoleChange() {
		List<data> activeDataListRemoveList = new List<data>();

		// ゲームが終わったので消しちゃう
		foreach(var d in activeDataList) {
			activeDataListRemoveList.Add(d);
		}

		foreach(var d in activeDataListRemoveList) {
			activeDataList.Remove(d);
			d.obj.SetActive(false);
			dataPool.Enqueue(d);
		}

		activeDataList.Clear();
	}



	//========================================
	//	アクティブ化情報
	//----------------------------------------
	private void SendActivate(int entryNumber, int level, BattleTeamDefs.EntryTeam senderTeam, List<int> targetList) {
		using(var buffer = PooledNetworkBuffer.Get()) {
			using(var writer = PooledNetworkWriter.Get(buffer)) {
				// Wire layout is four Int32 fields then count Int32 target numbers, and
				// ReceiveData reads them in the same order; targets [2, 5] give six values.
				writer.WriteInt32(entryNumber);// 起源者エントリ番号
				writer.WriteInt32(level);// レベル
				writer.WriteInt32((int)senderTeam);// 起源者チーム
				writer.WriteInt32(targetList.Count);// ターゲットのリスト
				foreach(var targetEntryNumber in targetList) {
					writer.WriteInt32(targetEntryNumber);
				}

				// Sent while the buffer is still inside its using block; with no handler
				// subscribed nothing is sent.
				netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.MiyomiChokureiActivate, buffer);
			}
		}
	}



	//========================================
	//	アクティブ化受信
	//----------------------------------------
	public void ReceiveData(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream) {
		if(command != NetworkingModulesControlEvent.ServerSendStreamCommand.MiyomiChokureiActivate)return;

		Debug.Log($"{GetType()} ReceiveData");
		using(var reader = PooledNetworkReader.Get(stream)) {
			int entryNumber = reader.ReadInt32();
			int level = reader.ReadInt32();
			var sendTeam = (BattleTeamDefs.EntryTeam)reader.ReadInt32();
			int count = reader.ReadInt32();
			Debug.Log($"{GetType()} entryNumber:{entryNumber} level:{level} senderTeam:{sendTeam} count:{count}");
			// The count is checked against the bytes still unread at four per target, so with 8
			// bytes left it may be at most 2; a negative or larger count drops the whole message.
			if(count < 0 || count > (stream.Length - stream.Position) / sizeof(int)) {
				Debug.LogWarning($"{GetType()} ReceiveData : invalid count {count}");
				return;
			}
			// Each target gets its own circle carrying the same sender, team and level.
			for(int i = 0; i < count; ++i) {
				int targetEntryNumber = reader.ReadInt32();
				Generate(entryNumber, level, sendTeam, targetEntryNumber);
			}
		}
	}



	//========================================
	//	有効化
	//----------------------------------------
	private void Generate(int entryNumber, int level, BattleTeamDefs.EntryTeam senderTeam, int targetEntryNumber) {
		// プールが足りない(要追加処理)
		if(dataPool.Count == 0) {
			// With the pool empty this target is skipped; later targets in the same message reach
			// the same check.
			Debug.LogError($"{GetType()} Activate : poolが足りない");
			return;
		}

		var units = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
		// Out-of-range entry numbers are rejected before indexing BattlePlayerUnits.
		if(targetEntryNumber < 0 || targetEntryNumber >= ((System.Collections.ICollection)units).Count) {
			Debug.LogWarning($"{GetType()} Activate : invalid targetEntryNumber {targetEntryNumber}");
			return;
		}

		// プールがあるなら支度
		data d = dataPool.Dequeue();
		d.senderEntryNumber = entryNumber;
		d.targetEntryNumber = targetEntryNumber;
		d.senderTeam = senderTeam;
		d.level = level;
		var player = (gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[targetEntryNumber]);
		d.obj.transform.position = player.Rigidbody.position;
		d.obj.SetActive(true);
		// FixedUpdate counts this down and applies the skill when it runs out.
		d.timer = ACTIVATE_TIME;
		d.enable = true;
		Rigidbody rb = d.obj.GetComponent<Rigidbody>();
		// Velocity left over from a previous use is cleared because FixedUpdate adds its nudge to
		// the current velocity.
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		activeDataList.Add(d);
	}



	//==============================
	//	FixedUpdate
	//------------------------------
	private void FixedUpdate() {
		// FixedUpdateから呼び出される前提の処理
		float dt = Time.fixedDeltaTime;
		removeList.Clear();

		foreach(var d in activeDataList) {
			// 帰移先の位置
			var player = (gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[d.targetEntryNumber]);
			// Full 3D offset from the circle to its target player; only its x and z parts steer
			// the circle.
			var diff3D = player.Rigidbody.position - d.obj.transform.position;
			float dis = diff3D.magnitude;

			// 現在速度情報
			Rigidbody rb = d.obj.GetComponent<Rigidbody>();

			// １秒間に移動できる速度
			// スタートからチェイススタートまで「時間」が経過すると
			// 十分な速さで移動できなくなるので調整用の値を動かしてバランスを取る?
			float slow = 0.02f;
			// Gain is slow within 1 unit, fast beyond 3, and linear between; at a distance of 2
			// the Lerp factor is 0.5, giving 0.045.
			float fast = 0.07f;
			float err;
			if(dis > 3f) {
				err = fast;
			}
			else if(dis < 1f) {
				err = slow;
			}
			else {
				err = Mathf.Lerp(slow, fast, (dis - 1f) / 2f);
			}
			float moveMagX = err;
			float moveMagZ = err;

			// Playerが移動方向と逆方向に移動しているとき、修正を激しくする
			if((rb.velocity.x > 0f && diff3D.x < 0f) ||
			(rb.velocity.x < 0f && diff3D.x > 0f)) {
				// When velocity on an axis points away from the target the gain on that axis is
				// multiplied by five, e.g. 0.07 becomes 0.35.
				moveMagX *= 5f;
			}
			if((rb.velocity.z > 0f && diff3D.z < 0f) ||
			(rb.velocity.z < 0f && diff3D.z > 0f)) {
				moveMagZ *= 5f;
			}

			// 次回速度ベクトル
			var nextVel = new Vector3(
				rb.velocity.x + diff3D.normalized.x * SPPED * moveMagX,
				0f,
				rb.velocity.z + diff3D.normalized.z * SPPED * moveMagZ);

			// nextVel already has y = 0, so the clamp works on horizontal speed: (6, 0, 6) has
			// length about 8.49, above 6, and is rescaled to about (4.24, 0, 4.24).
			var flatVel = nextVel;
			flatVel.y = 0f;
			if(flatVel.sqrMagnitude > MAX_SPPED * MAX_SPPED) {
				flatVel.Normalize();
				nextVel.x = flatVel.x * MAX_SPPED;
				nextVel.z = flatVel.z * MAX_SPPED;
			}

			// The next position is lifted to y = 20 so the 30-unit downward ray covers heights
			// from 20 down to -10.
			var nextPos = rb.position + nextVel * dt;
			nextPos.y = 20f;
			// 地面の判定のためのObjを厳密に定めていないので段差がある時に誤判定してガクついてしまう値なので段差が小さいものは無視する
			var list = Physics.RaycastAll(nextPos, Vector3.down, 30f, 512);
			// Among non-trigger Floor hits, the one whose height is closest to the target player's
			// height wins, so on stacked floors the circle follows the player's level.
			float nextY = float.MinValue;
			Quaternion nextR = new Quaternion();
			float yDiff = float.MaxValue;
			bool isFloat = false;
			foreach(var item in list) {
				if(item.collider.isTrigger == false) {
					// 地形属性を持っているかチェック
					var soa = StageObjectAttribute.FindStageObjectAttribute(item.collider.gameObject);
					if(soa != null && soa.type == StageObjectType.Floor) {
						float _yDiff = Mathf.Abs(item.point.y - player.Rigidbody.position.y);
						if(yDiff > _yDiff) {
							yDiff = _yDiff;
							nextR.SetFromToRotation(Vector3.up, item.normal);
							// The circle hovers FLOAT_IN_AIR_DISTANCE above the chosen floor
							// point.
							nextY = item.point.y + FLOAT_IN_AIR_DISTANCE;
							isFloat = true;
						}
					}
				}
			}
			// With no floor hit the height and tilt stay as they were.
			if(isFloat) {
				rb.position = new Vector3(rb.position.x, nextY, rb.position.z);
				// 地形に合わせて回転させる
				Vector3 rot = d.obj.transform.localEulerAngles;
				// Tilt on x and z eases 30% of the way toward the floor normal each step; the y
				// rotation is kept.
				rot.x = Mathf.LerpAngle(rot.x, nextR.eulerAngles.x, 0.3f);
				rot.z = Mathf.LerpAngle(rot.z, nextR.eulerAngles.z, 0.3f);
				d.obj.transform.localEulerAngles = rot;
			}
			rb.velocity = nextVel;

			// タイマー
			if(d.timer < dt) {
				d.timer = 0f;
				d.obj.SetActive(false);
				d.enable = false;

				// Every collider still inside the circle receives the skill with this circle's
				// sender and level; the list is emptied so the reused circle starts clean.
				if(hitList.ContainsKey(d.obj)) {
					var list2 = hitList[d.obj];
					if(list2.Count > 0) {
						foreach(var item in list2) {
							EnterSkill(item, d.senderEntryNumber, d.level);
						}
					}
					list2.Clear();
				}
				removeList.Add(d);
			}
			else {
				d.timer -= dt;
				// During the last 0.5 seconds PlayPreEffect is called on every step.
				if(d.timer <= 0.5f) {
					d.obj.PlayPreEffect();
				}
			}
		}

		// 削除対象をリストから削除する
		foreach(var item in removeList) {
			// Removal waits until after the loop because activeDataList was being enumerated.
			activeDataList.Remove(item);
			dataPool.Enqueue(item);
		}

		// スキル状態更新処理
		UpdateSkill(dt);
	}



	//==============================
	//	衝突
	//------------------------------
	private void OnPlayerEnter(MiyomiChokureiChaseObject obj, Collider col) {
		Debug.Log($"{GetType()} OnPlayerEnter");
		List<Collider> colList;
		if(hitList.ContainsKey(obj)) {
			colList = hitList[obj];
		}
		else {
			colList = new List<Collider>();
			hitList.Add(obj, colList);
		}

		// 要素を調べて末尾に追加
		if(colList.Exists(_item => _item == col) == false) {
			// Repeated enter events for one collider count once.
			colList.Add(col);
		}
	}



	//==============================
	//	離脱
	//------------------------------
	private void OnPlayerExit(MiyomiChokureiChaseObject obj, Collider col) {
		Debug.Log($"{GetType()} OnPlayerExit");
		// An exit for a circle that never recorded an enter only logs a warning.
		if(!hitList.ContainsKey(obj)) {
			Debug.LogWarning($"{GetType()} OnPlayerExit not contains", obj);
			return;
		}

		// 要素を削除
		hitList[obj].Remove(col);
	}



	//========================================
	//	衝突時に呼び出す
	//----------------------------------------
	private void EnterSkill(Collider col, int actEntryNumber, int level) {
		float effectTime = skillData.GetEffect2(level);
		bool isActivate = false;
		// An existing entry at zero has expired and restarts; a shorter remaining time is raised,
		// e.g. 1.5 left and 3 given becomes 3; otherwise nothing changes and OnSkillActivate is
		// not raised.
		if(skillEffectTable.ContainsKey(col)) {
			// 削除待ち
			if(skillEffectTable[col] <= float.Epsilon) {
				skillEffectTable[col] = effectTime;
				isActivate = true;
			}
			// 時間自体が伸びている場合
			else if(skillEffectTable[col] < effectTime) {
				skillEffectTable[col] = effectTime;
				isActivate = true;
			}
			// すでに効果中で時間が増えていない場合
			else {
				isActivate = false;
			}
		}
		else {
			// 未登録
			skillEffectTable.Add(col, effectTime);
			isActivate = true;
		}

		// スキル効果を開始
		if(isActivate) {
			CallbackUtil.InvokeSafety(OnSkillActivate, col, actEntryNumber, level);
		}
	}



	//========================================
	//	スキル効果更新
	//----------------------------------------
	private void UpdateSkill(float deltaTime) {
		if(skillEffectTable.Keys.Count == 0) {
			return;
		}

		// Keys are copied because assigning dictionary values while enumerating its Keys would
		// invalidate the enumerator.
		keyList.Clear();
		keyList.AddRange(skillEffectTable.Keys);
		foreach(var col in keyList) {
			bool isDeactibate = false;
			// 効果中なら時間を減らす
			if(skillEffectTable[col] >= float.Epsilon) {
				var time = skillEffectTable[col] - deltaTime;
				// 時間が切れたら効果を切って解除する
				if(time < float.Epsilon) {
					// Expired entries stay in the table at zero and are skipped on later steps, so
					// OnSkillDeactivate is raised once per expiry.
					skillEffectTable[col] = 0f;
					isDeactibate = true;
				}
				// 時間内だったら減らすだけにする
				else {
					skillEffectTable[col] = time;
				}
			}
			// 時間が切れていたら解除する
			if(isDeactibate) {
				CallbackUtil.InvokeSafety(OnSkillDeactivate, col);
			}
		}
	}
	/// <summary>
	/// Reused buffer so UpdateSkill does not allocate a key list each step.
	/// </summary>
	private List<Collider> keyList = new List<Collider>();


	//==============================
	//	スキルアクティブ化
	//------------------------------
	//	対象, 発動Entry, レベル
	public event Action<Collider, int, int> OnSkillActivate;


	//==============================
	//	スキル無効化
	//------------------------------
	public event Action<Collider> OnSkillDeactivate;



	/// <summary>
	/// State for one pooled circle: who sent it, whom it chases, its level, and the seconds left
	/// before it applies the skill.
	/// </summary>
	private class data {
		public bool enable;
		public MiyomiChokureiChaseObject obj;
		public int senderEntryNumber;
		public int targetEntryNumber;
		public BattleTeamDefs.EntryTeam senderTeam;
		public int level;

		public float timer;
	}
}
