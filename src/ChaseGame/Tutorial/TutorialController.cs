using System.Threading.Tasks;
using UnityEngine;

namespace ChaseGame.Tutorial
{
	public class TutorialController : MonoBehaviour
	{
		/// <summary>
		/// TutorialのUseCase
		/// </summary>
		public IInputTutorial UseCase { get; set; }

		/// <summary>
		/// 破棄時に呼び出し
		/// </summary>
		void OnDisable()
	    {
			// UseCase may never have been assigned, so disabling the controller still works
			// without one.
			UseCase?.Dispose();
	    }

		/// <summary>
		/// UIとUseCaseをつなげる
		/// </summary>
		/// <param name="guiER">ゲームUIイベント受信</param>
		/// <param name="bcvER">バトル状況ボイスイベント受信</param>
		/// <param name="callback">終了時コールバック</param>
		/// <returns>処理終了</returns>
		public async Task ActionStart(GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER, global::System.Action callback)
		{
			// The callback runs only after LoadedUI has finished being awaited through the
			// exception-catching wrapper.
			await ASyncExceptionCatch.Await(UseCase.LoadedUI(guiER, bcvER));
			Debug.Log($"{GetType()} LoadedUI");
			Debug.Log($"{GetType()} phaseChanged");

			callback?.Invoke();
		}
	}
}
