/*
 * Connects the updater at startup. It finds the scene object named CustomizeEventHub and hands its
 * user-data hub and UI hub to the serialized CustomizeDataUpdater.
 */
using UnityEngine;

namespace ChaseGame.Customize
{

    /// <summary>
    /// カスタマイズで行われたユーザーデータの更新を実行するマネージャー
    /// </summary>
    public class CustomizeDataUpdaterManager : MonoBehaviour
    {
        /// <summary>
        /// CustomizeDataUpdaterManager用ハブ
        /// </summary>
        private UiUpdateEvent m_event = null;

        /// <summary>
        /// カスタマイズで行われたユーザーデータの更新をイベントを保持した
        /// 本来はイベント経由だけどよばんでほしいので、Serializeにして public にされないようにする
        /// </summary>
        [SerializeField] private CustomizeDataUpdater m_customizeDataUpdater;

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        void Start()
        {
            // The lookup is by exact object name. GameObject.Find returns null when nothing
            // matches, and ?. then skips GetComponent.
            var eventHub = GameObject.Find("CustomizeEventHub")?.GetComponent<CustomizeEventHub>();
            if (eventHub == null)
            {
                Debug.LogError("CustomizeEventHub not found");
                // Returning here means SetEvent is never called, so the updater handles no
                // requests.
                return;
            }

            //後でユーザー情報の更新の可能性があるので引数として渡してる
            m_customizeDataUpdater.SetEvent(eventHub.UserDataUpdateEventHub, eventHub.UiUpdateEvent);
        }
    }

}
