/*
 * Debug panel with two toggles, for CPU control and route display. Start turns both off before
 * subscribing, so that reset does not reach the handlers. The handlers then receive each later
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuAi : MonoBehaviour
{
    [SerializeField]
    private Toggle FCpuEnabledToggle;

    [SerializeField]
    private Toggle FRouteDisplayEnabledToggle;

    private void Awake()
    {
    }

    private void Start()
    {
        FCpuEnabledToggle.isOn = false;
        FRouteDisplayEnabledToggle.isOn = false;
        FCpuEnabledToggle.onValueChanged.AddListener(changeCpuEnabled);
        FRouteDisplayEnabledToggle.onValueChanged.AddListener(changeRouteDisplay);
    }

    private void changeCpuEnabled(bool enabled)
    {
    }

    private void changeRouteDisplay(bool enabled)
    {
    }
}
