/// <summary>
/// マッチングエンティティの定義
/// </summary>
public class MatchingEntityDefines {
	/// <summary>
	/// チーム
	/// </summary>
	public enum MatchingTeams {
		/// <summary>
		/// 自分のチーム
		/// </summary>
		Yours,
		/// <summary>
		/// 敵チーム
		/// </summary>
		Enemys,
	}

	/// <summary>
	/// チャットメッセージ送信可能な間隔
	/// </summary>
	public const float SendableChatMessageSpan = 3f;
}
