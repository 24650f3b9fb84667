using UnityEngine;

namespace ChaseGame.Customize
{
    // 共通のカスタマイズUI(SD)用
    public class CUstomizeSubUICommonTabEventSDSetter : MonoBehaviour
    {
        /// <summary>対象ボタン</summary>
        [SerializeField] private CustomizeSubUICategoryButton[] ItemButtons;

        void Awake()
        {
        }

        private void OnEnable()
        {
            // The lookup result is discarded; calling this has no effect beyond the search.
            GameObject.Find("CustomizeEventHub")?.GetComponent<CustomizeEventHub>();
        }
    }
}
