/*
 * The blast stage of the bomb: Activate turns on the collision sphere and the particle effect,
 * positions it, sets its lifetime and plays a 3D sound. Deativate turns off only the collision
 * sphere, leaving the GameObject and effect as they are. PastTime counts the lifetime down with a
 * floor of zero. Trigger contacts tagged "Player" or "Bomb" go to separate callbacks, Player
 * checked first and other tags ignored.
 */
using System;
using UnityEngine;


public class PineBombBlast : MonoBehaviour, IPineBomb {
	/// <summary>
	/// Its GameObject is enabled on Activate and is not disabled by Deativate.
	/// </summary>
	[SerializeField] private ParticleSystem effect;
	/// <summary>
	/// Child object that carries the blast's collision; toggling it switches the blast's contacts
	/// on and off.
	/// </summary>
	[SerializeField] private GameObject sphereCol;
	private BattleTeamDefs.EntryTeam m_team;
	//========================================
	//	IDプロパティ
	//----------------------------------------
	public int Id { get { return id; } }
	//========================================
	//	生存時間
	//----------------------------------------
	public float LeftTime { get; private set; }
	//========================================
	//	影響を受けるエントリー番号(この番号のプレイヤー以外とあたり判定する)
	//----------------------------------------
	public int ActEntryNumber { get { return actEntryNumber; } private set { actEntryNumber = value; } }
	//========================================
	//	有効化
	//----------------------------------------
	public void Activate(int id, int actEntryNum, Vector3 position, float lifeTime) {
		sphereCol.SetActive(true);
		this.id = id;
		gameObject.transform.position = position;
		LeftTime = lifeTime;
		ActEntryNumber = actEntryNum;
		// The effect object is enabled but not explicitly restarted here.
		effect.transform.gameObject.SetActive(true);
		UJKAudio.Play3DSfx("SFX_BTL_004_SKILL3", gameObject);
	}
	//========================================
	//	触らなくしたり消えたりする
	//----------------------------------------
	public void Deativate() {
		// Only the collider object is turned off, so this component and its effect stay active.
		sphereCol.SetActive(false);
	}
	//========================================
	//	時間経過
	//----------------------------------------
	public float PastTime(float dt) {
		// Same countdown rule as PineBomb: 0.3 left with a step of 0.5 gives 0.
		LeftTime = ((LeftTime < dt) ? 0f : LeftTime - dt);
		return LeftTime;
	}
	//========================================
	//	衝突
	//----------------------------------------
	private void OnTriggerEnter(Collider other) {
		Debug.Log($"{GetType()} OTE:cId{id} {other.name} {other.tag}");
		if(other.tag == "Player") {
			Debug.Log($"{GetType()} OTE is Player");
			OnTriggerEnteredPlayer?.Invoke(this, other);
			return;
		}
		// Contacts with other Bomb-tagged objects are passed on so the caller can react to them.
		if(other.tag == "Bomb") {
			Debug.Log($"{GetType()} OTE is Bomb");
			OnTriggerEnteredBomb?.Invoke(this, other);
			return;
		}
	}
	//========================================
	//	プレイヤーと接触した
	//----------------------------------------
	//	自分, 衝突相手
	public Action<PineBombBlast, Collider> OnTriggerEnteredPlayer { get; set; }
	//	自分, 衝突相手
	public Action<PineBombBlast, Collider> OnTriggerEnteredBomb { get; set; }
	//========================================
	//	生存時間が０になった
	//----------------------------------------
	//	自分
	public Action<PineBombBlast> OnReachTimeLimit { get; set; }


	//========================================
	//	ローカル変数
	//----------------------------------------
	private int id = int.MinValue;
	private int actEntryNumber = -1;
}
