/*
 * Plays the scene for earning a character stamp. MainCoroutineNew runs five steps in order: load,
 * fade, stamp, character and end. Init loads the voice, starts then pauses a timer, pre-stamps the
 * earlier stamps and adds the new fragment to user data. The new stamp is then pressed and kept in
 * phase with its neighbour, the character is shown if it is now unlocked, and the scene waits for
 * the timer or a decide input before calling back the caller and unloading the voice.
 */
using System.Collections;
using UnityEngine;
using ChaseGame.Timer;
using ChaseGame.UserData;

namespace ChaseGame
{
	/// <summary>
	/// 討伐証明書取得時の演出シーン
	/// </summary>
	public class StampCardScene : SceneStackBase
	{
		/// <summary>
		/// Seconds the final screen waits for input before ending by itself.
		/// </summary>
		private const float TIMER_MAX = 15;

		[SerializeField]
		private Animator charaAnim;
		[SerializeField]
		private Animator stampSheetAnim;

		[SerializeField]
		private Animator[] stampAnim;

		[SerializeField]
		private Animator getAnim;

		[SerializeField]
		private TimerSystem timerSystem;

		private int m_charaID;
		/// <summary>
		/// Stamps owned before this reward, clamped so it can also index the slot of the new stamp.
		/// </summary>
		private int m_beforeStampCount;

		void Start()
		{			
			StartCoroutine(MainCoroutineNew());
		}

		IEnumerator MainCoroutineNew()
		{
			yield return InitCoroutine();

			yield return FadeInCoroutine();

			yield return StampGetCoroutine();

			yield return CharaGetCoroutine();

			yield return TermCoroutine();
		}

		IEnumerator InitCoroutine()
        {
			yield return null;

			//ボイスのロード
			bool isLoadFinish = false;
			m_charaID = 4;
			// The id is zero-padded to three digits, so 4 gives "Gacya_004"; TermCoroutine unloads
			// the same label.
			UJKAudio.LoadVoxLabel("Gacya_" + m_charaID.ToString("000"), () => { isLoadFinish = true; });
            yield return new WaitUntil(() => isLoadFinish);

			// Started here but paused until CharaGetCoroutine, so the countdown does not run
			// during the earlier animations.
			timerSystem.StartTimer(TIMER_MAX);
			timerSystem.PauseTimer();

			charaAnim.SetTrigger("in");
			stampSheetAnim.SetTrigger("in");

			//前回取得した数のスタンプを押しておく
			var charaCustomize = XrpcDataManager.Instance.CharaCustomize;
			m_beforeStampCount = charaCustomize.GetCharaFragment(m_charaID);

			// Clamping to Length - 1 keeps one slot free for the new stamp; with 10 stamps and 12
			// owned, 9 are pre-stamped and slot 9 gets the new one.
			var maxCount = stampAnim.Length - 1;
            m_beforeStampCount = Mathf.Clamp(m_beforeStampCount, 0, maxCount);

			for (int i = 0; i < m_beforeStampCount; i++)
			{
				// Each loop starts at phase i × 0.95 wrapped to [0,1), which gives 0, 0.95, 0.9,
				// 0.85, so neighbouring stamps are staggered.
				stampAnim[i].Play("stamp_loop", 0, Mathf.Repeat(i * 0.95f, 1f));
			}

			// 今回の入手アイテムを反映
			string item = string.Format("{0}{1:D8}", "FRAG", m_charaID);

			// The fragment count is read before this apply, so m_beforeStampCount excludes the
			// stamp being earned now.
			int gottenType = 0, gottenValue = 0;
			GachaDataApplier.ApplyGetItemToUserData(item, ref gottenType, ref gottenValue);
		}

		IEnumerator FadeInCoroutine()
		{
			//暗転明け
			SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.All);
			yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.All);

			//カードのアニメ
			yield return new WaitUntil(() => charaAnim.GetCurrentAnimatorStateInfo(0).IsName("hito_in"));
			// Each wait first confirms the animator has entered the named state, then waits for
			// one full play of it.
			yield return new WaitUntil(() => charaAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

			//スタンプパネルのアニメ
			yield return new WaitUntil(() => stampSheetAnim.GetCurrentAnimatorStateInfo(0).IsName("card_in"));
			yield return new WaitUntil(() => stampSheetAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

			//余韻を待つ
			yield return new WaitForSeconds(1f);
		}

		IEnumerator StampGetCoroutine()
		{
			//スタンプアニメ
			UJKAudio.PlaySfx("SFX_SYS_INPUT1");
			stampAnim[m_beforeStampCount].SetTrigger("in");

			// Runs alongside the rest of the scene rather than being awaited.
			StartCoroutine(SyncStamp());

			yield return new WaitForSeconds(1f);
		}

		IEnumerator CharaGetCoroutine()
		{
			int voiceInstanceID = USnd.AudioDefine.INSTANCE_ID_ERROR;
			//アンロック判定
			if (XrpcDataManager.Instance.CharaCustomize.GetUnlock(m_charaID))
			{
				//キャラ演出
				getAnim.SetTrigger("in");
				UJKAudio.PlaySfx("SFX_SYS_GACYA3");

				yield return new WaitForSeconds(2f);

				// 紹介ボイスを再生
				voiceInstanceID = UJKAudio.PlayCharaVox(UJKAudio.SLOT.SLOT_1, m_charaID, UJKAudio.CharaType.MAIN, UJKAudio.CharaVoiceID.GACYA1.ToString());
            }
			//タイマースタート
			timerSystem.ResumeTimer();
			// Ends on timeout or a decide press; voiceInstanceID stays at the error id when the
			// character was not unlocked.
			yield return new WaitUntil(() => timerSystem.IsFinish || UJKIO.IsDecideTrigger());

			// ボイスの再生を止める
			UJKAudio.Stop(voiceInstanceID, 0.5f);
        }

		IEnumerator TermCoroutine()
		{
			((CallbackReceiver)userData.sceneArg).Callback();

			// 使用したボイスのアンロード
			UJKAudio.UnloadVoxLabel("Gacya_" + m_charaID.ToString("000"));

            yield return null;
		}

		/// <summary>
		/// With no earlier stamp there is nothing to align to. Otherwise it waits until the new
		/// stamp is not in stamp_loop, then restarts it 0.95 ahead of the previous stamp, wrapped
		/// into [0,1), matching the stagger set in InitCoroutine.
		/// </summary>
		IEnumerator SyncStamp()
		{
			if (m_beforeStampCount == 0)
			{
				yield break;
			}

			while (stampAnim[m_beforeStampCount].GetCurrentAnimatorStateInfo(0).IsName("stamp_loop"))
			{
                yield return null;
            }

			//前の演出からズラしてスタンプさせる
            stampAnim[m_beforeStampCount].Play("stamp_loop", 0, Mathf.Repeat(stampAnim[m_beforeStampCount - 1].GetCurrentAnimatorStateInfo(0).normalizedTime + 0.95f, 1f));
        }
	}
}
