/*
 * Debug submenu that sets which item a gacha draw position gives. Setting buttons choose a
 * position, kept in selectOrder and shown by highlighting; category buttons then either fill
 * DebugIO.GachaItems through the item list or, for CLEAR, remove that position's entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubMenuGacha : MonoBehaviour
{
    [SerializeField] private List<DebugSettingItemButton> debugSettingItemButtons;
    [SerializeField] private List<DebugGachaCategoryButton> debugGachaCategoryButtons;
    [SerializeField] private DebugGachaItemList listManager;

    /// <summary>
    /// CLEAR is not a list category; it removes the entry for the selected position.
    /// </summary>
    public enum DispalyType
    {
        BODY = 0,
        HEADACC,
        FOOT,
        WEAPON,
        OTHERS,
        BGM,
        CLEAR,
    }

    private int selectOrder;

    void OnEnable()
    {
        foreach (var button in debugSettingItemButtons)
        {
            button.GetComponent<Button>().onClick.AddListener(() => OnSelectTarget(button.Order));
        }
        foreach (var button in debugGachaCategoryButtons)
        {
            button.GetComponent<Button>().onClick.AddListener(() => OnPushCategoryButton(button.Type));
        }
        // Reapplies the last selection so the highlight is right on each enable; selectOrder
        // starts at 0.
        OnSelectTarget(selectOrder);
    }

    private void OnSelectTarget(int order)
    {
        selectOrder = order;
        foreach (var button in debugSettingItemButtons)
        {
            button.SetSelect(button.Order == selectOrder);
        }
    }

    private void OnPushCategoryButton(DispalyType type)
    {
        if (type == DispalyType.CLEAR)
        {
            ApplyData(selectOrder, null);
            return;
        }
        // The callback reads selectOrder when an item is pressed, so choosing another position
        // after opening the list applies the item to that new position.
        listManager.CreateItemButtonList(type, (string baseId) =>
        {
            ApplyData(selectOrder, baseId);
        });
    }

    // The chosen item is what the draw at that position of the next gacha gives; null takes the setting off.
    private void ApplyData(int order, string baseId)
    {
        if (baseId == null) DebugIO.GachaItems.Remove(order);
        else DebugIO.GachaItems[order] = baseId;
    }
}
