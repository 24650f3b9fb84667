/*
 * Shows chat bubbles at player slots. ChatMessage starts a coroutine that spawns the message's
 * prefab under the slot's anchor for that team, fires its "in" trigger, and destroys it five
 * seconds later.
 */
using System.Collections;
using UnityEngine;

public class MatchingPresenterChat : MonoBehaviour
{
    //--------- SerializeField ---------
    [SerializeField] private RectTransform[] FChatYourRTs;
    [SerializeField] private RectTransform[] FChatEnemyRTs;
    [SerializeField] private GameObject[] FChatYourPrefabs;
    [SerializeField] private GameObject[] FChatEnemyPrefabs;

    //--------- MonoBehaviour events ---------
    private void Awake()
    {
        // Destroys the first Animator object found on or below each anchor, so anchors start
        // without a bubble.
        foreach (var rt in FChatYourRTs)
        {
            Destroy(rt.GetComponentInChildren<Animator>().gameObject);
        }
        foreach (var rt in FChatEnemyRTs)
        {
            Destroy(rt.GetComponentInChildren<Animator>().gameObject);
        }
    }

    //--------- original methods ---------
    public void ChatMessage(MatchingEntityDefines.MatchingTeams team, int entryNumber, int messageNumber)
    {
        // Each call runs its own coroutine, so several bubbles can share one anchor at the same
        // time.
        StartCoroutine(coChat(team, entryNumber, messageNumber));
    }

    private IEnumerator coChat(MatchingEntityDefines.MatchingTeams team, int entryNumber, int messageNumber)
    {
        RectTransform[] rts = null;
        GameObject[] prefabs = null;

        switch (team)
        {
            case MatchingEntityDefines.MatchingTeams.Yours:
                rts = FChatYourRTs;
                prefabs = FChatYourPrefabs;
                break;
            case MatchingEntityDefines.MatchingTeams.Enemys:
                rts = FChatEnemyRTs;
                prefabs = FChatEnemyPrefabs;
                break;
        }
        // messageNumber indexes the team's prefabs and entryNumber indexes its anchors; a team
        // other than Yours or Enemys leaves both arrays null.
        var goChat = Instantiate(prefabs[messageNumber], rts[entryNumber]);
        goChat.GetComponent<Animator>().SetTrigger("in");
        yield return new WaitForSeconds(5f);
        Destroy(goChat);
    }
}
