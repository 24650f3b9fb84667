/*
 * Opening shutter for the treasure event. On the first event it inserts an intro between close and
 * open, held for introWait seconds or until skipped; otherwise it runs the base open. On both
 * paths the animator object is deactivated once open, so the shutter no longer covers the scene.
 * The Call methods only play the title and window sounds.
 */
using System.Collections;
using UnityEngine;

namespace ChaseGame
{
	// Event5、6、7のイントロを担当
	class TreasureEventOP : EventShutter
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
			get { return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest; }
			set { IsSkipRequest = value; }
		}

		public IEnumerator Open( bool isFirstEvent )
		{
			// 最初の一回のみタイトル画面
			if ( !isFirstEvent )
			{
				yield return Open();
				// Hides the shutter once the ordinary open finishes.
				anim.gameObject.SetActive( false );
			}
			else
			{
				// 閉じるのを待つ
				yield return new WaitUntil( () => IsClosed );

				// イントロ演出からイベントを始める
				anim.SetTrigger( animIntroCloseTrigger );
				// Cleared after each trigger so the following wait needs a new closed callback
				// from the animation.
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

				anim.gameObject.SetActive( false );
			}
		}


		public void CallTitleVoice()
		{
			OBLAZAAudio.PlaySysVox( "W_TRESURE1" );
		}

		public void CallTitleSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_EVT_TRESURE5" );
		}

		public void CallIntroOpenSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_SYS_WINDOW1" );
		}

		public void CallIntroCloseSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_SYS_WINDOW2" );
		}
	}
}
