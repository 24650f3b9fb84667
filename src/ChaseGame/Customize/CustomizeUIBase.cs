/*
 * Base for customize UI parts: each receives the shared UiUpdateEvent through SetEvent and must
 * implement OnDisable.
 */
using UnityEngine;

namespace ChaseGame.Customize
{
    public abstract class CustomizeUIBase : MonoBehaviour
    {
        protected UiUpdateEvent m_uiUpdateEvent;
    
        // イベントをセットする用の関数
        public abstract void SetEvent(UiUpdateEvent e);
        protected abstract void OnDisable();
    }
 }
