/*
 * Runs the treasure dig event. Init loads the saved dig points and reward progress, derives the
 * round and its rewards, loads and instantiates that round's map, and passes everything to
 * TreasureEventDigScene. PlayOpening, PlayResult and PlayEnding run the intro, one dig and the BGM
 * stop. Finish writes the updated point states and reward count back into the user data and marks
 * it dirty. IsOpen becomes true only when every Init step succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame
{
	public class TreasureEvent : MonoBehaviour, IEventMain
	{
		[SerializeField]
		TreasureEventOP OPScene;    // オープニングの演出

		[SerializeField]
		TreasureEventDigScene TreasureScene;    // メインの演出(マップを模した地点にタッチで地点決定)

		[SerializeField]
		Transform mapRoot;

		// 宝箱の開放情報
		public enum POINT_STATUS : int
		{
			CLOSED = 0,
			OPENED = 1,
			GOT = 2,
			TREASURE = 3,
		}

		// 宝箱のアイコンとかをプールしておくやつ
		ItemIconPool ItemIconPool;

		// マップのアセットを保持する
		ContentsAssetLoadOperator<GameObject> mapAsset;

		// 掘れる地点の数
		public const int POINT_COUNT_MAX = 10;

		// マップの種類数(演出で決め打ち)
		public const int MAP_COUNT_MAX = 7;

		// 宝箱の並び
		List<string> Rewards;

		// ラウンド数
		int Round;

		/// <summary>
		/// Releases the icon pool and map asset created in Init; either stays null if Init stopped
		/// before creating it.
		/// </summary>
		private void OnDestroy()
		{
			if ( ItemIconPool != null )
			{
				ItemIconPool.Dispose();
				ItemIconPool = null;
			}

			if ( mapAsset != null )
			{
				mapAsset.Release();
				mapAsset = null;
			}
		}

		SystemEventData2305Treasure SystemData { get; set; }
		Event2305Data UserData => XrpcDataManager.Instance.EventData.Event2305;

		public bool IsOpen { get; private set; } = false;

		public bool IsFirstEvent
		{
			// The first event is the one where the saved start flag is unset; Finish sets that
			// flag through this setter.
			get { return !UserData.isStartEvent; }
			set { UserData.isStartEvent = !value; }
		}

		public IEnumerator Init( SystemEventDataBase systemEventData )
		{
			if ( systemEventData is SystemEventData2305Treasure )
			{
				SystemData = systemEventData as SystemEventData2305Treasure;
				// PointsCheck may clear and refill the saved status list in place before
				// converting it.
				var Points = PointsCheck( SystemData, UserData.pointStatus ); // プレイヤーの宝箱オープン状況
				( Round, Rewards ) = RewardCheck( SystemData, UserData.acquiredRewardCount );

				ItemIconPool = new ItemIconPool();
				if ( ItemIconPool == null ) yield break;

				yield return ItemIconPool.Reload( Rewards );

				// The map index cycles 1 to 7 by round: round 1 gives 2, round 6 gives 7, round 7
				// gives 1, round 8 gives 2.
				int si = Round % MAP_COUNT_MAX + 1; // MAX 7 まで

				mapAsset = ContentsAssetLoader.LoadUIAsset<GameObject>( "Treasure", $"Prefabs/map_{si}.prefab" );
				yield return mapAsset;
				if ( mapAsset.resource == null ) yield break;

				// The map root stays hidden until PlayOpening activates it.
				mapRoot.gameObject.SetActive( false );
				// マップを生成
				var map = GameObject.Instantiate( mapAsset.resource, mapRoot );
				if ( map == null ) yield break;

				// マップ側の初期化
				yield return TreasureScene.Init( map, ItemIconPool, Points, Rewards, Round, SystemData.period_message );
				// Any early exit above leaves IsOpen false.
				if ( !TreasureScene.IsInitComplete ) yield break;

				IsOpen = true;
			}
		}

		public IEnumerator Finish()
		{
			IsFirstEvent = false;
			// Adds the rewards won in this play to the running count that RewardCheck divides into
			// rounds.
			UserData.acquiredRewardCount += TreasureScene.GetRewardCount;
			UserData.pointStatus = TreasureScene.Points.Select( x => (int)x ).ToList();
			UserData.dirty = true;
			yield return null;
		}

		/// <summary>
		/// Event のオープニング演出
		/// </summary>
		/// <returns>オープニング演出用のコルーチン</returns>
		public IEnumerator PlayOpening()
		{
			if ( OPScene != null )
			{
				mapRoot.gameObject.SetActive( true );
				OPScene.Close();

				CallStartBGM();

				// 閉じきるまで待つ
				yield return new WaitUntil( () => OPScene.IsClosed );

				// 開く演出が終わるまで待つ
				yield return OPScene.Open( IsFirstEvent );
			}
		}

		/// <summary>
		/// イベント本編のリザルト演出
		/// </summary>
		/// <param name="resultInfo">リザルト情報</param>
		/// <returns>リザルト演出用コルーチン</returns>
		public IEnumerator PlayResult( IResultInfo resultInfo )
		{
			// ユーザー側演出
			yield return TreasureScene.Play();
		}

		public IEnumerator PlayModeSelect()
		{
			yield return null;
		}

		/// <summary>
		/// イベント全体のエンディング演出
		/// </summary>
		/// <returns>エンディング用のコルーチン</returns>
		public IEnumerator PlayEnding()
		{
			// エンディング演出
			CallStopBGM();
			yield return null;
		}

		/// <summary>
		/// プレイヤーの宝箱の情報
		/// </summary>
		/// <param name="system">システム側の宝箱情報</param>
		/// <param name="status">プレイヤー側の宝箱情報</param>
		/// <returns>宝箱情報</returns>
		private List<POINT_STATUS> PointsCheck( SystemEventData2305Treasure system, List<int> status )
		{
			// プレイヤー側の宝箱情報が規定の数未満、または宝箱があるはずなのになければ新規生成する
			if ( status.Count != POINT_COUNT_MAX || !status.Any( i => i == ( int )POINT_STATUS.TREASURE ) )
			{
				// ランダムで(下記でシステム側から指示された宝箱の数分)宝箱を掘り当て可能にする
				status.Clear();
				// The layout is regenerated when the saved list does not hold exactly ten entries
				// or no undug treasure remains. treasureCount distinct positions from 0 to 9
				// become TREASURE and the rest start CLOSED.
				var target = GetRandomIndex( POINT_COUNT_MAX, system.treasureCount );
				for ( int i = 0; i < POINT_COUNT_MAX; i++ )
				{
					status.Add( target.Contains( i ) ? ( int )POINT_STATUS.TREASURE : ( int )POINT_STATUS.CLOSED );
				}
			}
			var Points = new List<POINT_STATUS>();
			foreach ( var i in status ) Points.Add( ( POINT_STATUS )i );
			return Points;
		}

		/// <summary>
		/// 宝箱の位置を指定した数だけランダムで指定する
		/// </summary>
		/// <param name="max">全体の数</param>
		/// <param name="count">決定したい数</param>
		/// <returns>指定した位置の一覧</returns>
		private List<int> GetRandomIndex( int max, int count )
		{
			//シャッフル用の配列
			var GuidList = new List<int>();
			// Shuffles 0 to max-1 by ordering on fresh GUIDs, then keeps the first count entries;
			// a count above max yields every index.
			for ( int i = 0; i < max; i++ ) GuidList.Add( i );

			// ランダムでソート後、指定した数取得
			return GuidList.
				OrderBy( c => Guid.NewGuid() ).
				Take( count ).
				ToList();
		}

		/// <summary>
		/// 宝箱の並びとラウンド数を算出
		/// </summary>
		/// <param name="system">システム情報</param>
		/// <param name="count">プレイヤー情報</param>
		/// <returns>ラウンド数と報酬一覧</returns>
		private (int, List<string>) RewardCheck( SystemEventData2305Treasure system, int count )
		{
			// 要求達成ラウンド数(。。持ってる数で演出が決まる。。。)
			var loopCount = count / system.treasureCount;

			// プレイヤーが報酬層まで到達していなければ、最後の報酬層を使用する
			if ( system.reward.Count <= count )
			{
				// Example with treasureCount 3 and 9 rewards: count 4 gives loopCount 1, round 2
				// and entries 3 to 5. Count 9 or more takes this branch, reusing the last 3
				// entries while the round keeps rising with count.
				return (
					loopCount + 1,
					system.reward.Skip( system.reward.Count - system.treasureCount ).ToList()
				);
			}

			// プレイヤーの状態から報酬を取り出し、演出用の報酬一覧を作成する
			return (
				loopCount + 1,  // 演出は1から始まる
				system.reward.Skip( loopCount * system.treasureCount ).Take( system.treasureCount ).ToList()
			);
		}

		/// <summary>
		/// Paired with CallStopBGM, which PlayEnding calls.
		/// </summary>
		private void CallStartBGM()
		{
			OBLAZAAudio.PlayMenuBgm( "BGM_EVENT5" );
		}

		private void CallStopBGM()
		{
			OBLAZAAudio.StopBgm( "BGM_EVENT5", 1f );
		}
	}
}
