/*
 * Debug panel listing the rules of the selected Sakasama tower floor. OnEnable hides the root
 * object. When Start has an event hub, it reads the floor chosen in the user customize data and
 * shows the tower name and a line with the tower ID, floor and CPU levels. It then writes one text
 * per rule slot with that slot's status, type, rate and info.
 */
using ChaseGame;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;

internal class DebugSakasamaRules : MonoBehaviour
{
    [SerializeField]
    private GameObject RootObj;

    [SerializeField]
    private TextMeshProUGUI SaksamaInfo;

    [SerializeField]
    private TextMeshProUGUI SakasamaFloor;

    [SerializeField]
    private TextMeshProUGUI[] SakasamaRules;

    private NetworkingEventHub eventHub;

    private void OnEnable()
    {
        RootObj.SetActive(value: false);
    }

    private void OnDisable()
    {
        eventHub = null;
    }

    private void Start()
    {
        if (!(eventHub == null))
        {
            ISakasamaDataStore sakasamaDataStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SakasamaDataStore;
            int selectFloorID = XrpcDataManager.Instance.UserCustomize.SelectFloorID;
            SakasamaTowerParam sakasamaTowerData = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(selectFloorID);
            SaksamaInfo.text = sakasamaTowerData.towerName;
            // For example, tower 3, floor 5, friend CPU 2 and enemy CPU 4 give "TOWER ID:3 B5 F:2
            // E:4".
            SakasamaFloor.text = "TOWER ID:" + sakasamaTowerData.towerID + " B" + sakasamaTowerData.floorNumber + " F:" + sakasamaTowerData.friendCPULevel + " E:" + sakasamaTowerData.enemyCPULevel;
            int i = 0;
            // Seven slots are read, so SakasamaRules needs at least seven texts, and ruleInfo
            // needs an entry for every slot whose rule ID is non-zero.
            for (int num = 7; i < num; i++)
            {
                int ruleID = sakasamaDataStore.GetRuleID(i);
                float ruleRate = sakasamaDataStore.GetRuleRate(i);
                string statusText;
                // A status outside the four listed cases leaves the status part empty.
                switch (sakasamaDataStore.GetRuleStatus(i))
                {
                    case ISakasamaDataStore.RULE_STATUS.ACTIVATE:
                        statusText = "発動";
                        break;
                    case ISakasamaDataStore.RULE_STATUS.INVALID:
                        statusText = "無効";
                        break;
                    case ISakasamaDataStore.RULE_STATUS.FAILED:
                        statusText = "失敗";
                        break;
                    case ISakasamaDataStore.RULE_STATUS.ACHIEVED:
                        statusText = "達成";
                        break;
                    default:
                        statusText = "";
                        break;
                }
                // A rule ID of 0 gets no info text, which also drops the INFO: label below.
                string text2 = ((ruleID != 0) ? sakasamaTowerData.ruleInfo[i] : "");
                SakasamaRules[i].text = statusText + " TYPE:" + ruleID + " RATE:" + ruleRate + ((!string.IsNullOrEmpty(text2)) ? " INFO:" : "") + text2;
            }
        }
    }
}
