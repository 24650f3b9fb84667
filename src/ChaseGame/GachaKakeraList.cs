/*
 * Builds a list with one fragment panel for each character that is still locked, has at least one
 * fragment and needs a positive number of them. The hidden template m_panelOrigin is cloned into
 * m_content. Earlier clones are destroyed first, so UpdateKakeraList can be called again to
 * refresh the list.
 */
using System.Linq;
using UnityEngine;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;
using TMPro;
using UnityEngine.UI;

namespace ChaseGame
{
    public class GachaKakeraList : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_panelOrigin;
        [SerializeField]
        private Transform m_content;

        // Start is called before the first frame update
        void Start()
        {
            m_panelOrigin.gameObject.SetActive(false);
            UpdateKakeraList();
        }

        public void UpdateKakeraList()
        {
            CharaCustomizeData charaCustomizeData = XrpcDataManager.Instance.CharaCustomize;

            // A snapshot is taken before the loop. The template is hidden rather than destroyed if
            // it is among the panels found, and every other panel is removed.
            var panels = m_content.GetComponentsInChildren<GachaKakeraPanel>().ToArray();
            foreach (var panel in panels)
            {
                GameObject obj = panel.gameObject;
                if (obj == m_panelOrigin)
                {
                    obj.SetActive(false);
                    continue;
                }
                GameObject.Destroy(obj);
            }

            foreach (CharaDataParam charaDataParam in MasterDataManager.GetInstance().CharaData.param)
            {
                bool isHaveChara = charaCustomizeData.GetUnlock(charaDataParam.charaID);
                if (isHaveChara == false)
                {
                    int haveNum = charaCustomizeData.GetCharaFragment(charaDataParam.charaID);
                    int needNum = charaDataParam.needKakeraNum;

                    // For example, a character with 0 fragments, or one that needs 0, gets no
                    // panel.
                    if (haveNum > 0 && needNum > 0)
                    {
                        GameObject obj = GameObject.Instantiate(m_panelOrigin, m_content);
                        var panel = obj.GetComponent<GachaKakeraPanel>();

                        obj.SetActive(true);

                        panel.Init(charaDataParam.charaID, haveNum, needNum);
                    }
                }
            }
        }
    }
}
