using UnityEngine;

namespace ChaseGame
{
    // Character-unlocked card: the animator's "in" state is the opening, "loop" the card on show,
    // "out" the closing. A decide press skips the opening and marks the card skipped.
    [RequireComponent(typeof(Animator))]
    public class GetCharacter : MonoBehaviour
    {
        [SerializeField] private float m_showTime = 5f; // 表示し続ける時間(秒)
        private bool m_isOpen;

        public int CharaID { get; private set; }
        public bool IsSkipped { get; private set; }
        public bool IsOpening => m_isOpen && State.IsName("in");
        public bool IsAppeared => m_isOpen && State.IsName("loop");
        public bool IsCloseTime => IsAppeared && State.normalizedTime * State.length >= m_showTime;

        private AnimatorStateInfo State => GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);

        public void Open(int charaId)
        {
            CharaID = charaId;
            IsSkipped = false;
            m_isOpen = true;
            gameObject.SetActive(true);
            GetComponent<Animator>().Play("in", 0, 0f);
        }

        public void Close()
        {
            m_isOpen = false;
            GetComponent<Animator>().Play("out", 0, 0f);
        }

        private void Update()
        {
            if (m_isOpen && !IsSkipped && UJKIO.IsDecideTrigger())
            {
                IsSkipped = true;
                if (IsOpening)
                {
                    GetComponent<Animator>().Play("loop", 0, 0f);
                }
            }
        }
    }
}
