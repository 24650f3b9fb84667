/*
 * Controls the battle sub-menu with two choices, ZENKOKU and LOCAL, each tied to a highlight
 * object. Start puts those objects in a list whose order matches the enum values. Select swaps
 * highlights by indexing that list with the enum, and Decide hides the panel once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

namespace ChaseGame
{
    /// <summary>
    /// 対戦選択画面用スクリプト
    /// </summary>
    public class ModeSelBattleSelect : MonoBehaviour
    {
        /// <summary>
        /// ZENKOKU is 0 and LOCAL is 1, matching their list positions in Start. NONE means nothing
        /// is selected, and the switch-off step in Select never uses it as an index.
        /// </summary>
        public enum MENU
        {
            ZENKOKU,
            LOCAL,
            NONE
        }

        //アニメータ(大元)
        [SerializeField]
        private Animator m_mainAnimator;

        //ボタンアニメオブジェクト
        [SerializeField]
        private GameObject m_zenkokuButtonAnim;
        [SerializeField]
        private GameObject m_localButtonAnim;

        [SerializeField]
        private Animator m_zenkokuInfo;

        public MENU SelectMenu { get; private set; } = MENU.NONE;
        public bool IsDecided { get; private set; }

        private List<GameObject> m_selectAnimObjects;

        //読み込みタイミングによってイベント処理できないため
        private void Start()
        {
            //ボタンアニメ
            m_selectAnimObjects = new List<GameObject>();
            m_selectAnimObjects.Add(m_zenkokuButtonAnim);
            m_selectAnimObjects.Add(m_localButtonAnim);

            foreach (var selected in m_selectAnimObjects)
            {
                selected.SetActive(false);
            }
        }

        public void Open(MENU menu)
        {
            // Records the menu without switching on its highlight, so a later Select with the same
            // menu returns early.
            m_mainAnimator.SetTrigger("in");
            // 直前のアニメーション選択
            SelectMenu = menu;

            // ランクマッチが解禁されていたら全国対戦画像ではなくランクマッチを表示
            var user = XrpcDataManager.Instance.UserPlay;
            // The info animation plays only when the player's matching rank is RANKING.
            if(user.MatchingRank == GameConstants.MatchingRank.RANKING)
            {
                m_zenkokuInfo.SetTrigger("in");
            }
        }

        public void Decide()
        {
            // Runs once and hides the whole panel through the main animator's object.
            if (IsDecided)
            {
                return;
            }
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
            m_mainAnimator.gameObject.SetActive(false);
            IsDecided = true;
        }

        /// <summary>
        /// 選択肢をセットする
        /// </summary>
        /// <param name="menu"></param>
        public void Select(MENU menu)
        {
            if (SelectMenu == menu)
            {
                return;
            }

            if (SelectMenu != MENU.NONE)
            {
                // Example: moving from ZENKOKU to LOCAL hides entry 0 and shows entry 1.
                m_selectAnimObjects[(int)SelectMenu].SetActive(false);
            }
            m_selectAnimObjects[(int)menu].SetActive(true);

            SelectMenu = menu;

            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
    }
}
