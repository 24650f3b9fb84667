/*
 * Shows a timed error message over a gray screen when a continue fails, and reports completion
 * through IsEndDialog, which callers poll.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using ChaseGame.Entry;
using ChaseGame.Timer;
using static ChaseGame.Entry.EntrySceneData;

/// <summary>
/// エラー画面
/// </summary>
public class ContinueErrorDialog : MonoBehaviour
{
	[SerializeField] private Transform m_frontCanvas;

    [SerializeField] private Animator m_grayScreenAnimator;

	public bool IsEndDialog { get; private set; }

	const float ERROR_MESSAGE_TIME = 5.0f;


	//コンティニューエラー
	public IEnumerator DispErrorDialog( BREAK_ENTEY breakType, TimerObject tObj )
	{
		// IsEndDialog stays false while a dialog is open and turns true at the end. Break types
		// other than the three handled below finish at once without showing anything.
		this.IsEndDialog = false;

		//コンティニューに未対応
		if ( breakType == BREAK_ENTEY.E_LOAD || breakType == BREAK_ENTEY.BREGISTRY )
		{
			SetGrayScreen( true );
			var dialogOp = MessageDialog.CreateDialog( m_frontCanvas, tObj,
													  ERROR_MESSAGE_TIME, "ただいま回線が混雑しています", TextAlignmentOptions.Center );
			// Waits for the message dialog, created with a 5 second display time, before the gray
			// screen goes out.
			yield return dialogOp;
			SetGrayScreen( false );
		}
		//バージョンUP
		else
		if ( breakType == BREAK_ENTEY.BOLD_VERSION )
		{
			SetGrayScreen( true );
			// This branch takes its timer from EntrySceneData.TimerObject rather than from the
			// tObj argument.
			var dialogOp = MessageDialog.CreateDialog( m_frontCanvas, EntrySceneData.TimerObject,
													  ERROR_MESSAGE_TIME, "新しいバージョンのソフトで保存された\nデータのため、このゲーム機ではプレーすることができません。\n最新バージョンのソフトで\nプレーしてください。", TextAlignmentOptions.Center );
			yield return dialogOp;
			SetGrayScreen( false );
		}

		this.IsEndDialog = true;
	}

	private void SetGrayScreen(bool enable)
	{
		if(enable) m_grayScreenAnimator.SetTrigger("in");
		else m_grayScreenAnimator.SetTrigger("out");
	}

}
