/*
 * Implements IOutputMatching by forwarding each call to view components through a
 * MatchingPresenterEventSO: player plates, 3D characters, chat and coin toss. Handlers are
 * attached in OnEnable and removed in OnDisable, so events reach the views only while this
 * component is enabled.
 */
using ChaseGame;
using ChaseGame.UserData;
using UnityEngine;

public class MatchingPresenter : MonoBehaviour , IOutputMatching {
	// インスペクタ
	[SerializeField]
	private MatchingPresenterPlates FPlates = null;

	[SerializeField]
	private MatchingPresenter3DCharas F3DCharas = null;

	[SerializeField]
	private MatchingPresenterChat FChat = null;

	[SerializeField]
	private MatchingPresenterCointoss FCointoss = null;

	// メンバ変数
	private MatchingPresenterEventSO FPresenterEvent = new MatchingPresenterEventSO();


	// 初期化処理
	void Awake() {
	}

	void OnEnable() {
		// EntryPlayer has three handlers that run in the order they were added, so the plate is
		// filled first, then the character object is registered, and only after that is it placed.
		FPresenterEvent.EntryPlayer += FPlates.EntryPlayer;
		FPresenterEvent.EntryPlayer += F3DCharas.RegistryCharaObj;
		FPresenterEvent.EntryPlayer += F3DCharas.PlacementCharacter;
		FPresenterEvent.ChatMessage += FChat.ChatMessage;
		FPresenterEvent.Cointoss += FCointoss.PlayCointoss;
		FPresenterEvent.ModelChange += F3DCharas.ChangePlayerRole;
	}

	void OnDisable() {
		// Removal mirrors OnEnable, so disabling and enabling again does not add duplicate
		// handlers.
		FPresenterEvent.EntryPlayer -= FPlates.EntryPlayer;
		FPresenterEvent.EntryPlayer -= F3DCharas.RegistryCharaObj;
		FPresenterEvent.EntryPlayer -= F3DCharas.PlacementCharacter;
		FPresenterEvent.ChatMessage -= FChat.ChatMessage;
		FPresenterEvent.Cointoss -= FCointoss.PlayCointoss;
		FPresenterEvent.ModelChange -= F3DCharas.ChangePlayerRole;
	}

	#region インターフェース関数 IOutputMatching
	public void SetEntryPlayer( MatchingEntityDefines.MatchingTeams team , int number , MatchingEntityPlayerInfo playerInfo ) {
		// One entry call updates the plate and the 3D character for the given team and slot
		// number.
		FPresenterEvent.EntryPlayer( team , number , playerInfo );
	}

	public void ChangeChatMode( MatchingChatMode.ChatMode mode ) {
		FPresenterEvent.ChangeChatMode( mode );
	}

	public void RecvChatMessage( MatchingEntityDefines.MatchingTeams team , int entryNumber , int messageNumber ) {
		// The chat message is identified by team, entry number and message number, and not by
		// text.
		FPresenterEvent.ChatMessage.Invoke( team , entryNumber , messageNumber );
	}

	public void PlayCointoss( GameConstants.Role role ) {
		FPresenterEvent.Cointoss.Invoke( role );
	}

	public void ChangePlayerModel( GameConstants.Role myRole ) {
		// Passes the player's own role to the 3D character view to switch models.
		FPresenterEvent.ModelChange.Invoke( myRole );
	}
	#endregion
}
