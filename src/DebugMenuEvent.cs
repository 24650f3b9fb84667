/*
 * Adds rows to a debug menu panel from prefabs. Each Add method instantiates its prefab under
 * Panel, takes the row component, sets the label and callbacks, then calls UpdateValue once so the
 * row shows its value when created; the row is returned so the caller can refresh it later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class DebugMenuEvent : MonoBehaviour
{
    [SerializeField]
    public GameObject Panel;
    [SerializeField]
    public GameObject LabelItemPrefab;
    [SerializeField]
    public GameObject ChangeValueItemPrefab;
    [SerializeField]
    public GameObject ButtonItemPrefab;
    [SerializeField]
    public GameObject DummyItemPrefab;

    internal DebugMenuItemLabel AddLabel(string label, Action<Text> view)
    {
        var instance = Instantiate(LabelItemPrefab, Panel.transform);
        var item = instance.GetComponent<DebugMenuItemLabel>();
        item.Label = label;
        item.UpdateAction = view;
        item.UpdateValue();
        return item;
    }

    internal DebugMenuItemChangeValue AddChangeValue(string label, Action<Text> view, Action plus, Action minus)
    {
        var instance = Instantiate(ChangeValueItemPrefab, Panel.transform);
        var item = instance.GetComponent<DebugMenuItemChangeValue>();
        item.Label = label;
        item.UpdateAction = view;
        item.IncAction = plus;
        item.DecAction = minus;
        item.UpdateValue();
        return item;
    }

    internal DebugMenuItemButton AddButton(string label, Action<Text> view, Action press)
    {
        var instance = Instantiate(ButtonItemPrefab, Panel.transform);
        var item = instance.GetComponent<DebugMenuItemButton>();
        item.Label = label;
        item.UpdateAction = view;
        item.ButtonAction = press;
        item.UpdateValue();
        return item;
    }

    /// <summary>
    /// Adds count rows from the dummy prefab; zero or a negative count adds none.
    /// </summary>
    internal void AddDummy(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Instantiate(DummyItemPrefab, Panel.transform);
        }
    }
}
