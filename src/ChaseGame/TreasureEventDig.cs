/*
 * Shutter for the dig result. After the closed callback, a miss opens with the ordinary open
 * animation and a hit uses the success trigger instead; both wait for the opened callback. The
 * Call methods only play sounds.
 */
using System.Collections;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// 宝箱演出
	/// </summary>
	class TreasureEventDig : EventShutter
	{
		[SerializeField]
		string animOkTrigger;

		public IEnumerator Open( bool isTreasure )
		{
			// 宝箱ではない
			if ( !isTreasure )
			{
				yield return Open();
			}
			else
			{
				yield return new WaitUntil( () => IsClosed );

				anim.SetTrigger( animOkTrigger );
				IsClosed = false;
				yield return new WaitUntil( () => IsOpened );
			}
		}

		public void CallDigSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_EVT_TRESURE2" );
		}

		public void CallDigSuccessSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_EVT_TRESURE3" );
			OBLAZAAudio.PlaySysVox( "W_TRESURE2" );
		}

		public void CallDigFailedSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_EVT_TRESURE4" );
			OBLAZAAudio.PlaySysVox( "W_TRESURE3" );
		}
	}
}
