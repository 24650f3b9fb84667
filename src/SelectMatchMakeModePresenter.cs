/*
 * Lets the player choose how to match, and MatchingMLAPIPresenter polls SelectedMode every frame
 * until it leaves none. When the command-line flag is set, OnEnable picks LocalMatch at once and
 * hides the canvas, so the player never sees a choice.
 */
using UnityEngine;
using UnityEngine.UI;


    public class SelectMatchMakeModePresenter : MonoBehaviour
    {
        public enum Mode
        {
            none,
            Single,
            LocalMatch,
            GlobalMatch,
        }

        [SerializeField]
        Canvas FCanvas;

        public Mode SelectedMode { get; private set; }
		/// <summary>
		/// Used as the server address unless SelectGlobalMatch replaces it.
		/// </summary>
		public string ServerIpAddress { get; private set; } = "127.0.0.1";

		void Awake()
        {
        }

        private void OnEnable()
        {
            if (NetworkingsCommandLineArgs.IsNoSelectMatchMakeMode)
            {
                SelectedMode = Mode.LocalMatch;
                FCanvas.enabled = false;
            }
            else
            {
                FCanvas.enabled = true;
            }
        }

        /// <summary>
        /// ひとりで
        /// </summary>
        public void SelectSinglePlay()
        {
			SelectedMode = Mode.Single;
		}

        /// <summary>
        /// 同じ場所にいるひとと
        /// </summary>
        public void SelectLocalMatch()
        {
            SelectedMode = Mode.LocalMatch;
        }

        /// <summary>
        /// 遠くにいるひとと
        /// </summary>
        public void SelectGlobalMatch(string ipAddress)
        {
            // While aging play is enabled, global match requests are ignored and both the mode and
            // the address stay unchanged.
            if (!UJKAgingPlayManager.EnableAging){
            SelectedMode = Mode.GlobalMatch;
            ServerIpAddress = ipAddress;
			}
		}
    }
