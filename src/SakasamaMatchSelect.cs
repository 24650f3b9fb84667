/*
 * Runs the screen where the player picks solo or co-op play for a tower floor and, for co-op,
 * waits for others to join before leaving the scene. A Step field drives it. Start opens a yes/no
 * choice under a 20-second timer, and the Yes path starts matching under a 30-second timer.
 * Matching then closes on timeout, on the start button or when two others have joined. Every path
 * ends in CoWaitForEnd, which waits for the closing animation, saves the chosen floor and calls
 * Exit, leaving the choice in userData.sceneReturn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using ChaseGame;
using ChaseGame.Timer;
using ChaseGame.UserData;

public class SakasamaMatchSelect : SceneStackBase
{
    [SerializeField] private UnityEngine.UI.Button	m_BtnCoopYes;
	[SerializeField] private UnityEngine.UI.Button	m_BtnCoopNo;
	[SerializeField] private UnityEngine.UI.Button	m_BtnGameStart;
	
	[SerializeField] private TimerObject		m_TimerUi;
	[SerializeField] private TimerSystem		m_TimerSystem;
	
	[SerializeField] private Animator	m_Animator;
	[SerializeField] private TMP_Text	m_TxtJoin;
	
	[SerializeField] private YesNoSelect	m_Select;
    
    /// <summary>
    /// Handed back through userData.sceneReturn: Normal for solo play, SakasamaCoop when at least
    /// one other player was matched.
    /// </summary>
    public enum Result
	{
		Normal,
		SakasamaCoop,
	}
	/// <summary>
	/// Steps only move forward, and each OnEnter method checks the current step first, so a late
	/// button press or a repeated call from Update does nothing.
	/// </summary>
	private enum Step
	{
		SelectCoop,
		WaitMatch,
		CloseMatch,
		Finish,
	}
	
    UJKCircleMatch		m_CircleMatch;
    Step 				step;
	CallbackReceiver<YesNoSelect.Result>	m_SelectResult;

    private int FloorID = 1;
    private bool IsSoloOnly;

	#region MonoBehavior functions

	private void Start()
	{
		this.step = Step.SelectCoop;

        this.m_BtnGameStart.onClick.AddListener(this.OnEnterGameStart);
		this.m_TimerUi.SetTimerSystem(this.m_TimerSystem);
		this.m_TimerSystem.StartTimer(20f);
		this.m_TimerUi.PlayCountSfx();
		this.m_Animator.SetTrigger("in");

		this.m_SelectResult = this.m_Select.StartSelect(YesNoSelect.CallbackTiming.Result, YesNoSelect.Mode.Close);
		this.m_SelectResult.complete +=
			(_res) =>
			{
				if (_res.result == YesNoSelect.Result.Yes)
				{
					this.OnEnterJoinYes();
				}
				else
				{
					this.OnEnterJoinNo();
				}
			};
            
        // sceneArg must hold a boxed int floor id, since unboxing to int fails for any other type.
        FloorID = (int)userData.sceneArg;

        var tower_param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(FloorID);

        // A tutorial floor is solo-only: Update then takes the No path on its first frame, and
        // both the wipe below and the one in CoWaitForEnd are skipped.
        IsSoloOnly = tower_param.specialMode == SakasamaTowerParam.SPECIAL_TYPE.PR_TUTORIAL;

        if (IsSoloOnly) return;

        SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.FOREGROUND);
        
    }

	private void OnDestroy()
	{
        base.OnDestroy();
		this.m_BtnGameStart.onClick.RemoveListener(this.OnEnterGameStart);
    }
	
	private void Update()
	{
		switch (this.step)
		{
			case Step.SelectCoop:
				// Running out of time counts as choosing solo.
				if (this.m_TimerSystem.IsFinish || IsSoloOnly)
				{
					this.OnEnterJoinNo();
				}
			break;
			
			case Step.WaitMatch:
				// Matching closes on timeout or once MatchCount reaches 2; the label below shows
				// MatchCount + 1, so that is three players counting this one.
				if (this.m_TimerSystem.IsFinish || this.m_CircleMatch.MatchCount == 2)
				{
					this.OnEnterGameStart();
				}
				this.m_TxtJoin.text = CGPUtility.ReplaceToWideNumber(this.m_CircleMatch.MatchCount + 1, "D");
			break;
			
			// Keeps the count label refreshed while CoCloseMatch waits for matching to end.
			case Step.CloseMatch:
				this.m_TxtJoin.text = CGPUtility.ReplaceToWideNumber(this.m_CircleMatch.MatchCount + 1, "D");
			break;
			
			case Step.Finish:
			break;
			
			default:
				throw new System.Exception();
		}
	}
	#endregion
	
	#region private functions
	/// <summary>
	/// Locks both choice buttons and adds a UJKCircleMatch component to this object. It starts
	/// matching for the current floor's tower id and floor number, then restarts the timer at 30
	/// seconds for the waiting step.
	/// </summary>
	private void OnEnterJoinYes()
	{
		if (this.step != Step.SelectCoop) return;
		UJKAudio.PlaySfx("SFX_SYS_INPUT1");

		this.m_BtnCoopYes.interactable = false;
		this.m_BtnCoopNo.interactable = false;
		this.m_Animator.SetTrigger("change");

		this.m_CircleMatch = UJKCircleMatch.AddComponent(this.gameObject);
        SakasamaTowerParam tower_param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(FloorID);
        this.m_CircleMatch.StartSakasamaMatching(tower_param.towerID, tower_param.floorNumber);

		this.m_TimerSystem.StartTimer(30f);
		this.m_TimerUi.PlayCountSfx();

		this.step = Step.WaitMatch;
	}
	/// <summary>
	/// Also reached on timeout and for solo-only floors. It marks the result Normal and moves to
	/// Finish before starting CoWaitForEnd, so Update stops acting on the SelectCoop step. No input
	/// sound plays on solo-only floors, where no button was pressed.
	/// </summary>
	private void OnEnterJoinNo()
	{
		if (this.step != Step.SelectCoop)
		{
			return;
		}
		if(!IsSoloOnly) UJKAudio.PlaySfx("SFX_SYS_INPUT1");
		
		this.m_BtnCoopYes.interactable = false;
		this.m_BtnCoopNo.interactable = false;
		this.m_Animator.SetTrigger("out");

		this.step = Step.Finish;
		this.userData.sceneReturn = Result.Normal;

        StartCoroutine(CoWaitForEnd());
	}
	/// <summary>
	/// Reached from the start button or from Update. The WaitMatch guard lets the Update call act
	/// only once, because the step becomes CloseMatch at once.
	/// </summary>
	private void OnEnterGameStart()
	{
		if (this.step != Step.WaitMatch)
		{
			return;
		}
		UJKAudio.PlaySfx("SFX_SYS_INPUT1");
		
		this.m_BtnGameStart.interactable = false;

		this.step = Step.CloseMatch;

        StartCoroutine(CoCloseMatch());
	}
    /// <summary>
    /// Polls each frame until layer 0 reaches the info_idle state, so the closing animation ends
    /// before the scene exits. FloorID is saved only here, after CoCloseMatch may have lowered it.
    /// On the No path m_CircleMatch is still null, so the clear-and-wait block is skipped.
    /// </summary>
    private IEnumerator CoWaitForEnd()
    {
        while (true)
        {
            if (this.m_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash.CompareTo(Animator.StringToHash("Base Layer.info_idle")) == 0)
            {
                break;
            }
            yield return null;
        }

        XrpcDataManager.Instance.UserCustomize.SetSelectFloorID(FloorID);

		if(m_CircleMatch != null)
		{
			m_CircleMatch.Clear();
			yield return new WaitForSeconds(0.1f);
			m_CircleMatch = null;
		}

        if(!IsSoloOnly)
        {
            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Wavy, WipeManager.ScreenFlag.TRANSITION, false);
            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Radial, WipeManager.ScreenFlag.MENU, false);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.FOREGROUND);
        }
        Exit();
    }
    /// <summary>
    /// Asks matching to end, then waits frame by frame until it reports finished, plus 0.5 seconds,
    /// before reading MatchCount and MatchList.
    /// </summary>
    private IEnumerator CoCloseMatch()
    {   
        this.m_CircleMatch.EndMatching();
        while (m_CircleMatch.IsMatchingFinish() == false)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        if (this.m_CircleMatch.MatchCount == 0)
        {
            userData.sceneReturn = Result.Normal;
        }
        else
        {
			var instance = GameObject.FindObjectOfType<MatchingConfig>();

            SakasamaTowerParam tower_param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(FloorID);
			// Starts from this player's floor number and keeps the lowest among matched players:
			// own floor 5 with others on 3 and 7 gives floor 3.
			int floor_num = tower_param.floorNumber;

            // 参加者が低層にイると、低層から開始
            foreach (var client in m_CircleMatch.MatchList)
            {
                if (floor_num > client.data.floor_number)
                {
                    floor_num = client.data.floor_number;
                }
            }

            SakasamaTowerParam floor_param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(tower_param.towerID, floor_num);
            // If the tower has no entry for that floor number, floor 1 of the same tower is used.
            if(floor_param == null) floor_param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(tower_param.towerID, 1);
            // FloorID now names the shared starting floor, which CoWaitForEnd saves.
            FloorID = floor_param.id;

			// The scene's MatchingConfig carries the count and this player's match code onward.
			// FindObjectOfType gives null when none exists, so one must be present here.
			instance.MatchCount = this.m_CircleMatch.MatchCount;
            instance.MatchNonce = this.m_CircleMatch.MyData.match_code.ToString("N");

            userData.sceneReturn = Result.SakasamaCoop;
        }
		
		this.m_Animator.SetTrigger("out");

		this.step = Step.Finish;
        StartCoroutine(CoWaitForEnd());
    }

    #endregion
}
