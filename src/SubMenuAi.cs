/*
 * Drives the AI part of a debug menu. On enable it finds the scene's NetworkingEventHub and
 * BattleDataAccess, wires the level up/down buttons and five ID panels, and shows the first CPU
 * agent's think level. The up and down buttons step that level between Default and Level_9 and
 * forward it to the CPU manager. Disabling drops the references and removes the listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ChaseGame;

/// <summary>
/// デバッグメニューのAI振る舞いに関連するものを扱う.
/// メニューパネルなどにアタッチされている.
/// </summary>
public class SubMenuAi : MonoBehaviour
{
    private enum TargetCpu : int
    {
        CPU0 = 0,
        CPU1 = 1,
        CPU2 = 2,
        CPU3 = 3,
        CPU4 = 4,
        CPU5 = 5,
        ALLWithOutHostPlayer = 6,
    }

    /// <summary>
    /// Default is -1 so stepping down from Level_0 reaches it and stepping up from it reaches
    /// Level_0; these int values are what the CPU manager receives.
    /// </summary>
    private enum CpuLevel : int
    {
        Default = -1,
        Level_0 = 0,
        Level_1 = 1,
        Level_2 = 2,
        Level_3 = 3,
        Level_4 = 4,
        Level_5 = 5,
        Level_6 = 6,
        Level_7 = 7,
        Level_8 = 8,
        Level_9 = 9,
    }

    private NetworkingEventHub eventHub;

    [SerializeField] Button FChangeEnableCpuAll;
    [SerializeField] SelectEnableCpuControl FChangeEnableCpu0;
    [SerializeField] SelectEnableCpuControl FChangeEnableCpu1;
    [SerializeField] SelectEnableCpuControl FChangeEnableCpu2;
    [SerializeField] SelectEnableCpuControl FChangeEnableCpu3;
    [SerializeField] SelectEnableCpuControl FChangeEnableCpu4;
    [SerializeField] SelectEnableCpuControl FChangeEnableCpu5;
    [SerializeField] Text FLevelText;
    [SerializeField] Button FCpuLevelUp;
    [SerializeField] Button FCpuLevelDown;

    [SerializeField] SelectComIDPanel selectComIDPanelCpu1;
    [SerializeField] SelectComIDPanel selectComIDPanelCpu2;
    [SerializeField] SelectComIDPanel selectComIDPanelCpu3;
    [SerializeField] SelectComIDPanel selectComIDPanelCpu4;
    [SerializeField] SelectComIDPanel selectComIDPanelCpu5;

    private List<SelectEnableCpuControl> cpuControlEnableButtonList;
    private CpuLevel level = CpuLevel.Default;

    private BattleDataAccess battleDataAccess;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        this.eventHub = FindObjectOfType<NetworkingEventHub>();
        this.battleDataAccess = FindObjectOfType<BattleDataAccess>();

        // Each enable adds these listeners anew, and the RemoveAllListeners calls in OnDisable
        // keep repeated enables from stacking duplicate calls.
        FCpuLevelUp.onClick.AddListener(() => { this.changeCpuLevel(1); });
        FCpuLevelDown.onClick.AddListener(() => { this.changeCpuLevel(-1); });

        // Panels are numbered 1 to 5, so entry 0 has no panel here; each panel's number is passed
        // to PresetComId.
        selectComIDPanelCpu1.OnClickEventAddListener(1, PresetComId);
        selectComIDPanelCpu2.OnClickEventAddListener(2, PresetComId);
        selectComIDPanelCpu3.OnClickEventAddListener(3, PresetComId);
        selectComIDPanelCpu4.OnClickEventAddListener(4, PresetComId);
        selectComIDPanelCpu5.OnClickEventAddListener(5, PresetComId);

        this.level = CpuLevel.Default;
        if (this.eventHub != null)
        {
            ICpuManager cpuManager = this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SyncStageObjects.CpuManager;
            if (cpuManager != null && cpuManager.CpuAgents != null && cpuManager.CpuAgents.Length >= 1)
            {
                // Only agent 0's level is read. The int-to-enum cast does no range check, so a
                // value outside -1..9 shows as a bare number in the text.
                this.level = (CpuLevel)(cpuManager.CpuAgents[0].CpuAgentBrain.ThinkLevel);
                this.FLevelText.text = this.level.ToString();
            }
        }
    }

    private void OnDisable()
    {
        this.eventHub = null;
        this.battleDataAccess = null;

        this.FChangeEnableCpuAll.onClick.RemoveAllListeners();

        this.FChangeEnableCpu0.OnClickEventRemoveListener();
        this.FChangeEnableCpu1.OnClickEventRemoveListener();
        this.FChangeEnableCpu2.OnClickEventRemoveListener();
        this.FChangeEnableCpu3.OnClickEventRemoveListener();
        this.FChangeEnableCpu4.OnClickEventRemoveListener();
        this.FChangeEnableCpu5.OnClickEventRemoveListener();

        FCpuLevelUp.onClick.RemoveAllListeners();
        FCpuLevelDown.onClick.RemoveAllListeners();

        this.cpuControlEnableButtonList?.Clear();
    }

    private void ChangeEnableCpu(int en, bool enable)
    {

    }


    private void changeCpuLevel(int val)
    {
        ICpuManager cpuManager = this.eventHub.GameMasterDataAccessEventHub.GameMainDataStores.SyncStageObjects.CpuManager;
        // Only val's sign counts: any negative val lowers by one and any positive val raises by
        // one. Level_0 goes down to Default (-1), Default stays put on a further down, and Level_9
        // stays put on an up.
        if (val < 0 && (int)this.level >= 0)
        {
            this.level -= 1;
        }
        else if (val > 0 && (int)this.level < 9)
        {
            this.level += 1;
        }
        FLevelText.text = this.level.ToString();
        // When the manager is missing the text still changes, so the shown level can differ from
        // the agents' level.
        if (cpuManager != null)
        {
            cpuManager.DebugChangeCpuLevel((int)level);
        }
    }

    private void PresetComId(int entryNumber, int? comId)
    {
    }

}
