/*
 * Tutorial data-access component that holds the tutorial event hub and, once the UI has loaded,
 * puts player names on the scene's BattlePlayerUnitRoot from the hub's UI data store.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialDataAccess : MonoBehaviour, IDataAccessTutorial
    {
        public TutorialEventHub eventHub;
        public IGameMainDataStores GameMainDataStores
        {
            get;
            private set;
        }

        public void SetEventHub(TutorialEventHub eh)
        {
            this.eventHub = eh;
        }

        public void LoadedUI()
        {
            // チュートリアルシーンからだとサーバー未起動で、従来のやり方では名前が上がらないので、
            // ここで決め打ちした名前を設定する
            var store = TutoData.EventHub.GameMainDataStores.BattlePlayerForUIDataStore;
            // Takes the first BattlePlayerUnitRoot found in the loaded scene.
            var root = Object.FindObjectOfType<BattlePlayerUnitRoot>();
            root.CreateName(store);
        }
        public Task CutSceneRoleChange()
        {
            return null;
        }
    }
}
