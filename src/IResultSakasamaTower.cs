/*
 * Sakasama tower outcome: FAIL or CLEAR, floor id and status, and per-rule statuses, with
 * JudgeResult deciding from a win flag.
 */
using System.Collections.Generic;
using ChaseGame;

public interface IResultSakasamaTower
{
    enum RESULT
    {
        FAIL,
        CLEAR,
    }

    RESULT Result { get; }
    int FloorID { get; }
    GameConstants.SakasamaFloorStatus FloorStatus { get; }
    IReadOnlyList<ISakasamaDataStore.RULE_STATUS> RuleStatus { get; }
    void JudgeResult(bool isWin);
}
