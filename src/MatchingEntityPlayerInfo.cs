using UnityEngine;

/// <summary>
/// マッチングエンティティのプレイヤー情報
/// </summary>
public class MatchingEntityPlayerInfo {
	/// <summary>
	/// 自分自身かどうか
	/// </summary>
	public bool IsYou;
	/// <summary>
	/// プレイヤーのアイコンスプライト
	/// </summary>
	public Sprite IconSprite;
	/// <summary>
	/// プレイヤーのランクスプライト
	/// </summary>
	public Sprite RankSprite;
	/// <summary>
	/// 所持スキル１
	/// </summary>
	public string Skill1String = string.Empty;
	/// <summary>
	/// 所持スキル２
	/// </summary>
	public string Skill2String = string.Empty;
	/// <summary>
	/// プレイヤーの称号文字列
	/// </summary>
	public string TitleString = string.Empty;
	/// <summary>
	/// プレイヤー名文字列
	/// </summary>
	public string NameString = string.Empty;
	/// <summary>
	/// ヒトキャラクターのGameObject
	/// </summary>
	public GameObject CharacterHitoGameObject;
	/// <summary>
	/// オニキャラクターのGameObject
	/// </summary>
	public GameObject CharacterOniGameObject;
}
