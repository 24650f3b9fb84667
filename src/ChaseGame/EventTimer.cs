using System;
using System.Collections;
using System.Collections.Generic;
using ChaseGame.Timer;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// Event 5、6、7 用のイベントタイマー
	/// ゲーム本編のタイマーを、ユーザーの手動制御用にイベントに変換したもの
	/// </summary>
	public class EventTimer : MonoBehaviour
	{
		[SerializeField] protected TimerSystem timerSystem;
		[SerializeField] protected TimerObject timerObject;

		/// <summary>
		/// タイマーを指定した時間でセットする
		/// </summary>
		/// <param name="timer">タイマーの時間(秒単位)</param>
		public virtual void SetTimer( float timer )
		{
			timerObject.gameObject.SetActive( true );

			// TimerSystemにイベント用のタイマーシステムのインスタンスを入れておく
			timerObject.SetTimerSystem( timerSystem );    // タイマー情報
			// This overload always plays the countdown sound. Use the other overload for a silent
			// timer.
			timerObject.PlayCountSfx();                   // タイマーSFX

			// スタート + 即ポーズ
			timerSystem.StartTimer( timer );      // タイマーはタイマー情報のstateで通しで管理
			// The timer is paused right after it is set. It counts only when StartTimer is called,
			// so setting a timer and starting it are separate steps.
			timerSystem.PauseTimer();              // 即Pause、Eventからの合図で動くから
		}

		/// <summary>
		/// タイマーを指定した時間でセットする
		/// </summary>
		/// <param name="timer">タイマーの時間(秒単位)</param>
		/// <param name="isCountDown">カウントダウンするかどうか</param>
		public virtual void SetTimer( float timer, bool isCountDown )
		{
			timerObject.gameObject.SetActive( true );

			// TimerSystemにイベント用のタイマーシステムのインスタンスを入れておく
			timerObject.SetTimerSystem( timerSystem );

			// A timer that does not count down has its countdown sound stopped, so a sound from an
			// earlier countdown does not carry on.
			if ( isCountDown ) timerObject.PlayCountSfx();
			else timerObject.StopCountSfx();

			// スタート + 即ポーズ
			timerSystem.StartTimer( timer );      // タイマーはタイマー情報のstateで通しで管理
			timerSystem.PauseTimer();              // 即Pause、Eventからの合図で動くから
		}

		/// <summary>
		/// タイマーを開始する
		/// </summary>
		public void StartTimer()
		{
			timerSystem.ResumeTimer();
		}

		/// <summary>
		/// コールバック付きでタイマーを開始する
		/// </summary>
		public void StartTimer( Action TimeUpCallback )
		{
			StartTimer();

			// The callback runs once, on the first frame IsTimeUp is true. If this object is
			// disabled first, the coroutine stops and the callback never runs.
			StartCoroutine( CoWaitTimeUp( TimeUpCallback ) );
		}

		private IEnumerator CoWaitTimeUp( Action callback )
		{
			yield return new WaitUntil( () => IsTimeUp );
			callback.InvokeSafety();
		}

		/// <summary>
		/// タイマーを止める
		/// </summary>
		public void PauseTimer()
		{
			timerSystem.PauseTimer();
		}

		/// <summary>
		/// タイマーを停止する(終了演出等もなく即座に終える)
		/// </summary>
		public void StopTimer()
		{
			timerSystem.PauseTimer();
			// The timer object is hidden as well as paused. The next SetTimer shows it again.
			timerObject.gameObject.SetActive( false );
		}

		/// <summary>
		/// タイムアップしたかどうか
		/// </summary>
		public bool IsTimeUp => timerSystem.IsFinish;
	}
}
