/*
 * Shows a player's name plate when they enter a slot. The plate is picked by team and slot, its
 * texts and images are filled from the player info, and then its "in" trigger fires.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MatchingPresenterPlates : MonoBehaviour
{
    //--------- SerializeField ---------
    [SerializeField] private Animator[] FYoursPlateAnimators;
    [SerializeField] private Animator[] FEnemysPlateAnimators;

    //--------- MonoBehaviour events ---------
    private void Awake()
    {
    }



    //--------- original methods ---------
    public void EntryPlayer(MatchingEntityDefines.MatchingTeams team, int entryNumber, MatchingEntityPlayerInfo info)
    {
        Animator animator = null;
        // Any team other than Yours uses the enemy plates; entryNumber must be within the chosen
        // array.
        if (team == MatchingEntityDefines.MatchingTeams.Yours)
        {
            animator = FYoursPlateAnimators[entryNumber];
        }
        else
        {
            animator = FEnemysPlateAnimators[entryNumber];
        }
        // The content is written before the trigger fires, so the plate enters already showing
        // this player.
        updateInfo(animator.gameObject, team, entryNumber, info);
        animator.SetTrigger("in");
    }


    private void updateInfo(GameObject plate, MatchingEntityDefines.MatchingTeams team, int entryNumber, MatchingEntityPlayerInfo info)
    {
        // The paths are relative to the animator's object; a missing child makes Find return null,
        // and the line throws.
        plate.transform.Find("plate/skill1").GetComponent<TextMeshProUGUI>().text = info.Skill1String;
        plate.transform.Find("plate/skill2").GetComponent<TextMeshProUGUI>().text = info.Skill2String;
        plate.transform.Find("plate/title").GetComponent<TextMeshProUGUI>().text = info.TitleString;
        plate.transform.Find("plate/name").GetComponent<TextMeshProUGUI>().text = info.NameString;

        // Only local plates set the "you" marker; enemy plates leave it untouched.
        if (team == MatchingEntityDefines.MatchingTeams.Yours)
        {
            plate.transform.Find("plate/you").gameObject.SetActive(info.IsYou);
        }

        plate.transform.Find("plate/mask/chara_icon").GetComponent<Image>().sprite = info.IconSprite;
        plate.transform.Find("plate/rank").GetComponent<Image>().sprite = info.RankSprite;
    }
}
