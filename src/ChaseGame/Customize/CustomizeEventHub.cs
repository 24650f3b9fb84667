/*
 * One scene object owns a single instance each of the UI, user-data and store-complete event
 * holders and hands them out through read-only properties. Parts in other additively loaded scenes
 * reach the same delegates through it; CustomizeMain finds it by the GameObject name
 * CustomizeEventHub.
 */
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Customize
{
    public class CustomizeEventHub : MonoBehaviour
    {
        /// <summary>
        /// Created with the component and never replaced, so every read of the property returns the
        /// same holder.
        /// </summary>
        private UiUpdateEvent FUIUpdateEvent                        = new UiUpdateEvent();

        private UserDataUpdateEvent FUserDataUpdateEvent            = new UserDataUpdateEvent();

        private StoreCompleteEvent FStoreCompleteEvent              = new StoreCompleteEvent();

        public UiUpdateEvent UiUpdateEvent
        {
            get { return FUIUpdateEvent; }
        }

        public UserDataUpdateEvent UserDataUpdateEventHub
        {
            get { return FUserDataUpdateEvent; }
        }

        public StoreCompleteEvent StoreCompletedEventHub
        {
            get { return FStoreCompleteEvent; }
        }

        void Awake()
        {

        }
    }
}
