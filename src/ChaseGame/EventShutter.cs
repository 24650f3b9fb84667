/*
 * Drives an Animator-based shutter through close and open, using flags that animation events set
 * through the AnimationCall methods. Close starts the close animation and records when it began.
 * Open then waits for the closed callback, holds closed for any remaining minimum time, triggers
 * the open animation and returns once the opened callback fires. Subclasses reuse the same flags
 * for extra stages.
 */
using System.Collections;
using ChaseGame.UserData;
using UJKNET;
using UnityEngine;

namespace ChaseGame
{
	// シャッターを開閉するためのクラス
	public class EventShutter : MonoBehaviour
	{
		[SerializeField] protected Animator anim = null;
		[SerializeField] protected string animCloseTrigger = null;
		[SerializeField] protected string animOpenTrigger = null;

		protected float startTime = 0f;
		protected float requireTime = 0f;

		/// <summary>
		/// 閉じたフラグ
		/// </summary>
		public bool IsClosed { get; protected set; } = false;

		/// <summary>
		/// 開いたフラグ
		/// </summary>
		public bool IsOpened { get; protected set; } = false;

		/// <summary>
		/// シャッターを閉じる
		/// </summary>
		/// <param name="time">閉じる状態にする最低時間</param>
		public void Close( float time = 0f )
		{
			requireTime = time;
			startTime = Time.time;
			IsClosed = false;
			anim.SetTrigger( animCloseTrigger );
			IsOpened = false;
		}

		/// <summary>
		/// シャッターを開く
		/// </summary>
		/// <returns>閉じてから開くためのコルーチン</returns>
		public virtual IEnumerator Open()
		{
			yield return new WaitUntil( () => IsClosed );

			// 最低表示時間があれば待つ
			float restTime = requireTime - ( Time.time - startTime );
			// Remaining hold time: Close(3) followed by a closed callback 1.2 s later gives
			// restTime 1.8; if closing took longer than the minimum, there is no wait.
			if ( restTime > 0f ) yield return new WaitForSeconds( restTime );

			anim.SetTrigger( animOpenTrigger );
			IsClosed = false;
			yield return new WaitUntil( () => IsOpened );
		}

		// Animation側からのsync用
		/// <summary>
		/// 開いたフラグを立てる
		/// </summary>
		public void AnimationCallOpend()
		{
			IsOpened = true;
		}

		/// <summary>
		/// 閉じたフラグを立てる
		/// </summary>
		public void AnimationCallClosed()
		{
			IsClosed = true;
		}

		public void Finish()
		{
			gameObject.SetActive( false );
		}
	}
}
