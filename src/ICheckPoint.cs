/*
 * Check point with a write-only SetId, its checked state, the checker's entry and a change
 * callback.
 */
using System;

public interface ICheckPoint
{
    int SetId { set; }
    int CheckPointID { get; }
    bool Checked { get; }
    int CheckerEntryNumber { get; }
    Action<ICheckPoint> OnChangeCheckPoint { get; set; }
}
