/*
 * Disposable output sink for the tutorial. It is wired to tutorial and networking event hubs and
 * given the game UI receivers, then told when the stage name shows, when roles change and when a
 * unit goes down.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
  namespace Tutorial
  {
    /// <summary>
    /// チュートリアルの出力データの集合
    /// </summary>
    public interface IOutputTutorial : global::System.IDisposable
    {
      void SetEvent(TutorialEventHub eh, NetworkingEventHub networkingEventHub);
      Task GameUIEventReceiver(ChaseGame.GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER);
      void OnPlayTutorialStageName();//チュートリアルステージ名表示開始
      /// <summary>
      /// Only the close step takes isServer and returns a Task for the caller to await; the
      /// matching open step returns void.
      /// </summary>
      Task OnChangeRoleShutterClose(GameConstants.Role teamRole, bool isServer);
      void OnChangeRoleShutterOpen(GameConstants.Role teamRole);

      /// <summary>
      /// Takes two entry numbers: the one that did the downing and the one that was downed.
      /// </summary>
      void OnDown(int killerEntryNumber, int targetEntryNumber);//破壊指示用
    }
  }
}
