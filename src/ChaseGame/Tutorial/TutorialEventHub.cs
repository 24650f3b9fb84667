/*
 * Bundles the tutorial's event objects and shared references so that other tutorial parts can
 * reach them from one place. The UI, common and base-move event objects are created with the
 * component, and the apply event comes from the inspector. The data stores and input references
 * stay null until their Set methods are called.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// チュートリアルで利用する各コマンドのイベントをまとめたオブジェクト
    /// </summary>

    public class TutorialEventHub : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector rather than created in code, so ApplyEvent is null if the
        /// field is left empty.
        /// </summary>
        [SerializeField]
        private ClientCommandApplyEvent FApplyEvent;

        /// <summary>
        /// チュートリアルで利用するUIのイベント
        /// </summary>
        public TutorialUIEvent TutorialUIEventHub { get { return FTutorialUIEvent; } }
        private TutorialUIEvent FTutorialUIEvent = new TutorialUIEvent();

        /// <summary>
        /// チュートリアルで利用する共通イベント
        /// </summary>
        public TutorialCommonEvent TutorialCommonEventHub { get { return FTutorialCommonEvent; } }
        private TutorialCommonEvent FTutorialCommonEvent = new TutorialCommonEvent();

        /// <summary>
        /// チュートリアルで利用する移動baseイベント
        /// </summary>
        public TutorialBaseMoveEvent TutorialBaseMoveEventHub { get { return FTutorialBaseMoveEvent; } }
        private TutorialBaseMoveEvent FTutorialBaseMoveEvent = new TutorialBaseMoveEvent();


        /// <summary>
        /// チュートリアルで利用するコマンド適用イベント
        /// </summary>
        public ClientCommandApplyEvent ApplyEvent { get { return FApplyEvent; } }

        /// <summary>
        /// Null until SetMainDataStores is called. The property setter is private, so the Set
        /// methods below are the only way to assign it from outside.
        /// </summary>
        private IGameMainDataStores gameMainDataStores;

        public IGameMainDataStores GameMainDataStores
        {
            get
            {
                return gameMainDataStores;
            }
            private set
            {
                gameMainDataStores = value;
            }
        }

        private TutorialInputUI playerInputUI;

        public TutorialInputUI PlayerInputUI {
            get
            {
                return playerInputUI;
            }
            private set
            {
                playerInputUI = value;
            }
        }

        private TutorialPlayerInput playerInput;

        public TutorialPlayerInput PlayerInput
        {
            get
            {
                return playerInput;
            }
            private set
            {
                playerInput = value;
            }
        }

        private IInputBattleShortCut playerInputShortCut;

        public IInputBattleShortCut PlayerInputShortCut { 
            get
            {
                return playerInputShortCut;
            }
            private set
            {
                playerInputShortCut = value;
            }
        }

        /// <summary>
        /// Each Set method writes its backing field directly and replaces any earlier value.
        /// </summary>
        public void SetMainDataStores(IGameMainDataStores stores)
        {
            this.gameMainDataStores = stores;
        }

        public void SetInput(TutorialPlayerInput input)
        {
            this.playerInput = input;
        }

        public void SetInputUI(TutorialInputUI inputUI)
        {
            this.playerInputUI = inputUI;
        }

        public void SetInputUIShortCut(IInputBattleShortCut inputUIShortCut)
        {
            this.playerInputShortCut = inputUIShortCut;
        }

        /// <summary>
        /// Does nothing; all state comes from the field initializers and the Set methods.
        /// </summary>
        void Awake()
        {
            return;
        }
    }
}
