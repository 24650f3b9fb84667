using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame
{
    /// <summary>
    /// Plays one seasonal event prefab on the mode-select or result screen, chosen by the event_id
    /// sent from the server.
    /// </summary>
    public class EventManager : MonoBehaviour, IDisposable
    {
        [SerializeField] public List<GameObject> m_EventObjects = null;

        [SerializeField] private Animator m_subMonitorLogoViewAnim = null;

        GameObject m_EventObj = null;

        /// <summary>
        /// Maps each event_id to an EVENTINDEX. The enum value is used as an index into
        /// m_EventObjects, so the list in the inspector must follow the enum order.
        /// </summary>
        static Dictionary<string, EVENTINDEX> m_EventIndexDic = new Dictionary<string, EVENTINDEX>
        {
            {"2304Tsubaki", EVENTINDEX.TSUBAKI },
            {"2305Treasure", EVENTINDEX.TREASURE },
            {"2306Wedding", EVENTINDEX.WEDDING },
            {"2307Kakigori", EVENTINDEX.KAKIGORI },
            {"2307QMA", EVENTINDEX.QMAVERUP },
            {"2308Matsuri", EVENTINDEX.MATSURI },
            {"2309Idol", EVENTINDEX.IDOL },
            {"2309TALBETOR2023", EVENTINDEX.TALBETOR2023 },
            {"2310Halloween", EVENTINDEX.HALLOWEEN },
            {"2311Yocchando", EVENTINDEX.YOCCHANDO },
            {"2312Christmas", EVENTINDEX.CHRISTMAS},
            {"2312FirstAnniversary", EVENTINDEX.FIRST_ANNIVERSARY},
        };

        IEventMain m_EventMain;
        private bool IsSubMonitorChange;

        bool IsEventOpen => m_EventMain != null && m_EventMain.IsOpen;

        public bool IsEventPlaying { get; set; }

        private enum EVENTINDEX
        {
            TSUBAKI,
            TREASURE,
            WEDDING,
            KAKIGORI,
            QMAVERUP,
            MATSURI,
            IDOL,
            TALBETOR2023,
            HALLOWEEN,
            YOCCHANDO,
            CHRISTMAS,
            FIRST_ANNIVERSARY,
        }

        private void Awake()
        {
            _ = Enum.GetValues(typeof(EVENTINDEX)).Length;
        }

        //modeSelect専用イベント
        public IEnumerator StartModeSelectEvent(SystemEventDataBase eventData)
        {
            yield return Init(eventData);
            // Ends quietly when the id is unknown or the event is not open.
            if (!IsEventOpen) { yield break; }
            yield return EventModeSelectPlay();
            yield return Finish();
            // The mode-select event object is destroyed when playback ends. The result path keeps
            // it.
            Destroy(m_EventObj);
        }

        public IEnumerator StartResultEvent(SystemEventDataBase eventData, IResultInfo resultInfo = null)
        {
            yield return Init(eventData);
            if (!IsEventOpen) { yield break; }
            // The sub monitor logo switch runs only on the first result event of this component's
            // lifetime.
            if(!IsSubMonitorChange)
            {
                WipeManager.Instance.WipeIn(WipeType.Default,WipeManager.ScreenFlag.Monitor);
                m_subMonitorLogoViewAnim.SetTrigger("show_logo");
                WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.Monitor);

                IsSubMonitorChange = true;
            }
            yield return EventResultPlay(resultInfo);
            yield return Finish();
        }

        public IEnumerator Init(SystemEventDataBase eventData)
        {
            // A null or unregistered event_id skips the event entirely.
            if (eventData == null || eventData.event_id == null || !m_EventIndexDic.ContainsKey(eventData.event_id)) { yield break; }
            var obj = Instantiate(m_EventObjects[(int)m_EventIndexDic[eventData.event_id]], transform);
            var main = obj.GetComponent<IEventMain>();
            yield return main?.Init(eventData);
            // Only an instance that reports itself open replaces the current event. The previous
            // event object is destroyed at that point.
            if (main != null && main.IsOpen) {
                m_EventMain = main;
                Destroy(m_EventObj);
                m_EventObj = obj;
            } else {
                Destroy(obj);
            }
        }

        public IEnumerator EventResultPlay(IResultInfo resultInfo = null)
        {
            if (!IsEventOpen) { yield break; }
            // Stays true from the start of the opening until Finish clears it.
            IsEventPlaying = true;
            yield return m_EventMain.PlayOpening();
            yield return m_EventMain.PlayResult(resultInfo);
            yield return m_EventMain.PlayEnding();
        }

        public IEnumerator EventModeSelectPlay()
        {
            if (!IsEventOpen) { yield break; }
            IsEventPlaying = true;
            yield return m_EventMain.PlayOpening();
            yield return m_EventMain.PlayModeSelect();
            yield return m_EventMain.PlayEnding();
        }

        public IEnumerator Finish()
        {
            // Finish clears the active event, so a later Init is needed before anything can play
            // again.
            if (!IsEventOpen) { yield break; }
            yield return m_EventMain?.Finish();
            IsEventPlaying = false;
            m_EventMain = null;
        }

        public void Dispose()
        {
            if (m_EventObj != null)
            {
                Destroy(m_EventObj);
            }
            m_EventObj = null;
        }
    }
}
