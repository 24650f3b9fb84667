/*
 * Forwards clicks on one chat customize button to its ChatCustomizeData's OutputAction, adding the
 * listener while enabled and removing code-added listeners on disable so re-enabling never doubles
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// チャット設定ボタンコンポーネント
    /// </summary>
    public class ChatCustomizeButton : MonoBehaviour
    {
        [SerializeField]
        private ChatCustomizeData m_data;

        [SerializeField]
        private Button m_button;

        private void Awake()
        {
        }

        private void OnEnable()
        {
            m_button.onClick.AddListener(()=>m_data.OutputAction.InvokeSafety());
        }

        private void OnDisable()
        {
            m_button.onClick.RemoveAllListeners();
        }
    }
}
