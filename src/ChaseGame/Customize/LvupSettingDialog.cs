/*
 * Confirmation dialog for a level-up choice. SetOutputEvent supplies the yes and no callbacks.
 * SetWindowData then copies the chosen item into the dialog's own preview item, shows its bonus
 * cost, starts a yes/no selection that closes the dialog on completion, and plays the "in"
 * animation. Closing through the selection runs the yes or no callback according to the result,
 * while Close runs the no callback directly.
 */
using TMPro;
using UnityEngine;

using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    /// <summary>
    /// キャラクターレベル設定選択肢UI
    /// </summary>
    public class LvupSettingDialog : MonoBehaviour
    {
        [SerializeField] private Animator m_animator = default;
        [SerializeField] private LvupSettingItemData m_item = default;
        [SerializeField] private TextMeshProUGUI m_bonusText = default;
        [SerializeField] private YesNoSelect m_select = default;
        private LvupSettingItemData m_selectedData = default;
        private global::System.Action yesOutputAction = default;
        private global::System.Action noOutputAction = default;

        //****************プロセス**************

        internal bool IsOpenWindow { get; set; } = false;

        //***出力****
        internal void SetOutputEvent(global::System.Action<LvupSettingItemData> yesOutput, global::System.Action noOutput)
        {
            // The yes lambda reads m_selectedData when it runs, not when it is set. It therefore
            // receives the item from the latest SetWindowData, provided it runs before CloseDialog
            // clears that field.
            yesOutputAction = () => yesOutput.Invoke(m_selectedData);
            noOutputAction = () => noOutput.Invoke();
        }

        //***入力****
        internal void SetWindowData(LvupSettingItemData data)
        {
            m_selectedData = data;
            m_item.SetData(m_selectedData);
            // Forces the preview to the available look whatever status the source item had.
            m_item.Status = LvupSettingItemData.STATUS.ON;

            // Shows RequireBonus, the target level minus the user's level, followed by "点".
            m_bonusText.text = m_selectedData.RequireBonus.ToString().ConvertFullWidthChar() + "点";

            //確認選択肢アクション設定
            m_select.StartSelect(YesNoSelect.CallbackTiming.Normal,
                YesNoSelect.Mode.Normal).complete += CloseDialog;

            UJKAudio.PlaySfx("SFX_SYS_WINDOW1");

            IsOpenWindow = true;
            m_animator.ResetTrigger("out");
            m_animator.SetTrigger("in");
        }

        // ウィンドウクローズ
        private void CloseDialog(CallbackReceiver<YesNoSelect.Result> result)
        {
            m_animator.ResetTrigger("in");
            m_animator.SetTrigger("out");

            IsOpenWindow = false;
            UJKAudio.PlaySfx("SFX_SYS_WINDOW2");

            // Any result other than Yes goes to the no callback.
            if (result.result == YesNoSelect.Result.Yes)
            {
                CallbackUtil.InvokeSafety(yesOutputAction);
            }
            else
            {
                CallbackUtil.InvokeSafety(noOutputAction);
            }

            // Cleared only after the callbacks, because the yes callback reads it.
            if (m_selectedData != null)
                m_selectedData = null;

            m_select.Abort();
        }

        // ウィンドウクローズ
        internal void Close()
        {
            // Close runs the no callback first and skips the yes/no result entirely, then plays
            // "out" and aborts the selection.
            CallbackUtil.InvokeSafety(noOutputAction);

            m_animator.ResetTrigger("in");
            m_animator.SetTrigger("out");
            IsOpenWindow = false;

            if (m_selectedData != null)
                m_selectedData = null;

            m_select.Abort();
        }
    }
}
