using UnityEngine;

/// <summary>
/// マッチングの状態を扱うクラス
/// </summary>
public class MatchingEntity {
	/// <summary>
	/// チャットのモード
	/// </summary>
	MatchingChatMode.ChatMode chatMode;
	/// <summary>
	/// 最後にチャットのメッセージを送信した時間
	/// </summary>
	float lastSendChatMessageTime = 0;

	/// <summary>
	/// チャットのモードを切り替える
	/// </summary>
	/// <returns></returns>
	public MatchingChatMode.ChatMode ChangeChatMode() {
		// Toggles between Hito and Oni; a new entity starts at Hito, the enum default, so the
		// first call gives Oni.
		chatMode = chatMode == MatchingChatMode.ChatMode.Hito ? MatchingChatMode.ChatMode.Oni : MatchingChatMode.ChatMode.Hito;
		return chatMode;
	}

	/// <summary>
	/// チャットのメッセージを送信可能かどうか
	/// </summary>
	/// <returns></returns>
	public bool SendableChatMessage() {
		var time = Time.time;
		// Allows one message per more than 3 seconds of Time.time and records the time only when a
		// send is allowed. Starting at 0, the first send is blocked for the first 3 seconds after
		// launch.
		if( MatchingEntityDefines.SendableChatMessageSpan < time - lastSendChatMessageTime ) {
			lastSendChatMessageTime = time;
			return true;
		}
		return false;
	}
}
