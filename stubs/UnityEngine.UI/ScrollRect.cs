// Stand-in for Unity UI (UnityEngine.UI): a scroll view whose position follows its scrollbar.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UnityEngine.EventSystems.UIBehaviour
    {
        public RectTransform content;
        public Scrollbar verticalScrollbar;
        float m_Vertical;

        public float verticalNormalizedPosition
        {
            get => verticalScrollbar != null ? verticalScrollbar.value : m_Vertical;
            set { m_Vertical = Mathf.Clamp01(value); if (verticalScrollbar != null) verticalScrollbar.value = m_Vertical; }
        }
    }
}
