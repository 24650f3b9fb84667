/*
 * Drives a gacha choice menu. Open plays the animator's "in" trigger and hooks a cancel button.
 * Select moves the choice between menus that have a schedule, and Decide closes the menu and
 * passes the chosen MENU to the callback. The BT00 lamp is lit while any menu other than CANCEL is
 * chosen. Open must run before Decide, which uses the cancel button stored by Open.
 */
using System;
using UJKNET;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    [RequireComponent(typeof(Animator))]
    public class GachaSelect : MonoBehaviour
    {
        public enum MENU
        {
            CANCEL = 0,
            GACHA1,
            GACHA2
        };

        public MENU SelectMenu { get; private set; }
        public bool IsCancel { get { return MENU.CANCEL == SelectMenu; } }
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Indexed by MENU value, with one slot per menu including CANCEL.
        /// </summary>
        private readonly GachaScheduleData[] m_gachaInfo = new GachaScheduleData[3];
        private Button m_BtnCancel;
        private Action<MENU> m_onDecide;

        public void SetGachaInfo(MENU menu, GachaScheduleData data)
        {
            // Storing null makes that menu unselectable through Select.
            m_gachaInfo[(int)menu] = data;
        }

        public GachaScheduleData GetGachaScheduleData()
        {
            // With CANCEL chosen this returns slot 0.
            return m_gachaInfo[(int)SelectMenu];
        }

        public void Open(MENU menu, Button btnCancel, Action<MENU> onDecide)
        {
            IsOpen = true;
            SelectMenu = menu;
            m_onDecide = onDecide;
            GetComponent<Animator>().SetTrigger("in");
            // The lamp starts lit unless the menu opens on CANCEL.
            UJKIO.SetBoolean(BooleanOutputType.BT00_LAMP, MENU.CANCEL != menu);
            btnCancel.gameObject.SetActive(true);
            btnCancel.interactable = true;
            btnCancel.onClick.AddListener(Cancel);
            m_BtnCancel = btnCancel;
        }

        // A menu without a schedule cannot be chosen.
        public void Select(MENU menu)
        {
            // Choosing the current menu again does nothing, so the cursor sound plays only on a
            // real change.
            if (SelectMenu == menu || m_gachaInfo[(int)menu] == null)
            {
                return;
            }
            SelectMenu = menu;
            UJKIO.SetBoolean(BooleanOutputType.BT00_LAMP, MENU.CANCEL != menu);
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
        }

        public void Decide()
        {
            // Ignored until the next Open, so the callback runs once for each opening.
            if (!IsOpen)
            {
                return;
            }
            IsOpen = false;
            // The cancel listener is removed before the callback, so a later click does not decide
            // again.
            m_BtnCancel.onClick.RemoveListener(Cancel);
            m_BtnCancel.gameObject.SetActive(false);
            UJKIO.SetBoolean(BooleanOutputType.BT00_LAMP, false);
            UJKAudio.PlaySfx(IsCancel ? "SFX_SYS_CANCEL1" : "SFX_SYS_INPUT1");
            GetComponent<Animator>().SetTrigger("out");
            m_onDecide?.Invoke(SelectMenu);
        }

        private void Cancel()
        {
            // Forces CANCEL before deciding, so the callback receives CANCEL and the cancel sound
            // plays.
            SelectMenu = MENU.CANCEL;
            Decide();
        }
    }
}
