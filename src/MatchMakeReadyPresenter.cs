/*
 * Drives the matchmaking ready panel. The canvas is hidden when the component is enabled, and
 * SelectReadyType then does one of three things: it fixes the team layout, picks a side
 * automatically, or shows the panel and wires up its toggles and ready buttons. Ready clicks pass
 * through onClickReady to the caller-supplied OnReady callback. IsHost and ReadyCount adjust the
 * panel afterwards, and OnDisable removes the button handlers that SelectReadyType attached.
 */
using ChaseGame;
using ChaseGame.UserData;
using NetworkingModules;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MatchMakeReadyPresenter : MonoBehaviour
{
    [SerializeField] Canvas FCanvas;
    [Header("for HOST"), SerializeField] Image FHostPanelMaskImage;
    [SerializeField] TextMeshProUGUI FReadyCountText;
    [SerializeField] Toggle m_SkipDemo;
    [SerializeField] Toggle m_TeamMakeAAABBBToggle;
    [SerializeField] Toggle m_TeamMakeABABABToggle;
    [SerializeField] Toggle m_TeamMakeTestModeToggle;
    [Header("Ready Buttons"), SerializeField]
    Button FNormalReady;
    [SerializeField] Button FOniReady;
    [SerializeField] Button FHitoReady;
    bool _isHost;
    MatchingMlapiEntityDefines.E_TeamMake _teamMake;
    public MatchingMlapiEntityDefines.E_TeamMake TeamMake
    {
        get => _teamMake;
        private set
        {
            // Logs only on an actual change, so assigning the same layout again stays silent.
            if(_teamMake != value)
            {
                _teamMake = value;
                Debug.Log($"{GetType()} tm:{_teamMake}");
            }
        }
    }

    private void Awake()
    {
        if(KAMUNITY.KamunityInstance.isActive)
        {
            // Writes the field directly, so this initial value skips the setter's log.
            _teamMake = MatchingMlapiEntityDefines.E_TeamMake.TestModeMatchingGroup;
        }
    }
    private void OnEnable()
    {
        // Stays hidden until SelectReadyType decides whether the panel is shown at all.
        FCanvas.enabled = false;
    }
    private void OnDisable()
    {
        // Clears the handlers SelectReadyType added, so a later call after re-enabling does not
        // stack duplicate ready calls.
        FNormalReady.onClick.RemoveAllListeners();
        FOniReady.onClick.RemoveAllListeners();
        FHitoReady.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Set by the first delivered ready choice; nothing here clears it, so every later click is
    /// ignored.
    /// </summary>
    bool isReaied;
    void onClickReady(MatchingMlapiEntityDefines.ReadyType rt)
    {
        // Returning before the flag is set means a click with no subscriber is dropped without
        // using up the single allowed choice.
        if (OnReady == null)
        {
            return;
        }
        if (!isReaied)
        {
            Debug.Log($"{GetType()} {rt}");
            isReaied = true;
            OnReady(rt);
        }
    }
    public Action<MatchingMlapiEntityDefines.ReadyType> OnReady { get; set; }


    public void SelectReadyType()
    {
        // In 3on3 mode the layout is fixed to AAABBB, and the method returns before the panel is
        // shown or any listener is attached.
        if(XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.mode_3on3_aaaaaabbbbbb)
        {
            TeamMake = MatchingMlapiEntityDefines.E_TeamMake.AAABBB;
            return;
        }
        if(NetworkingsCommandLineArgs.IsNoSelectMatchMakeMode)
        {
            if (!_isHost)
            {
                // Range(0, 100) yields an int from 0 to 99, so 0–49 gives Oni and 50–99 gives
                // Hito, an even split. This call bypasses the isReaied guard, and the host gets no
                // automatic choice.
                OnReady?.Invoke(UnityEngine.Random.Range(0, 100) < 50 ? MatchingMlapiEntityDefines.ReadyType.Oni: MatchingMlapiEntityDefines.ReadyType.Hito);
            }
            return;
        }
        FCanvas.enabled = true;
        m_TeamMakeAAABBBToggle.onValueChanged.AddListener((val) => { if(val){ TeamMake = MatchingMlapiEntityDefines.E_TeamMake.AAABBB; } });
        m_TeamMakeABABABToggle.onValueChanged.AddListener((val) => { if (val) { TeamMake = MatchingMlapiEntityDefines.E_TeamMake.ABABAB; } });
        m_TeamMakeTestModeToggle.onValueChanged.AddListener((val) => { if (val) { TeamMake = MatchingMlapiEntityDefines.E_TeamMake.TestModeMatchingGroup; } });
        // Seeds TeamMake from the toggles' current state, because onValueChanged fires only on
        // later changes; test mode wins if several are on.
        if(m_TeamMakeTestModeToggle.isOn)
        {
            TeamMake = MatchingMlapiEntityDefines.E_TeamMake.TestModeMatchingGroup;
        }
        else if (m_TeamMakeAAABBBToggle.isOn)
        {
            TeamMake = MatchingMlapiEntityDefines.E_TeamMake.AAABBB;
        }
        else if (m_TeamMakeABABABToggle.isOn)
        {
            TeamMake = MatchingMlapiEntityDefines.E_TeamMake.ABABAB;
        }
        FNormalReady.onClick.AddListener(() => { onClickReady(MatchingMlapiEntityDefines.ReadyType.Normal); });
        FOniReady.onClick.AddListener(() => { onClickReady(MatchingMlapiEntityDefines.ReadyType.Oni); });
        FHitoReady.onClick.AddListener(() => { onClickReady(MatchingMlapiEntityDefines.ReadyType.Hito); });
    }

    public void IsHost(bool isHost)
    {
        Debug.Log($"{GetType()} IsHost:{isHost}");
        _isHost = isHost;
        FHostPanelMaskImage.enabled = !isHost;
        // Only the host can pick Oni or Hito; the Normal button is left as it was.
        FOniReady.interactable = isHost;
        FHitoReady.interactable = isHost;
    }
    public void ReadyCount(int count, int countMax)
    {
        // For count 3 and countMax 6, this shows "Ready" above "3 / 6".
        FReadyCountText.text = $"Ready\n{count} / {countMax}";
    }
    public bool IsSkipDemo() { return m_SkipDemo.isOn; }
}
