/*
 * Creates the tutorial's player unit from a prefab under this object and keeps its
 * BattlePlayerUnitRoot component; each call destroys the previous unit before building a new one.
 */
using ChaseGame.Map;
using UnityEngine;
using ChaseGame.UserData;

public class TutorialPlayerInstance : MonoBehaviour
{
    [SerializeField]
    private GameObject BattlePlayerUnitRoot;

    public BattlePlayerUnitRoot unitRoot { get; set; }

    public void MakeUnitRoot()
    {
        if (this.unitRoot != null)
        {
            Destroy(this.unitRoot.gameObject);
        }

        var prefab = Instantiate(this.BattlePlayerUnitRoot, this.transform);
        unitRoot = prefab.GetComponent<BattlePlayerUnitRoot>();
    }
}
