/*
 * Chooses and plays the reward presentation for one item. Skills or abilities the player already
 * holds at a nonzero level get the level-up dialog; any other item gets the item popup. Init
 * stores the chosen coroutine in RewardPopup, and Play runs it with the touch guard shown, then
 * credits the item and hides the guard. Each presentation routine clears the skip flag at its
 * start, so an earlier skip does not carry over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UJKNET;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame
{
	// Event5、6、7の報酬演出を担当
	class EventTotalReward : MonoBehaviour, IEventPressSkip
	{
		// 報酬通知
		[SerializeField]
		ItemAcquisitionPopup ItemPopup;

		// レベルアップ通知
		[SerializeField]
		SkillAbilityLevelupDialog LevelupDialog;

		[SerializeField]
		ButtonTrigger TouchTrigger;

		[SerializeField]
		GameObject TouchGuard;

		protected string RewardItem;
		/// <summary>
		/// Presentation coroutine chosen by Init and called by Play with the item id and display
		/// time; it is null until Init runs.
		/// </summary>
		private Func<string, float, IEnumerator> RewardPopup;
		protected bool IsSkipRequest = false;

		public bool IsSkipRequested
		{
			get { return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest; }
			set { IsSkipRequest = value; }
		}

		public void Start()
		{
			// The guard is optional; it is hidden at start and shown only while Play runs.
			if ( TouchGuard != null ) TouchGuard.SetActive( false );
		}

		// 報酬情報の読込
		public virtual IEnumerator Init( ItemIconPool icon, string reward )
		{
			RewardItem = reward;

			// The level-up dialog is used only when the current level is nonzero; at level 0 the
			// item falls through to the plain item popup.
			if ( BaseID.GetCategory( RewardItem ) == ItemCategory.SkillLevel &&
				XrpcDataManager.Instance.PossessionData.GetSkillLevel( BaseID.GetItemIdNo( RewardItem ) ) != 0 )
			{
				RewardPopup = OpenSkillLvup;
			}
			else if ( BaseID.GetCategory( RewardItem ) == ItemCategory.Ability &&
				XrpcDataManager.Instance.PossessionData.GetAbilityLevel( BaseID.GetItemIdNo( RewardItem ) ) != 0 )
			{
				RewardPopup = OpenAbilityLvup;
			}
			else
			{
				// Only the item popup needs the icon pool and a rebuild here; the dialogs receive
				// their data when opened.
				ItemPopup.ItemIconPool = icon;
				ItemPopup.Rebuild( RewardItem, 1 );
				RewardPopup = OpenItemReward;
			}

			yield return null;
		}

		// 報酬再生
		public virtual IEnumerator Play( float wait = 10f )
		{
			if ( TouchGuard != null ) TouchGuard.SetActive( true );

			// リプレイなら表示を一瞬で終わらせる
			UJKIO.SetBoolean( BooleanOutputType.IsReplay, true );

			// If Init has not chosen a routine, Play ends here without crediting anything.
			if ( RewardPopup == null ) { yield break; }
			yield return RewardPopup( RewardItem, wait );

			UJKIO.SetBoolean( BooleanOutputType.IsReplay, false );
			// Credited after the presentation completes, so a skip shortens the display but still
			// grants one unit.
			AddReward( RewardItem );

			// 無理やりウェイト.
			yield return new WaitForSeconds( 0.5f );

			// さらに無理やり.
			if ( TouchGuard != null ) TouchGuard.SetActive( false );
		}

		public IEnumerator OpenItemReward( string id, float wait )
		{
			IsSkipRequest = false;
			ItemPopup.Open();

			// 報酬画面が表示されるまで待つ
			yield return new WaitUntil( () => ItemPopup.IsAppeared );

			// 報酬表示
			yield return new WaitWithCondition( wait, () =>
			{
				if ( IsSkipRequested ) return true;
				return false;
			} );

			ItemPopup.Close();

			// 報酬画面が消えるまで待つ
			yield return new WaitWhile( () => !ItemPopup.IsDisappeared );
		}

		private IEnumerator OpenSkillLvup( string id, float wait )
		{
			IsSkipRequest = false;

			// The level is read before AddReward runs, so curLevel is the level before this
			// reward.
			int itemID = BaseID.GetItemIdNo( RewardItem );
			UserPossessionData possession = XrpcDataManager.Instance.PossessionData;
			int curLevel = possession.GetSkillLevel( itemID );
			bool maxReached = possession.IsSkillLevelMax( itemID );

			bool isClose = false;

			// Shows the current level moving to the next, e.g. 2 to 3; at max, both values are the
			// current level. The close callback sets isClose.
			LevelupDialog.OpenSkill( itemID,
															curLevel,
															( maxReached ) ? curLevel : curLevel + 1,
															() => isClose = true );

			// 報酬画面が表示されるまで待つ
			yield return new WaitUntil( () => LevelupDialog.IsAppeared );

			// 報酬表示
			yield return new WaitUntil( () =>
			{
				// ボタンの代わり
				if ( IsSkipRequest ) LevelupDialog.OnPointerDown();
				// Each frame, a pending skip flag is passed to the dialog as a press. The wait
				// ends only when the dialog's close callback sets isClose, with no time limit.
				if ( isClose ) return true;
				return false;
			} );

			// 報酬画面が消えるまで待つ
			yield return new WaitWhile( () => !LevelupDialog.IsDisappeared );
		}

		private IEnumerator OpenAbilityLvup( string id, float wait )
		{
			IsSkipRequest = false;

			// Same flow as OpenSkillLvup, using the ability level and the ability max check.
			int itemID = BaseID.GetItemIdNo( RewardItem );
			UserPossessionData possession = XrpcDataManager.Instance.PossessionData;
			int curLevel = possession.GetAbilityLevel( itemID );
			bool maxReached = possession.IsAbilityLevelMax( itemID );

			bool isClose = false;

			LevelupDialog.OpenAbility( itemID,
																curLevel,
																( maxReached ) ? curLevel : curLevel + 1,
																() => isClose = true );

			// 報酬画面が表示されるまで待つ
			yield return new WaitUntil( () => LevelupDialog.IsAppeared );

			// 報酬表示
			yield return new WaitUntil( () =>
			{
				// ボタンの代わり
				if ( IsSkipRequest ) LevelupDialog.OnPointerDown();
				if ( isClose ) return true;
				return false;
			} );

			// 報酬画面が消えるまで待つ
			yield return new WaitWhile( () => !LevelupDialog.IsDisappeared );
		}

		protected virtual void AddReward( string item )
		{
			// Adds one unit of the item after its presentation has finished.
			XrpcDataManager.Instance.Add( item, 1 );
		}
	}
}
