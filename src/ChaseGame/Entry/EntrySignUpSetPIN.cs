/*
 * Registers a new PIN for a card. The player enters a PIN and repeats it to confirm it, and the
 * confirmed PIN is sent with the card's user code to obtain a refid and dataid, followed by a
 * check-in. CoMain repeats CoInput and CoCheck until the two entries match, the attempt limit is
 * reached or the timer runs out, and it runs CoRegistration only if EntrySceneData.BreakEntry is
 * still BNON. Failures are reported through BreakEntry (BTIMEOUT, BINCORRECTPIN, BCONNECTION).
 * Registration reads the confirmed PIN back from the number pad, so the pad must not be reset
 * between a successful check and CoRegistration.
 */
using ChaseGame.Entry.NumberPad;
using KAMUNITY;
using static KAMUNITY.XrpcModuleCardmng;
using System.Collections;
using TMPro;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.Entry
{
    public class EntrySignUpSetPIN : AEntryPartsBase
    {
        [SerializeField]
        int m_faildCountMax = 3;        // 入力間違え・アンマッチ回数の上限

        [SerializeField]
        NumberPad.NumberPad m_numberPad;

        [SerializeField]
        TextMeshProUGUI m_text;

        [SerializeField]
        DialogManager m_setPINDisplay;

        [SerializeField]
        DialogManager m_checkPINDisplay;

        /// <summary>
        /// These strings use TextMeshPro rich-text color tags, which TextMeshPro renders instead of
        /// printing.
        /// </summary>
        static readonly string c_inputFirstText = "<color=#F9FF00>新規登録</color>します。" +
                                                    "ご希望の<color=#F9FF00>暗証番号</color>を入力してください";
        static readonly string c_inputSecondText = "確認のため、もう一度入力してください";
        static readonly string c_inputWaitText = "しばらくお待ちください";
        static readonly string c_inputCompleteText = "登録が<color=#F9FF00>完了</color>しました";

        static readonly string c_errorAnotherPIN = "<color=#FF70ED>異なる暗証番号</color>が入力されました！始めからやり直してください";
        static readonly string c_errorFault = "暗証番号の登録に<color=#FF70ED>失敗</color>しました";
        static readonly string c_errorResistry = "この暗証番号は<color=#FF70ED>登録できません</color>";
        static readonly string c_errorConnection = "ただいま回線が<color=#FF70ED>混雑</color>しています。再度お試しください";

        /// <summary>
        /// Set by CoCheck when the confirmation matches a valid first PIN. It ends the retry loop
        /// in CoMain.
        /// </summary>
        bool m_isSameString;
        /// <summary>
        /// Counts first-entry attempts. It is incremented in CoInput and compared with
        /// m_faildCountMax in both CoMain and CoCheck.
        /// </summary>
        int m_checkCount;

        /// <summary>
        /// The first entry, kept after the pad is reset so that the confirmation entry can be
        /// compared with it.
        /// </summary>
        string m_inputPassCode;
        /// <summary>
        /// Set false after a successful check and set true by the registration callback on both
        /// success and error.
        /// </summary>
        bool m_isConnectionFinish;
        /// <summary>
        /// Pause in seconds used after error messages and around registration, so that each message
        /// stays readable.
        /// </summary>
        const float c_waitTime = 2.0f;

        protected override IEnumerator Start()
        {
            yield return base.Start();
        }

        protected override IEnumerator CoMain()
        {
            // Resets the state so that each run of CoMain starts with a fresh attempt budget.
            m_isSameString = false;
            m_checkCount = 0;

            do
            {
                // Hides the confirmation display at the start of every round.
                m_checkPINDisplay?.SetInputState(DialogManager.DontShow);	// チェック用HIDE
                yield return CoInput();
                if (EntrySceneData.TimerSystem != null && EntrySceneData.TimerSystem.IsFinish == true)
                {
                    // A timeout during input or confirmation ends the loop, and BTIMEOUT also
                    // keeps CoRegistration from running.
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BTIMEOUT;
                    break;
                }

                yield return CoCheck();
                if (EntrySceneData.TimerSystem != null && EntrySceneData.TimerSystem.IsFinish == true)
                {
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BTIMEOUT;
                    break;
                }
            } while (m_isSameString == false && m_checkCount < m_faildCountMax);

            // The timer is paused on every exit, so it does not run during the network
            // registration.
            if (EntrySceneData.TimerSystem != null)
            {
                EntrySceneData.TimerSystem.PauseTimer();
            }

            // This stays BNON only if no timeout happened and CoCheck did not give up after too
            // many failures.
            if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.BNON)
            {
                yield return CoRegistration();
            }
        }

        protected override IEnumerator CoOut()
        {
            yield return base.CoOut();
        }

        IEnumerator CoInput()
        {
            // The display is refreshed only when the digit count changes, not on every frame.
            int preInputDigit = 0;
            // Each call counts as one attempt, so with a limit of 3 the player gets three first
            // entries.
            m_checkCount++;
            if (m_checkCount != 1)
            {
                // 明示的に2回目以降はランダムさせる
                m_numberPad.SetPlateRandomPattern(m_numberPad.Pattern);
            }
            // The first prompt is shown again on retries, replacing any error message left by
            // CoCheck.
            m_text.text = c_inputFirstText;

            // 入力完了するまで待機
            m_inputPassCode = "";
            while (m_numberPad.IsComplete == false)
            {
                if (preInputDigit != m_numberPad.GetDigitInputted)
                {
                    m_setPINDisplay?.SetInputState(m_numberPad.GetDigitInputted);
                    preInputDigit = m_numberPad.GetDigitInputted;
                }

                if (EntrySceneData.TimerSystem != null && EntrySceneData.TimerSystem.IsFinish == true)
                {
                    // On a timeout the loop leaves m_inputPassCode empty and does not reset the
                    // pad; CoMain then stops on the timer check.
                    yield break;
                }
                yield return null;
            }

            m_setPINDisplay?.SetInputState(m_numberPad.GetDigitInputted);

            // 完了時に入力値取得、リセットしておく
            m_inputPassCode = m_numberPad.GetInputString();
            m_numberPad.ResetInput();
        }

        IEnumerator CoCheck()
        {
            int preInputDigit = 0;

            //入力値が適格かチェック
            if (IsCorrectPIN(m_inputPassCode))
            {
                m_checkPINDisplay.Init();
                // The plates are shuffled again before the confirmation entry.
                m_numberPad.SetPlateRandomPattern(m_numberPad.Pattern);
                m_text.text = c_inputSecondText;

                // 入力完了するまで待機
                while (m_numberPad.IsComplete == false)
                {
                    if (preInputDigit != m_numberPad.GetDigitInputted)
                    {
                        m_checkPINDisplay?.SetInputState(m_numberPad.GetDigitInputted);
                        preInputDigit = m_numberPad.GetDigitInputted;
                    }

                    if (EntrySceneData.TimerSystem != null && EntrySceneData.TimerSystem.IsFinish == true)
                    {
                        yield break;
                    }
                    yield return null;
                }

                // The confirmation input is left in the pad here. On success CoRegistration reads
                // it with GetInputString.
                m_checkPINDisplay.SetInputState(m_numberPad.GetDigitInputted);
            }

            // 確認入力値と、入力した暗証番号が適格かの判定
            if (m_numberPad.GetInputString() == m_inputPassCode && IsCorrectPIN(m_inputPassCode))
            {
                m_isSameString = true;
                m_isConnectionFinish = false;
            }
            // 入力が入力数上限に達した際の処理
            else if (m_checkCount >= m_faildCountMax)
            {
                // The final failed attempt shows the fault message, blocks the pad for c_waitTime,
                // and marks the entry as BINCORRECTPIN, which ends the loop in CoMain.
                m_text.text = c_errorFault;
                m_numberPad.IsSetEnable = false;
                yield return new WaitForSeconds(c_waitTime);
                m_numberPad.IsSetEnable = true;
                EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BINCORRECTPIN;
            }
            // 入力が１回以上間違った際の処理
            else
            {
                // On an earlier failure the pad is cleared, and the message says whether the two
                // entries differed or the first PIN was not allowed.
                m_numberPad.ResetInput();

                if (IsCorrectPIN(m_inputPassCode))
                {
                    m_text.text = c_errorAnotherPIN;
                }
                else
                {
                    m_text.text = c_errorResistry;
                }

                m_numberPad.IsSetEnable = false;    // 選択不可
                yield return new WaitForSeconds(c_waitTime);
                m_numberPad.IsSetEnable = true;     // 選択不可解除

                // 入力値表示をリセット
                m_setPINDisplay?.Init();
                m_checkPINDisplay?.SetInputState(DialogManager.DontShow);
            }
        }

        // システム上不正な暗証番号が登録されないように精査する
        bool IsCorrectPIN(string pin)
        {
            // Rejects only the ten four-character strings made of one repeated digit, 0000 through
            // 9999, built by adding the int i four times. Example: 7777 returns false and 7778
            // returns true. Any other string, including one of a different length, passes.
            bool collect = true;

            string cumpPIN = string.Empty;

            for (int i = 0; i < 10; i++)
            {
                cumpPIN = string.Empty;
                for (int j = 0; j < 4; j++)
                {
                    cumpPIN += i;
                }
                if (pin == cumpPIN)
                {
                    collect = false;
                    return collect;
                }
            }
            return collect;
        }

        IEnumerator CoRegistration()
        {
            // The request is asynchronous. The callback stores the result in EntrySceneData and
            // always sets m_isConnectionFinish, which the loop below polls.
            XrpcMethdoGetrefid.Request("",
                       EntrySceneData.UserCode.type,
                       EntrySceneData.UserCode.uid,
                       false,
                       m_numberPad.GetInputString(),
                       (xrpc, res, cb_param) =>
                       {
                           if (xrpc.Status.HasError())
                           {
                               // A failed request marks BCONNECTION, which skips the check-in
                               // below.
                               EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCONNECTION;
                           }
                           else
                           {
                               // On success the refid and dataid are stored together with the PIN,
                               // and the entry result is passed to the play session.
                               EntrySceneData.ReadCardInfo.Set(true, res.refid, res.dataid);
                               EntrySceneData.CardPass = m_numberPad.GetInputString();
                               //WebBIllingのリトライ用
                               UJKPlaySession.Instance.SetEntryResult(EntrySceneData.UserCode, false, true, res.refid, res.dataid, false);
                               Debug.Log("Get Ref ID Status : success");
                           }
                           m_isConnectionFinish = true;
                       },
                       null
                    );

            // The waiting text is set after the request is sent and stays up until the callback
            // runs.
            m_text.text = c_inputWaitText;

            while (m_isConnectionFinish == false)
            {
                yield return null;
            }

            // Waits c_waitTime after the callback before continuing.
            yield return new WaitForSeconds(c_waitTime);

            if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.BNON)
            {
                // The check-in runs only if the refid request succeeded. Its outcome is read from
                // XrpcDataManager.Instance.ErrorType afterwards.
                yield return XrpcDataManager.Instance.CoCheckIn();

                if (XrpcDataManager.Instance.ErrorType == XrpcMethodErrorType.NON_ERROR)
                {
                    UJKAudio.PlaySfx("SFX_SYS_EPASS2");
                    m_text.text = c_inputCompleteText;
                }
                else
                {
                    m_text.text = c_errorFault;
                    // A failed check-in is also reported as BCONNECTION.
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCONNECTION;
                }
            }
            else
            {
                m_text.text = c_errorFault;
            }
            // Keeps the final message on screen for c_waitTime before the coroutine ends.
            yield return new WaitForSeconds(c_waitTime);
        }
    }
}
