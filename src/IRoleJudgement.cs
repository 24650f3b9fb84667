/*
 * Role change rule: start and completion notices plus a ready callback.
 */
using System;

public interface IRoleJudgement
{
    Action OnReady { get; set; }
    void ChangeStarted();
    void ChangeCompleted();
}
