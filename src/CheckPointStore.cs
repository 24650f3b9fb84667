/*
 * Stores the stage's check points and changes them through set, which compares a point's state
 * before and after the change. A newly checked point reports its checker's new total, and a
 * cleared one reports its former checker's. Only CheckPointMlapi points can change; any other kind
 * is left as it is.
 */
using System;
using System.Linq;

// The stage's check points: who checked each one; the counts per player are reported on change.
public class CheckPointStore : ICheckPointStore
{
    public ICheckPoint[] CheckPoints { get; }
    public Action<int, int, bool> OnChangeCheckPointCount { get; set; }

    public CheckPointStore(ICheckPoint[] checkPoints)
    {
        CheckPoints = checkPoints ?? new ICheckPoint[0];
    }

    /// <summary>
    /// Counted fresh on each call, so with three points held by entry 2 it returns 3.
    /// </summary>
    private int countOf(int entryNumber) => CheckPoints.Count(c => c.Checked && c.CheckerEntryNumber == entryNumber);

    private void set(ICheckPoint cp, bool check, int entryNumber)
    {
        if (!(cp is CheckPointMlapi m)) return;
        int before = m.CheckerEntryNumber;
        bool was = m.Checked;
        m.SetChecked(check, entryNumber);
        if (check && !was) OnChangeCheckPointCount?.Invoke(entryNumber, countOf(entryNumber), true);
        // Counts are taken after SetChecked, so they include this change; a point cleared while
        // held by no one reports nothing.
        if (!check && was && before >= 0) OnChangeCheckPointCount?.Invoke(before, countOf(before), false);
    }

    public void ServerCheck(int checkPointId, int entryNumber)
    {
        var cp = CheckPoints.FirstOrDefault(c => c.CheckPointID == checkPointId);
        // An already checked point keeps its first checker.
        if (cp != null && !cp.Checked) set(cp, true, entryNumber);
    }

    public void ServerAllCheckClear()
    {
        foreach (var cp in CheckPoints) set(cp, false, -1);
    }

    public void ServerAllClearOrChecked(bool check)
    {
        // Checking every point credits entry 0 with all of them.
        foreach (var cp in CheckPoints) set(cp, check, check ? 0 : -1);
    }

    public void ServerDebugCheckPointOneLeft()
    {
        for (int i = 0; i < CheckPoints.Length - 1; i++) set(CheckPoints[i], true, 0);
    }

    public void ServerCollectedUpdate() { }
    public void ClientApply(int index, bool check, int entryNumber) => set(CheckPoints[index], check, entryNumber);
    public void ClientApply() { }
}
