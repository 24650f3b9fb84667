/*
 * Runs a 20-second team choice: yes picks Yours, no picks Enemys, and a timeout picks Yours.
 * Decide stores the team in userData.sceneReturn, locks the buttons, plays the out animation and
 * starts CoWaitAnimEnd. That coroutine waits for the team idle state, wipes both sub screens and
 * calls Exit.
 */
using System.Collections;
using ChaseGame;
using ChaseGame.Timer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// マッチ前選択シーン
/// </summary>
public class LocalMatchSelect : SceneStackBase {
	#region インスペクタ
	[SerializeField]
	private Button m_BtnTeamA = null;

	[SerializeField]
	private Button m_BtnTeamB = null;

	[SerializeField]
	private TimerObject m_Timer = null;

	[SerializeField]
	private Animator m_Animator = null;
	[SerializeField]
	private TimerSystem m_TimerSystem = null;

	[SerializeField]
	private YesNoSelect m_Select = null;
	#endregion

	//終了したかどうか
	bool m_Finish = false;

	CallbackReceiver<YesNoSelect.Result> m_SelectCallback = null;

	// Use this for initialization
	void Start () {
		// ワイプアウトしとく
		SingletonBehaviour<WipeManager>.Instance.WipeOut( WipeManager.ScreenFlag.All );

		m_Timer.SetTimerSystem( m_TimerSystem );
		m_TimerSystem.StartTimer( 20f );
		m_Timer.PlayCountSfx();

		YesNoSelect.Mode mode = YesNoSelect.Mode.Same;
		m_SelectCallback = m_Select.StartSelect( YesNoSelect.CallbackTiming.Yes_PressDown , mode );
		m_SelectCallback.complete += ( _res ) => {
			if( _res.result == YesNoSelect.Result.Yes ) {
				OnEnterTeamA();
			} else {
				OnEnterTeamB();
			}
		};

		m_Animator.SetTrigger( "in" );
	}

	void OnDestroy() {
		base.OnDestroy();
	}

	// Update is called once per frame
	void Update () {
		// After a decision, Update stops checking the timer.
		if( m_Finish ) {
			return;
		}

		// A timeout picks Yours. Decide runs only once because m_Finish is set on the first call.
		if( m_TimerSystem.IsFinish ) {
			//時間切れのときはとりあえずチーム選べ
			Decide( GameConstants.MatchingGroup.Yours );
		}
	}

	/// <summary>
	/// A決定
	/// </summary>
	void OnEnterTeamA() {
		Decide( GameConstants.MatchingGroup.Yours );
	}

	/// <summary>
	/// 決定ボタン
	/// </summary>
	void OnEnterTeamB() {
		Decide( GameConstants.MatchingGroup.Enemys );
	}

	/// <summary>
	/// チーム決定
	/// </summary>
	/// <param name="team"></param>
	void Decide( GameConstants.MatchingGroup team ) {
		// Guards against a second decision from the timer and the selector in the same session.
		if( m_Finish ) {
			return;
		}
		OBLAZAAudio.PlaySfx( "SFX_SYS_INPUT1" );

		// Here the scene result is a MatchingGroup value rather than GlobalMatchSelect.Result.
		userData.sceneReturn = team;

		m_BtnTeamA.interactable = false;
		m_BtnTeamB.interactable = false;

		m_Finish = true;

		m_Animator.SetTrigger( "out" );

		StartCoroutine( CoWaitAnimEnd() );
	}

	IEnumerator CoWaitAnimEnd() {
		while( true ) {
			var state = m_Animator.GetCurrentAnimatorStateInfo( 0 );
			// Waits on the info_team_idle state, not on the info_idle state used by the cross-play
			// screen.
			if( state.fullPathHash.CompareTo( Animator.StringToHash( "Base Layer.info_team_idle" ) ) == 0 ) {
				break;
			}
			yield return null;
		}
		//ワイプ
		SingletonBehaviour<WipeManager>.Instance.WipeIn( WipeType.FADE , WipeManager.ScreenFlag.SubScreen0 , false );
		SingletonBehaviour<WipeManager>.Instance.WipeIn( WipeType.COCKPIT , WipeManager.ScreenFlag.SubScreen1 , false );
		// Exit is called only after both wipes have finished.
		yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd( WipeManager.ScreenFlag.All );

		Exit();
	}
}
