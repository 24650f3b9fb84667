/*
 * A bomb object with an id, the entry number it acts for and a countdown. Activate shows it at a
 * position with a lifetime, Deativate hides the whole GameObject, and PastTime advances the
 * countdown and returns what is left. Trigger contacts with objects tagged "Player" go out through
 * OnTriggerEnteredPlayer, and any physical collision plays a 3D sound.
 */
using System;
using UnityEngine;
using MLAPI.Serialization;


public class PineBomb : MonoBehaviour, IPineBomb {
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
		// Enabled before its fields are set, so it becomes visible and collidable at the new
		// position.
		gameObject.SetActive(true);
		this.id = id;
		gameObject.transform.position = position;
		LeftTime = lifeTime;
		ActEntryNumber = actEntryNum;
	}
	//========================================
	//	触らなくしたり消えたりする
	//----------------------------------------
	public void Deativate() {
		gameObject.SetActive(false);
	}
	//========================================
	//	時間経過
	//----------------------------------------
	public float PastTime(float dt) {
		// Clamped at zero: 0.3 left with a step of 0.5 gives 0, not -0.2.
		LeftTime = ((LeftTime < dt) ? 0f : LeftTime - dt);
		return LeftTime;
	}
	//========================================
	//	衝突
	//----------------------------------------
	private void OnTriggerEnter(Collider other) {
		Debug.Log($"{GetType()} OTE:cId{id} {other.name} {other.tag}");
		// No entry-number filtering happens here; the callback receives every Player-tagged
		// trigger.
		if(other.tag == "Player") {
			Debug.Log($"{GetType()} is Player");
			OnTriggerEnteredPlayer?.Invoke(this, other);
		}
	}
	private void OnCollisionEnter(Collision other) {
		Debug.Log($"{GetType()} OCE:cId{id} {other.collider.name} {other.collider.tag}");
		
		UJKAudio.Play3DSfx("SFX_BTL_004_SKILL2", gameObject);
	}
	//========================================
	//	プレイヤーと接触した
	//----------------------------------------
	//	自分, 衝突相手
	public Action<PineBomb, Collider> OnTriggerEnteredPlayer { get; set; }
	//========================================
	//	生存時間が０になった
	//----------------------------------------
	//	自分
	public Action<PineBomb> OnReachTimeLimit { get; set; }


	//========================================
	//	ローカル変数
	//----------------------------------------
	private int id = int.MinValue;
	/// <summary>
	/// Both id and actEntryNumber hold placeholder values until Activate sets them.
	/// </summary>
	private int actEntryNumber = -1;
}
