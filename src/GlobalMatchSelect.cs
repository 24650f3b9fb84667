/*
 * Runs a timed screen where the player chooses a boosted cross-play match or a normal match
 * through a yes/no selector, while Update polls a Step state machine. Choosing yes attaches a
 * circle-matching component and waits until the timer ends or two others join. The game-start
 * button or the timeout then closes matching, and the highest power and rank in the group are
 * written to a MatchingConfig. Both the no path and the close path end in CoWaitForEnd, which
 * waits for the idle animation, leaves matching, wipes and calls Exit, with userData.sceneReturn
 * set to Burst or Normal.
 */
using System.Collections;
using ChaseGame;
using ChaseGame.Timer;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クロスプレイシーン
/// </summary>
public class GlobalMatchSelect : SceneStackBase {
	#region 定義
	/// <summary>
	/// Written to userData.sceneReturn for the calling scene. Burst is set only when at least one
	/// other player was matched; otherwise the result is Normal, even if the player chose to boost.
	/// </summary>
	public enum Result : int {
		/// <summary>
		/// ブースト
		/// </summary>
		Burst = 0,

		/// <summary>
		/// 通常マッチ
		/// </summary>
		Normal = 1,
	}

	/// <summary>
	/// Steps only move forward. SelectBurst goes to WaitMatch on yes, or to Finish on no or
	/// timeout. WaitMatch goes to CloseMatch and then to Finish. Each handler checks the current
	/// step, so repeated input is ignored.
	/// </summary>
	private enum Step : int {
		/// <summary>
		/// ブースト選択
		/// </summary>
		SelectBurst = 0,
		/// <summary>
		/// マッチング待ち
		/// </summary>
		WaitMatch = 1,
		/// <summary>
		/// マッチ終了
		/// </summary>
		CloseMatch = 2,
		/// <summary>
		/// 終了
		/// </summary>
		Finish = 3,
	}
	#endregion

	#region インスペクタ
	[SerializeField]
	private Button m_BtnBurstYes = null;

	[SerializeField]
	private Button m_BtnBurstNo = null;

	[SerializeField]
	private Button m_BtnGameStart = null;

	[SerializeField]
	private TimerObject m_TimerUi = null;

	[SerializeField]
	private TimerSystem m_TimerSystem = null;

	[SerializeField]
	private Animator m_Animator = null;

	[SerializeField]
	private TMP_Text m_TxtJoin = null;

	[SerializeField]
	private YesNoSelect m_Select = null;
	#endregion

	#region メンバ変数
	//マッチング
	OBLAZACircleMatch m_CircleMatch = null;

	//ブースト選択完了
	private Step step = Step.SelectBurst;

	/// <summary>
	/// Power sent to matching. Start sets it to the configured power for the player's matching rank
	/// plus the average contribute point.
	/// </summary>
	int m_Power = 0;

	CallbackReceiver<YesNoSelect.Result> m_SelectResult = null;
	#endregion

	// Use this for initialization
	void Start () {
		step = Step.SelectBurst;

		// UIボタン取得
		m_BtnGameStart.onClick.AddListener( OnEnterGameStart );

		//開始前はブースト選択
		m_TimerUi.SetTimerSystem( m_TimerSystem );
		// Gives 20 seconds to choose. If the timer runs out while still in SelectBurst, Update
		// treats it as a "no".
		m_TimerSystem.StartTimer( 20f );
		m_TimerUi.PlayCountSfx();

		m_Animator.SetTrigger( "in" );

		// はい・いいえの機能を追加
		YesNoSelect.Mode mode = YesNoSelect.Mode.Same;
		// With Yes_PressDown timing and Same mode, the result arrives in one callback and is
		// routed to the yes or no handler.
		m_SelectResult = m_Select.StartSelect( YesNoSelect.CallbackTiming.Yes_PressDown , mode );
		m_SelectResult.complete += ( _res ) => {
			// コールバックのタイミングとModeの設定で結果が同時に出ます
			if( _res.result == YesNoSelect.Result.Yes ) {
				OnEnterJoinYes();
			} else {
				OnEnterJoinNo();
			}
		};

		//参加パワー
		m_Power = SystemDataManager.Instance.GameConfig.matchingRankToPower[(int)XrpcDataManager.Instance.UserPlay.MatchingRank];
		//コンボボーナスポイントの平均
		m_Power += XrpcDataManager.Instance.UserPlay.GetContributePointAverage();

		//画面エフェクト待ち
		SingletonBehaviour<WipeManager>.Instance.WipeOut( WipeManager.ScreenFlag.All );
	}

