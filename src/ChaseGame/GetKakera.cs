/*
 * Drives a popup through the Animator on the same object. Open stores the character id and the two
 * counts passed in, activates the object and restarts "in", while Close clears the open flag and
 * restarts "out". IsAppeared needs the flag set and the "loop" state on layer 0, and IsDisappeared
 * needs the flag cleared and the "idle" state.
 */
using UnityEngine;

namespace ChaseGame
{
    // Piece-gained popup: the animator's "in" state runs into "loop" (shown), "out" into "idle" (gone).
    [RequireComponent(typeof(Animator))]
    public class GetKakera : MonoBehaviour
    {
        private bool m_isOpen;

        public int CharaID { get; private set; }
        public int KakeraNum { get; private set; }
        public int NeedKakeraNum { get; private set; }
        public bool IsAppeared => m_isOpen && State.IsName("loop");
        public bool IsDisappeared => !m_isOpen && State.IsName("idle");

        private AnimatorStateInfo State => GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);

        public void Open(int charaId, int kakeraNum, int needKakeraNum)
        {
            CharaID = charaId;
            KakeraNum = kakeraNum;
            NeedKakeraNum = needKakeraNum;
            m_isOpen = true;
            gameObject.SetActive(true);
            GetComponent<Animator>().Play("in", 0, 0f);
        }

        public void Close()
        {
            m_isOpen = false;
            GetComponent<Animator>().Play("out", 0, 0f);
        }
    }
}
