/*
 * Plays one round of the dig map. Init marks each point dug or buried from the saved statuses,
 * records which buried points hold treasure, and prepares the next reward and the reward samples.
 * Play waits for a tap or the timer, digs the chosen point and writes OPENED or GOT into Points,
 * the same list TreasureEvent saves in Finish. It then plays the hit or miss shutter, and the
 * reward on a hit, then waits for a skip or a second timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UJKNET;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	// 宝箱演出のメインシーン用
	class TreasureEventDigScene : TreasureEventScene
	{
		// ジャックポット報酬通知
		[SerializeField]
		EventTotalReward Reward;

		// ラウンド数の表示
		[SerializeField]
		TextMeshProUGUI mapRound;
		/// <summary>
		/// Taken from the instantiated map; Play switches its click callback between SelectPoint,
		/// SelectSkip and null.
		/// </summary>
		TreasureEventDigMap DigMap;

		// 宝箱の枚数分の報酬サンプル
		[SerializeField]
		List<Image> rewardDressupSample;

		// 宝箱の枚数分の報酬サンプル
		[SerializeField]
		List<Image> rewardOtherSample;

		// 宝箱の枚数分の報酬サンプル
		[SerializeField]
		List<Image> rewardGotMark;

		// 使用期間の表示
		[SerializeField]
		TextMeshProUGUI periodText;

		[SerializeField]
		TreasureEventDig DigAnim;

		[SerializeField]
		Animator SceneAnim;
		/// <summary>
		/// Buried points that hold treasure, filled in Init from TREASURE statuses.
		/// </summary>
		List<int> hitDigPointIndex = new List<int>();
		public int OpenIndex { get; private set; } = -1;
		public const int INVALID_POINT_INDEX = -1;

		// 消える時間
		const float WAIT_DIG = 0;
		const float WAIT_AFTER = 10;
		/// <summary>
		/// A random buried point, dug when the timer runs out before any tap.
		/// </summary>
		int ForceSelectDigPointIndex;

		public List<TreasureEvent.POINT_STATUS> Points { get; private set; }
		/// <summary>
		/// Rewards collected before this play, counted from GOT points; also the index of the next
		/// reward in the list.
		/// </summary>
		public int GotRewardCount { get; private set; }
		/// <summary>
		/// Rewards gained in this play; TreasureEvent.Finish adds this to the saved total.
		/// </summary>
		public int GetRewardCount { get; private set; }
		public int RoundCount { get; private set; }
		public bool IsInitComplete { get; private set; }

		private Action GetReward;

		public IEnumerator Init( GameObject map, ItemIconPool icon, List<TreasureEvent.POINT_STATUS> status, List<string> reward, int round, string period )
		{
			Points = status;
			RoundCount = round;

			int treasureCount = reward.Count;
			DigMap = map.GetComponent<TreasureEventDigMap>();
			if ( DigMap == null ) yield break;

			mapRound.text = TextMeshProUtility.ConvertFullWidthChar( round.ToString() );

			var buryPointsIndex = new List<int>();
			for ( int i = 0; i < Points.Count; i++ )
			{
				switch ( Points[i] )
				{
					case TreasureEvent.POINT_STATUS.CLOSED: DigMap.SetBury( i ); buryPointsIndex.Add( i ); break;
					case TreasureEvent.POINT_STATUS.OPENED: DigMap.SetDig( i ); break;
					case TreasureEvent.POINT_STATUS.GOT: DigMap.SetDig( i ); GotRewardCount++; break;
					case TreasureEvent.POINT_STATUS.TREASURE: DigMap.SetBury( i ); buryPointsIndex.Add( i ); hitDigPointIndex.Add( i ); break;
				}
			}

			DigMap.Subscribe( SelectPoint );
			// Picks one buried point at random as the fallback. The reward prepared next is
			// reward[GotRewardCount]; with one GOT point, that is reward[1].
			ForceSelectDigPointIndex = buryPointsIndex.OrderBy( x => Guid.NewGuid() ).First();

			// 報酬演出に渡す情報を作る
			yield return Reward.Init( icon, reward[GotRewardCount] );

			// 演出初期化(獲得した報酬に合わせた画像への切り替え)
			for ( int i = 0; i < treasureCount; i++ )
			{
				// CharID は変化させる必要があるから
				if ( CharaCustomizeID.IsValidFormat( reward[i] ) )
				{
					// Dress-up format ids use the dress-up image and other ids use the other
					// image; the image not used is hidden.
					rewardDressupSample[i].sprite = icon.Rent( reward[i] );
					rewardOtherSample[i].enabled = false;
				}
				else
				{
					rewardOtherSample[i].sprite = icon.Rent( reward[i] );
					rewardDressupSample[i].enabled = false;
				}

				// The got mark is shown for indices below GotRewardCount: with GotRewardCount 1
				// and three rewards, only sample 0 is marked.
				rewardGotMark[i].enabled = GotRewardCount > i;
			}

			GetReward = () =>
			{
				// Marks the reward at index GotRewardCount, the one Init prepared, and counts it;
				// invoked once after a hit.
				rewardGotMark[GotRewardCount].enabled = true;
				GetRewardCount += 1;
				CallGetRewardSE();
			};

			// 取得可能期間の表示初期化
			periodText.text = period;

			IsInitComplete = true;
		}

		/// <summary>
		/// Event の宝箱演出のプレー用コルーチン
		/// </summary>
		/// <returns>プレー用コルーチン</returns>
		public IEnumerator Play()
		{
			SceneAnim.SetTrigger( "in" );

			// The first countdown limits how long the player may choose a point; WaitTime comes
			// from TreasureEventScene.
			Timer.SetTimer( WaitTime, true );
			Timer.StartTimer();

			// 掘る位置が決まるのを待つ
			yield return new WaitUntil( () => OpenIndex != INVALID_POINT_INDEX || Timer.IsTimeUp );

			// The timer is paused and hidden. If it ran out without a tap, the fallback point is
			// dug instead.
			Timer.StopTimer();

			// 強制選択
			if ( OpenIndex == INVALID_POINT_INDEX && Timer.IsTimeUp ) OpenIndex = ForceSelectDigPointIndex;

			// 選択位置を掘る
			DigMap.Dig( OpenIndex );
			// Clearing the callback stops further taps from changing OpenIndex while the result
			// plays.
			DigMap.Subscribe( null );
			DigAnim.Close();

			// A hit is any point that held TREASURE when Init ran.
			var isHit = hitDigPointIndex.Contains( OpenIndex );

			// プレイヤー側での地点情報を更新
			Points[OpenIndex] = ( isHit ) ?
				TreasureEvent.POINT_STATUS.GOT :
				TreasureEvent.POINT_STATUS.OPENED;

			// 宝箱演出
			yield return DigAnim.Open( isHit );

			// ヒットしていた場合
			if ( isHit )
			{
				// 報酬演出
				yield return Reward.Play( WAIT_AFTER );
				// The mark and count update only after the reward presentation has credited the
				// item.
				GetReward.InvokeSafety();
			}

			// A second timer without the countdown sound. The scene waits up to WAIT_AFTER seconds
			// or until a skip, and a map tap now counts as a skip.
			this.Timer.SetTimer( WAIT_AFTER, false ); // 次に人が触るまでの制約時間
			this.Timer.StartTimer();

			// 報酬を見終わったらスキップ
			DigMap.Subscribe( SelectSkip );

			yield return new WaitUntil( () => Timer.IsTimeUp || IsSkipRequested );

			DigMap.Subscribe( null );
		}

		private void SelectPoint( int index )
		{
			OpenIndex = index;
		}

		private void SelectSkip( int index )
		{
			IsSkipRequest = true;
		}

		private void CallSceneInSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_EVT_TRESURE1" );
		}

		private void CallGetRewardSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_SYS_BONUS3" );
		}
	}
}