	void OnDestroy() {
		base.OnDestroy();

		m_BtnGameStart.onClick.RemoveListener( OnEnterGameStart );
	}

	// Update is called once per frame
	void Update () {
		switch( step ) {
			case Step.SelectBurst:
				// A timeout during the choice falls back to a normal match.
				if( m_TimerSystem.IsFinish ) {
					OnEnterJoinNo();
				}
				break;

			case Step.WaitMatch:
				//Startボタン押下
				if( m_TimerSystem.IsFinish || m_CircleMatch.MatchCount == 2 ) {
					OnEnterGameStart();
				}
				// The count on screen includes this player, shown in wide digits. For example,
				// MatchCount 1 is shown as 2.
				m_TxtJoin.text = CGPUtility.ReplaceToWideNumber( m_CircleMatch.MatchCount + 1 , "D" );
				break;

			case Step.CloseMatch:
				// Keeps the count refreshed while CoCloseMatch waits for matching to finish.
				m_TxtJoin.text = CGPUtility.ReplaceToWideNumber( m_CircleMatch.MatchCount + 1 , "D" );
				break;

			case Step.Finish:
				//待つだけ
				break;

			default:
				// Any step value outside the four cases throws.
				throw new System.Exception();
		}
	}

	/// <summary>
	/// ブーストする
	/// </summary>
	private void OnEnterJoinYes() {
		if( step != Step.SelectBurst ) {
			return;
		}
		OBLAZAAudio.PlaySfx( "SFX_SYS_INPUT1" );

		m_BtnBurstYes.interactable = false;
		m_BtnBurstNo.interactable = false;

		m_Animator.SetTrigger( "change" );

		//クロスプレイ用の自作クラス
		m_CircleMatch = OBLAZACircleMatch.AddComponent( this.gameObject );

		GameConstants.MatchingRank myrank = XrpcDataManager.Instance.UserPlay.MatchingRank;
		m_CircleMatch.StartMatching( OBLAZACircleMatch.ClientMatchType.Burst , myrank , m_Power , 0 , 0 );

		//30秒に更新
		m_TimerSystem.StartTimer( 30f );
		m_TimerUi.PlayCountSfx();

		// Set last, because Update reads m_CircleMatch in WaitMatch and it must already exist.
		step = Step.WaitMatch;
	}

	/// <summary>
	/// 通常マッチ
	/// </summary>
	private void OnEnterJoinNo() {
		if( step != Step.SelectBurst ) {
			return;
		}
		OBLAZAAudio.PlaySfx( "SFX_SYS_INPUT1" );

		m_BtnBurstYes.interactable = false;
		m_BtnBurstNo.interactable = false;

		m_Animator.SetTrigger( "out" );

		step = Step.Finish;

		// The normal path creates no matching component, so CoWaitForEnd skips the Clear step.
		userData.sceneReturn = Result.Normal;

		StartCoroutine( CoWaitForEnd() );
	}

