/*
 * A mission detail window, built on MissionWindowBase, which MissionList opens when a mission row
 * is clicked. ShowInfo looks up the mission in the master data, loads its info image using the
 * mission's path, sets the image and opens the window. A click on the area outside the window
 * closes it. Loaded sprites are kept and released when the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

namespace ChaseGame.Mission
{
    public class MissionInfo : MissionWindowBase
    {
        #region インスペクター
        [SerializeField]
        private Image m_infoImage = null;           // 任意で入れ替え
        [SerializeField]
        private Button m_outAreaButton = null;
        #endregion インスペクター

        #region プライベート変数
        private List<ContentsAssetLoadOperator<Sprite>> m_Assets = new List<ContentsAssetLoadOperator<Sprite>>();
        #endregion プライベート変数

        #region Unityコールバック
        private void OnEnable()
        {
            // A click outside the window closes it; OnDestroy removes these listeners.
            m_outAreaButton.onClick.AddListener(CloseWindow);
        }
        #endregion Unityコールバック

        #region public関数
        // 他の経路から入力し、MissionList側でリセットしたい場合追加
        public void ResetWindow()
        {
            if (IsOpen())
            {
                // 強制的に閉じる
                CloseWindow();
            }
        }
        #endregion public関数

        /// <summary>
        /// お知らせする本体
        /// </summary>
        /// <param name="pageNumber">ミッションページ番号</param>
        /// <param name="missionNumber">ミッション番号</param>
        /// <returns></returns>
        public IEnumerator ShowInfo(int pageNumber, int missionNumber)
        {
            // An unknown page or mission number ends the coroutine without opening the window.
            var currentMission = MasterDataManager.GetInstance().Mission.GetMissionData(pageNumber, missionNumber);
            if(currentMission == null)
            {
                yield break;
            }

            string iconPath = $"{currentMission.path}";
            var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("Mission", string.Format("Textures/Info/ui_mission_info_{0}.png", iconPath));

            // Kept even when null so OnDestroy can release it. The image is replaced only when a
            // load operation exists.
            m_Assets.Add(spriteResult);
            if (spriteResult != null)
            {
                yield return spriteResult;
                m_infoImage.sprite = spriteResult.resource;
            }
            // Opens even when nothing was loaded, showing whatever sprite the image already had.
            OpenWindow();
        }

        // 終了要求(障害時なども含む)
        protected override void OnDestroy()
        {
            //読み込んでいるデータを全て破棄
            foreach (ContentsAssetLoadOperator<Sprite> perm in m_Assets)
            {
                perm?.Release();
            }
            m_Assets.Clear();

            m_outAreaButton.onClick.RemoveAllListeners();
            base.OnDestroy();
        }
    }
}
