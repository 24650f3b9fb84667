/*
 * Runs the tutorial yes/no prompt. Start hides both option highlights, and Open plays the entry
 * animation and records the preselected option. Select moves the highlight and plays a cursor
 * sound, and Decide hides the panel once and sets IsDecided, after which callers read SelectMenu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    public class ModeSelTutorialSel : MonoBehaviour
    {
        [SerializeField]
        private Animator m_mainAnimator = null;

        [SerializeField]
        private GameObject m_yesButtonAnim = null;

        [SerializeField]
        private GameObject m_noButtonAnim = null;

        private List<GameObject> m_selectAnimObjects;

        public bool IsDecided { get; private set; }

        /// <summary>
        /// Options of the tutorial prompt
        /// </summary>
        public enum Option
        {
            Accept,
            Cancel,
            /// <summary>
            /// Has no highlight object; only Accept (0) and Cancel (1) index m_selectAnimObjects.
            /// </summary>
            NoSelect
        }

        public Option SelectMenu { get; private set; } = Option.Cancel;

        void Start()
        {
            this.m_selectAnimObjects = new List<GameObject>();
            this.m_selectAnimObjects.Add(m_yesButtonAnim);
            this.m_selectAnimObjects.Add(m_noButtonAnim);

            foreach (GameObject animObj in this.m_selectAnimObjects)
            {
                animObj.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the prompt
        /// </summary>
        public void Open(Option menu)
        {
            this.m_mainAnimator.SetTrigger("in");
            // Only the value is set here and no highlight is turned on; a later Select of this
            // same option returns early.
            this.SelectMenu = menu;
        }

        public void Decide()
        {
            if (this.IsDecided)
            {
                return;
            }

            OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");

            m_mainAnimator.gameObject.SetActive(false);

            this.IsDecided = true;
        }

        /// <summary>
        /// Changes the highlighted option
        /// </summary>
        public void Select(Option menu)
        {
            if (this.SelectMenu == menu)
            {
                return;
            }

            // NoSelect has no highlight to hide, so the hide step is skipped when it was the
            // current option.
            if (this.SelectMenu != Option.NoSelect) { this.m_selectAnimObjects[(int)this.SelectMenu].SetActive(false); }

            this.m_selectAnimObjects[(int)menu].SetActive(true);

            this.SelectMenu = menu;

            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
    }
}
