/*
 * Connects tutorial data access and output: LoadedUI notifies the data access side, then awaits
 * the output's wiring of the two UI event receivers, and Dispose releases output and drops both
 * references.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using ChaseGame.Tutorial;

namespace ChaseGame.Tutorial
{
  public class TutorialUseCase : IInputTutorial
  {
    /// <summary> 出力インターフェイス </summary>
    private IOutputTutorial output;
    /// <summary> チュートリアルデータインターフェイス </summary>
    private IDataAccessTutorial dataAccess;

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <returns>なし。</returns>
    public TutorialUseCase(TutorialEventHub eh, IOutputTutorial o, IDataAccessTutorial da)
    {
      output = o;
      dataAccess = da;
    }

    /// <summary>
    /// メモリ破棄時の処理。
    /// <para>リソース解放など</para>
    /// </summary> 
    /// <returns>なし</returns>
    public void Dispose()
    {
      // Output is disposed only if set and then cleared, so a second Dispose leaves it alone;
      // LoadedUI after Dispose would hit the cleared fields.
      output?.Dispose();
      output = null;
      dataAccess = null;
    }

    /// <summary>
    /// UIのload完了時の処理。
    /// </summary>
    /// <param name="guiER">GameUIEventReceiver</param>
    /// <param name="bcvER">通知処理を行うViewインスタンス</param>
    /// <returns>なし</returns>
    public async Task LoadedUI(GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER)
    {
      Debug.Log($"{GetType()} LoadedUI start");
      dataAccess.LoadedUI();
      await ASyncExceptionCatch.Await(output.GameUIEventReceiver(guiER, bcvER));

      Debug.Log($"{GetType()} LoadedUI end");
    }
  }
}
