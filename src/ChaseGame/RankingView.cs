using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// Drives the rank panel through fixed Animator state names on layer 0. These strings must
    /// match the controller's states exactly.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [DisallowMultipleComponent]
    public class RankingView : MonoBehaviour
    {
        [SerializeField] private TextPrerenderProcessor m_rankLabel;
        [SerializeField] private Graphic m_rankOverView;

        // Animation name
        private string m_idleStateLabel = "rank_idle"; //WAIT
        private string m_openStateLabel = "rank_in"; //OPEN
        private string m_showStateLabel = "rank_loop"; //SHOW
        private string m_closeStateLabel = "rank_out"; //CLOSE

        private Animator m_animator;
        private int m_rankValue;

        private void Awake()
        {
            m_animator = GetComponent<Animator>();
            // Pushes the serialized starting value through the setter, so the label and the
            // overview graphic start in a consistent state.
            Rank = m_rankValue;
        }

        public void Open()
        {
            // Without an Animator, Open and Close do nothing, and no sound plays either.
            if(m_animator)
            {
                m_animator.Play(m_openStateLabel, 0);
                UJKAudio.PlaySfx("SFX_SYS_WINDOW1");
            }
        }

        public void Close()
        {
            if(m_animator)
            {
                m_animator.Play(m_closeStateLabel, 0);
                UJKAudio.PlaySfx("SFX_SYS_WINDOW2");
            }
        }

        public bool IsAppeared
        {
            get
            {
                if(!m_animator) { return false; }
                // True only while the loop state plays, not during the in transition.
                return m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_showStateLabel);
            }
        }

        public bool IsDisappeared
        {
            get
            {
                // With no Animator the panel counts as already gone, so callers waiting for it to
                // disappear do not hang.
                if(!m_animator) { return true; }
                return m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_idleStateLabel);
            }
        }

        public bool IsOpened
        {
            get
            {
                if(!m_animator) { return false; }
                var stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
                // Counts as open from the start of the in animation, which is earlier than
                // IsAppeared.
                return stateInfo.IsName(m_openStateLabel) || stateInfo.IsName(m_showStateLabel);
            }
        }

        public int Rank
        {
            get { return m_rankValue; }
            set {
                // Without a label the value is not stored, so the getter keeps returning the old
                // rank.
                if(!m_rankLabel) { return; }
                // Zero and negative ranks are stored as 0 and show the overview graphic instead of
                // a number. For example, 12 is shown as full-width digits.
                if(value > 0)
                {
                    m_rankLabel["rank"] = value.ToString().ReplaceToWideString();
                    m_rankLabel.Activate();
                    m_rankOverView.Deactivate();
                    m_rankValue = value;
                }
                else
                {
                    m_rankLabel.Deactivate();
                    m_rankOverView.Activate();
                    m_rankValue = 0;
                }
            }
        }

    }
}