	/// <summary>
	/// スタートしちゃう
	/// </summary>
	void OnEnterGameStart() {
		// Runs only from WaitMatch, so a button press before boosting, or a second press, does
		// nothing. Update also calls this on timeout or when the group is full.
		if( step != Step.WaitMatch ) {
			return;
		}
		OBLAZAAudio.PlaySfx( "SFX_SYS_INPUT1" );

		m_BtnGameStart.interactable = false;

		// Moving to CloseMatch stops Update from calling this again on every frame while the
		// coroutine runs.
		step = Step.CloseMatch;

		StartCoroutine( CoCloseMatch() );
	}

	/// <summary>
	/// アニメーション終了待ち
	/// </summary>
	IEnumerator CoWaitForEnd() {
		// Polls once per frame until the base layer reaches the info_idle state, which lets the
		// out animation finish before the wipes.
		while( true ) {
			var state = m_Animator.GetCurrentAnimatorStateInfo( 0 );
			if( state.fullPathHash.CompareTo( Animator.StringToHash( "Base Layer.info_idle" ) ) == 0 ) {
				break;
			}
			yield return null;
		}

		// Set only on the boost path. Clear leaves matching, and the reference is dropped after a
		// short wait.
		if( m_CircleMatch != null ) {
			//マッチングを抜ける
			m_CircleMatch.Clear();
			yield return new WaitForSeconds( 0.1f );
			m_CircleMatch = null;
		}

		//ワイプ
		SingletonBehaviour<WipeManager>.Instance.WipeIn( WipeType.FADE , WipeManager.ScreenFlag.SubScreen0 , false );
		SingletonBehaviour<WipeManager>.Instance.WipeIn( WipeType.COCKPIT , WipeManager.ScreenFlag.SubScreen1 , false );
		// Exit is called only after both wipes have finished.
		yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd( WipeManager.ScreenFlag.All );

		Exit();
	}

	/// <summary>
	/// マッチング近い処理
	/// </summary>
	/// <returns></returns>
	IEnumerator CoCloseMatch() {
		//クロスプレイのマッチング止める
		m_CircleMatch.EndMatching();
		// EndMatching is followed by waiting for IsMatchingFinish, so MatchCount and MatchList are
		// final before they are read.
		while( true ) {
			if( m_CircleMatch.IsMatchingFinish() ) {
				break;
			}
			yield return null;
		}

		//演出
		yield return new WaitForSeconds( 0.5f );

		// If nobody else joined, the boost choice falls back to a normal match.
		if( m_CircleMatch.MatchCount == 0 ) {
			//メンバーが一人もいない場合は通常マッチを開始する
			userData.sceneReturn = Result.Normal;
		} else {
			//自分のマッチングコードを取得する
			string userMatchingCode = m_CircleMatch.MyData.match_code.ToString( "N" );

			//ブーストのパワーとランク取得
			GameConstants.MatchingRank furthestRank = XrpcDataManager.Instance.UserPlay.MatchingRank;
			// Keeps the highest power and rank among this player and all members. For example, own
			// power 120 with members at 150 and 90 gives 150.
			int furthestPower = m_Power;
			foreach( var match in m_CircleMatch.MatchList ) {
				if( furthestPower < match.data.power ) {
					//遠い
					furthestPower = match.data.power;
				}
				// Ranks are compared as ints and the larger one is kept.
				if( (int)furthestRank < match.data.matching_rank ) {
					//遠い
					furthestRank = (GameConstants.MatchingRank)match.data.matching_rank;
				}
			}

			//情報保存
			MatchingConfig config = FindObjectOfType<MatchingConfig>();
			// These values are stored on the first MatchingConfig that FindObjectOfType finds, for
			// use after this scene exits.
			config.MatchCount = m_CircleMatch.MatchCount;
			config.MatchNonce = userMatchingCode;
			config.BurstMatchPower = furthestPower;
			config.BurstMatchRank = furthestRank;

			userData.sceneReturn = Result.Burst;
		}
		m_Animator.SetTrigger( "out" );

		step = Step.Finish;

		StartCoroutine( CoWaitForEnd() );
	}
}
