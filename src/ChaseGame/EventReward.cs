/*
 * Shows one reward popup, waits for a time limit or a skip, then closes it and credits the item.
 * Init must run before Play: it stores the item id, builds the popup for a count of 1 and clears
 * the skip flag that Play's wait checks. Play returns only after the popup reports it has
 * disappeared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UJKNET;
using ChaseGame.UserData;

namespace ChaseGame
{
	// Event5、6、7の報酬演出を担当
	class EventReward : MonoBehaviour, IEventPressSkip
	{
		// ジャックポット報酬通知
		[SerializeField]
		ItemAcquisitionPopup popup;

		[SerializeField]
		ButtonTrigger TouchTrigger;

		protected string RewardItem;
		protected bool IsSkipRequest = false;
		public bool IsSkipRequested
		{
			get { return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest; }
			set { IsSkipRequest = value; }
		}

		// 報酬情報の読込
		public virtual IEnumerator Init( ItemIconPool icon, string reward )
		{
			RewardItem = reward;

			popup.ItemIconPool = icon;
			popup.Rebuild( RewardItem, 1 );
			IsSkipRequest = false;
			yield return null;
		}

		// 報酬再生
		public virtual IEnumerator Play( float wait = 10f )
		{
			// リプレイなら表示を一瞬で終わらせる
			UJKIO.SetBoolean( BooleanOutputType.IsReplay, true );

			// 報酬の演出
			popup.Open();

			// 演出時間 or プレイヤーによるスキップ を待つ
			yield return new WaitWithCondition( wait, () =>
			{
				if ( IsSkipRequested ) return true;
				return false;
			} );

			UJKIO.SetBoolean( BooleanOutputType.IsReplay, false );

			// 報酬の終了演出
			popup.Close();

			// 報酬の加算
			AddReward( RewardItem );

			// 消えるの待ち
			yield return new WaitWhile( () => !popup.IsDisappeared );

			// Extra half-second pause after the popup is gone, before control returns to the
			// caller.
			yield return new WaitForSeconds( 0.5f );
		}

		protected virtual void AddReward( string item )
		{
			// Adds one unit of the item, matching the count of 1 the popup was built with.
			XrpcDataManager.Instance.Add( item, 1 );
		}
	}
}
