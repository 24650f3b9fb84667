/*
 * Runs the scene in order. It prepares the info panel and the selector, wires timer expiry to a
 * forced select, and reveals the screens. It then runs a timed tower phase followed by a timed
 * floor phase. The chosen tower and floor are resolved to one record whose id is stored for the
 * next scene; then the screens are covered, the selector's assets are released and the scene
 * exits.
 */
using System.Collections;
using ChaseGame.Timer;
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame
{
    public class SakasamaTowerSelectSceneManager : SceneStackBase
    {
        [SerializeField] private TimerSystem timerSystem;
        [SerializeField] private TimerObject timerObject;
        /// <summary>
        /// Seconds allowed for each phase; when the time runs out the timer calls
        /// sakasamaSelect.Timeup.
        /// </summary>
        [SerializeField] private float towerSelectTime;
        [SerializeField] private float floorSelectTime;
        [SerializeField] private SakasamaTowerSelect sakasamaSelect;
        [SerializeField] private TowerInfo sakasamaInfo;

        private void Start()
        {
            StartCoroutine(Main());
        }

        public IEnumerator Main()
        {
            var lastTowerId = XrpcDataManager.Instance.UserPlay.GetSakasamaLastChallenge();
            var lastFloor = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(lastTowerId);

            // The info panel starts on the last challenged tower and uses the frame type of that
            // tower's floor 1 record.
            sakasamaInfo.Init(lastFloor.towerID, MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(lastFloor.towerID, 1).towerWakuType);
            yield return sakasamaSelect.CoMainInit();

            // Subscribed once for both phases, so expiry in either phase forces the current
            // choice.
            timerSystem.Subscribe(sakasamaSelect.Timeup);

            WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.BOTH);
            yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.BOTH);

            yield return Select();
        }


        private IEnumerator Select()
        {
            timerSystem.StartTimer(towerSelectTime);
            timerObject.PlayCountSfx();

            // The SakasamaSelect output is raised only while a phase waits for input, and the
            // timer is paused as soon as each phase returns.
            UJKIO.SetBoolean(BooleanOutputType.SakasamaSelect, true);
            yield return sakasamaSelect.TowerSelect();
            UJKIO.SetBoolean(BooleanOutputType.SakasamaSelect, false);
            timerSystem.PauseTimer();

            timerSystem.StartTimer(floorSelectTime);
            timerObject.PlayCountSfx();
            UJKIO.SetBoolean(BooleanOutputType.SakasamaSelect, true);
            yield return sakasamaSelect.FloorSelect();
            UJKIO.SetBoolean(BooleanOutputType.SakasamaSelect, false);
            timerSystem.PauseTimer();

            StartCoroutine(Finish());
        }

        private IEnumerator Finish()
        {
            // Tower id and floor number together pick one record. Its id is what leaves this
            // scene, both as the return value and as the selected floor id.
            var selectedParam = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(sakasamaSelect.SelectedTowerID, sakasamaSelect.SelectedFloorNumber);

            userData.sceneReturn = selectedParam.id;

            XrpcDataManager.Instance.UserCustomize.SetSelectFloorID(selectedParam.id);

            // Screen one and screen two are covered with different wipe types; the wait below
            // covers both screens.
            WipeManager.Instance.WipeIn(WipeType.WHITE_2, flag: WipeManager.ScreenFlag.ONE, isPause: false);
            WipeManager.Instance.WipeIn(WipeType.DEFAULT, flag: WipeManager.ScreenFlag.TWO, isPause: false);

            yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.BOTH);

            // Sprites are released only after the wipe has hidden them.
            yield return sakasamaSelect.CoMainFinish();
            Exit();
        }
    }
}
