using System;
using UnityEngine;

public class CheckPointMlapi : MonoBehaviour, ICheckPoint
{
    public int SetId { set => CheckPointID = value; }
    public int CheckPointID { get; private set; } = -1;
    public bool Checked { get; private set; }
    public int CheckerEntryNumber { get; private set; } = -1;
    public Action<ICheckPoint> OnChangeCheckPoint { get; set; }

    // Changes are reported once per real change, so applying the same snapshot twice is silent.
    public void SetChecked(bool check, int entryNumber)
    {
        if (Checked == check && CheckerEntryNumber == entryNumber) return;
        Checked = check;
        CheckerEntryNumber = check ? entryNumber : -1;
        OnChangeCheckPoint?.Invoke(this);
    }

    // A player's body touching the point asks the battle's check point rule; the rule's consent checks it for that player.
    void OnTriggerEnter(Collider other)
    {
        var unit = System.Array.Find(FindObjectsOfType<BattlePlayerUnit>(), u => u.CurrentCollider == other);
        var stores = unit?.GameMainDataStores;
        if (stores?.RuleJudgements?.CheckPoint == null || unit.TeamMember == null) return;
        stores.RuleJudgements.CheckPoint.Check(CheckPointID, unit.EntryNumber, unit.TeamMember.Role, unit.TeamMember.Team,
            () => stores.CheckPointStore.ServerCheck(CheckPointID, unit.EntryNumber));
    }
}
