using System.Threading.Tasks;
using UnityEngine;

namespace ChaseGame
{
  namespace Tutorial
  {
    /// <summary>
    /// チュートリアル制御用
    /// </summary>
    public interface IInputTutorial : global::System.IDisposable
    {
      /// <summary>
      /// UI（出力） の読み込みが終わったことを伝える（入力）
      /// </summary>
      Task LoadedUI(GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER);
    }
  }
}
