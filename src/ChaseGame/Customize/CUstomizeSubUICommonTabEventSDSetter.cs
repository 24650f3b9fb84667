/*
 * On each enable, finds the scene object named CustomizeEventHub and hands its UiUpdateEvent to
 * every listed category button; if that object or its component is absent, nothing is wired.
 */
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
            var eventHub = GameObject.Find("CustomizeEventHub")?.GetComponent<CustomizeEventHub>();
            if (eventHub == null) return;
            foreach (var button in ItemButtons) button.SetEvent(eventHub.UiUpdateEvent);
        }
    }
}
