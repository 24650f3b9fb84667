/*
 * Builds a list of debug buttons, one per item of the chosen gacha category, as children of this
 * object. Each call first clears the old buttons, then reads the matching model's entries and
 * creates a button from the prefab for each entry, handing that item's id and the caller's action
 * to the button. Body, head accessory, foot, weapon and other items are listed only when enabled,
 * while every BGM entry is listed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame;

public class DebugGachaItemList : MonoBehaviour
{
    [SerializeField] private CharaBodyModel bodyParam;
    [SerializeField] private CharaHeadAccModel headaccParam;
    [SerializeField] private CharaFootModel footParam;
    [SerializeField] private CharaWeaponModel weaponParam;
    [SerializeField] private CharaOthersModel othersParam;
    [SerializeField] private BGMItemModel bgmParam;
    [SerializeField] private DebugGachaItemButton ButtonPrefab;

    /// <summary>
    /// All buttons of one list share the same action; a type with no case here, such as CLEAR,
    /// leaves the list empty after clearing.
    /// </summary>
    public void CreateItemButtonList(SubMenuGacha.DispalyType type, Action<string> action)
    {
        ResetList();
        switch (type)
        {
            case SubMenuGacha.DispalyType.BODY:
                foreach (var param in bodyParam.param)
                {
                    if (param.enable)
                    {
                        CreateButton(param.id, param.name, action);
                    }
                }
                break;
            case SubMenuGacha.DispalyType.HEADACC:
                foreach (var param in headaccParam.param)
                {
                    if (param.enable)
                    {
                        CreateButton(param.id, param.name, action);
                    }
                }
                break;
            case SubMenuGacha.DispalyType.FOOT:
                foreach (var param in footParam.param)
                {
                    if (param.enable)
                    {
                        CreateButton(param.id, param.name, action);
                    }
                }
                break;
            case SubMenuGacha.DispalyType.WEAPON:
                foreach (var param in weaponParam.param)
                {
                    if (param.enable)
                    {
                        CreateButton(param.id, param.name, action);
                    }
                }
                break;
            case SubMenuGacha.DispalyType.OTHERS:
                foreach (var param in othersParam.param)
                {
                    if (param.enable)
                    {
                        CreateButton(param.id, param.name, action);
                    }
                }
                break;
            case SubMenuGacha.DispalyType.BGM:
                foreach (var param in bgmParam.param)
                {
                    // BGM entries carry a number rather than a string id, so an id is formed by
                    // padding it to eight digits: id 42 gives "BGMU00000042".
                    CreateButton($"BGMU{param.id:D8}", param.title, action);
                }
                break;
        }
    }

    private void CreateButton(string baseId, string name, Action<string> action)
    {
        var button = Instantiate(ButtonPrefab, gameObject.transform);
        button.Init(baseId, name, action);
    }

    public void ResetList()
    {
        // Destroy takes effect at the end of the frame, so the old children still exist while the
        // new buttons are added in the same call.
        foreach (Transform n in gameObject.transform)
        {
            Destroy(n.gameObject);
        }
    }
}
