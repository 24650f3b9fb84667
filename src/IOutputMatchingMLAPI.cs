/*
 * Output side of MLAPI matching, set up with an event hub. It handles the room choice, lobby time
 * and BGM, player names, characters, roles and chat, name plates and ready counts, and ends with a
 * role change and finish. Waiting for the room choice, closing ready, the role change and finish
 * all return Tasks for the caller to await. SelectedMode and SelectedServerIpAddress hold the
 * answer to the room choice. Ready choices come back through the settable OnReady callback, not
 * through a return value.
 */
using System.Threading.Tasks;

/// <summary>
/// マッチング情報のモジュール出力インターフェース
/// </summary>
public interface IOutputMatchingMLAPI : System.IDisposable
{
  //-----------------------------------------------------
  // 初期設定
  //-----------------------------------------------------

  void SetEnv(NetworkingEventHub eh);

  //-----------------------------------------------------
  // 終了設定
  //-----------------------------------------------------

  void MainWipeOut();
  /// <summary>
  /// Both wipe-out calls return void, so no caller can wait for them.
  /// </summary>
  void SubWipeOut();

  //-----------------------------------------------------
  // 部屋選択
  //-----------------------------------------------------

  // 部屋選択の返答
  SelectMatchMakeModePresenter.Mode SelectedMode { get; }
  // ローカル通信で部屋を作る場合は、参加側のIPアドレスを入力
  string SelectedServerIpAddress { get; }

  // 返答を待つ
  Task WaitSelectMatchMakeMode();
  // バトルタイプ選択を行う
  void SelectReadyType();
  // マッチング時のBGM取得
  string GetSelectedMatchingBGM();

  // BGM再生
  void PlayBGM(int bgm);

  // 残り時間
  void LobbyTimeRemain(int timeRemain);
  // のこり時間が規定の時間を切りました
  void LobbyHarryUp();

  // プレイヤー名を変更する
  void SetPlayerName(int entryNumber, string name, int titleID, int clientEntryNumber);

  // キャラクターを変更時
  void SetCharacterId(int entryNumber, int charaId, int clientEntryNumber);

  // プレイヤーネームプレートの生成
  void CreatePlayerNamePlate(IBattlePlayerUnit player, int entryNumber, IMatchingPlayerDataStore.IMatchingPlayerData playerData);
  // プレイヤーネームプレートの生成
  void CreateOtherNamePlate(IBattlePlayerUnit player, int entryNumber, IMatchingPlayerDataStore.IMatchingPlayerData playerData);

  /// <summary>
  /// Takes no entry number, unlike the two create calls.
  /// </summary>
  void DeleteNamePlate();

  // 参加UIのUI表示を変更
  void SetMatchingButtonAvailable(bool isEnable);
  // 全国ボディーガードの参加UI表示を変更
  void SetMatchingUIEnable(bool isEnable);

  /// <summary>
  /// Like SetPlayerName, SetCharacterId and ShowChat, it takes the entry number that changed plus a
  /// separate clientEntryNumber.
  /// </summary>
  void LobbyChangeRole(int entryNumber, ChaseGame.GameConstants.Role role, int clientEntryNumber);
  /// <summary>
  /// The chat id lists come split by role, one for getters and one for chasers.
  /// </summary>
  void SetCustomizeChatIdList(System.Collections.Generic.List<int> getterChatIdList, System.Collections.Generic.List<int> chaserChatIdList);

  /// <summary>
  /// Receives both skill ids and both skill names together with the starting role.
  /// </summary>
  void skillInitialize(int idSp, int idGen, string skillNameSp, string skillNameGen, ChaseGame.GameConstants.Role startRole);


  void ShowChat(int entryNumber, int chatId, int clientEntryNumber);

  /// <summary>
  /// Read-only, as is TeamMake; RoleChange also takes its own isSkipDemo argument.
  /// </summary>
  bool IsSkipDemo { get; }

  MatchingMlapiEntityDefines.E_TeamMake TeamMake { get; }

  void HostMode(bool isHost);


  /// <summary>
  /// Takes four separate counts: ready, connected, human and member.
  /// </summary>
  void ReadyCount(int readyCount, int connectCount, int humanCount, int memberCount);

  /// <summary>
  /// Settable callback that hands a ReadyType back to whoever set it.
  /// </summary>
  System.Action<MatchingMlapiEntityDefines.ReadyType> OnReady { get; set; }

  Task ReadyClose();
  /// <summary>
  /// Takes a UI data store, the client's character id, the role and a demo-skip flag, and returns a
  /// Task for the caller to await.
  /// </summary>
  Task RoleChange(IBattlePlayerForUIDataStore iBPFUI, int clientCharaId, ChaseGame.GameConstants.Role role, bool isSkipDemo);
  Task Finish();
}
