/*
 * Shows the reward of the mission page on screen. Setup loads the icon of every reward in the
 * reward master into a pool, and ShowReward then takes sprites from that pool, so Setup must
 * finish before ShowReward is called. The pool is disposed when the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame.UserData;

namespace ChaseGame.Mission
{
    public class MissionReward : MonoBehaviour
    {
        #region インスペクター
        [SerializeField]
        private MissionRewardModel m_MissionReawrdModel = MasterDataManager.GetInstance().MissionReward;
        [SerializeField]
        private Image m_dressupImg = null;
        [SerializeField]
        private Image m_itemImg = null; 
        [SerializeField]
        private TextMeshProUGUI m_countText = null;
        #endregion インスペクター

        #region メンバー変数
        private ItemIconPool m_itemIconPool;
        #endregion メンバー変数
        #region 初期化メソッド
        public IEnumerator Setup()
        {
            // The pool is created once and reused if Setup runs again.
            if (m_itemIconPool == null)
            {
                m_itemIconPool = new ItemIconPool();
            }

            List<string> iconKeyList = new List<string>();
            foreach (MissionRewardParam param in m_MissionReawrdModel.param)
            {
                iconKeyList.Add(param.reward);
            }
            // ShowReward rents from this pool by item id, so only rewards listed in the master can
            // be shown.
            yield return m_itemIconPool.Reload(iconKeyList);
        }

        #endregion　初期化メソッド

        public void ShowReward(string itemId, int count)
        {
            // Items in the Cyan category show the item image with a count such as "×3". Any other
            // item shows the dressup image without a count.
            if (BaseID.GetCategory(itemId) == ItemCategory.Cyan)
            {
                m_itemImg.sprite = m_itemIconPool.Rent(itemId);
                m_countText.text = "×" + count.ToString();

                m_dressupImg.enabled = false;
                m_itemImg.enabled = true;
                m_countText.enabled = true;
            }
            else
            {
                m_dressupImg.sprite = m_itemIconPool.Rent(itemId);

                m_dressupImg.enabled = true;
                m_itemImg.enabled = false;
                m_countText.enabled = false;
            }

            m_itemImg.sprite = m_itemIconPool.Rent(itemId);
        }

        #region 消去メソッド
        private void OnDestroy()
        {
            if (m_itemIconPool != null)
            {
                m_itemIconPool.Dispose();
            }
        }
        #endregion 消去メソッド
    }
}
