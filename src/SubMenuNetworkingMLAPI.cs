/*
 * Debug submenu that toggles a debug view on the NetworkingMLAPI object, if one exists, and sets
 * NetworkingsCommandLineArgs.IsNoSelectMatchMakeMode to the inverse of a toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubMenuNetworkingMLAPI : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Button FDebugView = null;
    [SerializeField]
    Toggle FDebugMatchSel = null;

    /// <summary>
    /// Starts true, so the first click turns the debug view off.
    /// </summary>
    bool trgDebugView = true;

    void Awake()
    {
    }
    void OnEnable()
    {
        FDebugView.onClick.AddListener(onDebugView);
        // The toggle is set before its listener is attached, so syncing it does not write back.
        FDebugMatchSel.isOn = !NetworkingsCommandLineArgs.IsNoSelectMatchMakeMode;
        FDebugMatchSel.onValueChanged.AddListener(onDebugMatchSel);
    }

    void OnDisable()
    {
        FDebugView.onClick.RemoveListener(onDebugView);
        FDebugMatchSel.onValueChanged.RemoveListener(onDebugMatchSel);
    }
    void onDebugView()
    {
        trgDebugView = !trgDebugView;
        var mlapi = FindObjectOfType<NetworkingMLAPI>();
        if (mlapi != null)
        {
            mlapi.DebugView(trgDebugView);
        }
    }

    void onDebugMatchSel(bool isOn)
    {
        NetworkingsCommandLineArgs.IsNoSelectMatchMakeMode = !isOn;
    }
}
