/// <summary>
/// オンラインマッチングのチャットのモード
/// </summary>
public class MatchingChatMode {
	/// <summary>
	/// オンラインマッチングのチャットのモード
	/// </summary>
	public enum ChatMode {
		/// <summary>
		/// ひとチャット
		/// </summary>
		Hito,
		/// <summary>
		/// おにチャット
		/// </summary>
		Oni,
	}
}
