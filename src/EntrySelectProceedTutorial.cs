/*
 * Asks whether to go to the tutorial under a countdown. CoPartsFlow runs the wipe-out, the choice
 * and the wipe-in in order. The answer is stored in userData.sceneReturn for CoOut to read.
 */
using System.Collections;

using UnityEngine;

using ChaseGame.Timer;
using ChaseGame.UserData;
using ChaseGame.System;

/// <summary>
/// エントリー選択：チュートリアルへ行くかを選択。
/// </summary>
public class EntrySelectProceedTutorial : SceneStackBase
{
	[SerializeField]
	YesNoSelect m_selector;
	[SerializeField]
	private int selectTime = 30;

	[SerializeField]
	private TimerSystem timerSystem;
	[SerializeField]
	private TimerObject timerObject;

	void Start()
	{
		StartCoroutine(CoPartsFlow());
	}

	protected IEnumerator CoPartsFlow()
	{

        yield return CoIn();
		yield return CoGotoTuto();        
		yield return CoOut();

		this.Exit();
	}


    protected IEnumerator CoIn()
    {
        GimmickManager.Instance.PlayGimmick(GimmickPattern.EntryTutorialDecide);

        // The countdown starts before the wipe finishes, so the wipe time counts against
        // selectTime.
        timerSystem.StartTimer(selectTime);
        timerObject.PlayCountSfx();

		SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Action);
		yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Action);
	}

    
	private IEnumerator CoGotoTuto()
	{
		if (m_selector)
		{
			var op = m_selector.StartSelect(YesNoSelect.CallbackTiming.StartOnAppear);

			while (!op.isFinish && !timerSystem.IsFinish)
			{
				yield return null;
			}
			
			// The timer is checked first, so a timeout on the same frame as a choice counts as a
			// timeout, which is treated as declining.
			if (timerSystem.IsFinish)
			{
				//待ち時間切れ
				userData.sceneReturn = false;
                
				UJKAudio.PlaySfx("SFX_SYS_INPUT1");
			}
			else
			{
				// Results other than these two leave sceneReturn as it was.
				switch(op.result)
				{
				    case YesNoSelect.Result.Yes:
						userData.sceneReturn = true;
						
						break;
				    case YesNoSelect.Result.CancelOrNo:
						userData.sceneReturn = false;
						
						break;
					default:
						break;
				}
			}
		}
	}
    
	protected virtual IEnumerator CoOut()
	{
		// The slide direction follows the answer: left for true, right for false.
		if ((bool)userData.sceneReturn)
		{
			SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.LeftSlide, WipeManager.ScreenFlag.Fg); 
		}
		else
		{
			SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.RightSlide,WipeManager.ScreenFlag.Fg);
		}
		yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Action);

		this.Exit();
    }

}
