/*
 * Disposable battle output contract. It is given a networking event hub and the UI receivers, then
 * told about role swaps, escape state, the start demo steps, overtime, sudden death, win, lose or
 * draw, the goal cut scene and game end.
 */
using System.Threading.Tasks;

/// <summary>
/// バトル中の出力
/// </summary>
public interface IOutputBattle : System.IDisposable
{
  void SetEnv(NetworkingEventHub eh);

  Task GameUIEventReceiver(ChaseGame.GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER);

  /// <summary>
  /// The close, swap and open-wait steps return Tasks the caller can await; OnChangeRoleShutterOpen
  /// and OnChangeRoleFinished return void.
  /// </summary>
  Task OnChangeRoleShutterClose(ChaseGame.GameConstants.Role teamRole);
  Task SwapRole(ChaseGame.GameConstants.Role teamRole, bool isServer);
  Task OnChangeRoleShutterOpenWait(ChaseGame.GameConstants.Role teamRole);
  void OnChangeRoleShutterOpen(ChaseGame.GameConstants.Role teamRole);
  void OnChangeRoleFinished(ChaseGame.GameConstants.Role teamRole);

  void OnChangeEscapePossible(bool possible);

  void OnGameStartDemo();
  void OnGameStartDemoEnterUI();
  void OnGameStartReady();
  void OnGameStartGo();

  void OnIntoOverTime();
  void OnIntoSuddenDeath();


  void OnBattleWin();
  void OnBattleLose();
  void OnBattleDraw();

  /// <summary>
  /// The goal cut scene gets a win type and a character id; game end gets the win type and the
  /// settle type.
  /// </summary>
  void OnGoalCutScene(ChaseGame.GameConstants.WINTYPE wt, int charaID);
  void OnGameEnd(ChaseGame.GameConstants.WINTYPE wt, ChaseGame.GameConstants.SETTLETYPE st);
}
