/*
 * Adds a first-event-only intro to the shutter; on later events it uses the base open sequence.
 * Animation events from EventShutter set IsClosed and IsOpened. Each wait below resumes only after
 * such a callback, so the flag is cleared right after each trigger. The intro is held for
 * introWait seconds or until a skip is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
	// Event5、6、7のイントロを担当
	public class EventIntroTitle : EventShutter
	{
		/// <summary>
		/// Animatorのトリガー
		/// </summary>
		[SerializeField]
		string animIntroCloseTrigger;

		/// <summary>
		/// Animatorのトリガー
		/// </summary>
		[SerializeField]
		string animIntroOpenTrigger;

		/// <summary>
		/// イントロの演出を見せる時間
		/// </summary>
		[SerializeField]
		float introWait;

		[SerializeField]
		ButtonTrigger TouchTrigger;

		// イントロのスキップ
		bool IsSkipRequest = false;
		public bool IsSkipRequested
		{
			// True while the decide input, the touch button or a flag set by code is active;
			// polled each frame by the intro wait.
			get { return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest; }
			set { IsSkipRequest = value; }
		}

		public IEnumerator Open( bool isFirstEvent )
		{
			// 最初の一回のみタイトル画面
			if ( !isFirstEvent )
			{
				yield return Open();
			}
			else
			{
				// 閉じるのを待つ
				yield return new WaitUntil( () => IsClosed );

				// イントロ演出からイベントを始める
				anim.SetTrigger( animIntroCloseTrigger );
				// Cleared so the next wait needs a fresh closed callback from the intro animation,
				// not the one already received.
				IsClosed = false;

				// 閉じている状態を待つ
				yield return new WaitUntil( () => IsClosed );

				// イントロの表示時間 or スキップリクエスト待ち
				yield return new WaitWithCondition( introWait, () =>
				{
					if ( IsSkipRequested ) return true;
					return false;
				} );

				// イントロ演出後イベント開始
				anim.SetTrigger( animIntroOpenTrigger );
				IsClosed = false;

				// 開いている状態を待つ
				yield return new WaitUntil( () => IsOpened );
			}
		}
	}
}
