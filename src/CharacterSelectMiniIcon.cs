/*
 * Shows a small icon of the currently selected character, picked from the hito or oni sprite list
 * by character id.
 */
using System.Collections.Generic;
using static ChaseGame.GameConstants;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 縮小版のボタン表示
/// 通常選択中のキャラアイコンを切り替える
/// </summary>
public class CharacterSelectMiniIcon : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private List<Sprite> hitoMiniIconList;
    [SerializeField] private List<Sprite> oniMiniIconList;

    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        iconImage.sprite = hitoMiniIconList[0];
    }

    public void SetMiniIcon(int charaID, Role role)
    {
        // Role.Player uses the hito list and any other role the oni list. IDs are 1-based, so
        // charaID 3 reads index 2 and charaID 0 throws.
        List<Sprite> iconList = role == Role.Player ? hitoMiniIconList : oniMiniIconList;
        int index = charaID - 1;

        iconImage.sprite = iconList[index];
    }
}
