using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.UserData;

// A tower floor's outcome: the floor is cleared when the battle is won with no rule failed; a clear adds the
// solo or co-op mark to the marks the floor had, a failure leaves the floor open to challenge again.
public class ResultSakasamaTower : IResultSakasamaTower
{
    readonly List<ISakasamaDataStore.RULE_STATUS> ruleStatus;
    readonly bool isMulti;

    public ResultSakasamaTower(int floorId, IEnumerable<ISakasamaDataStore.RULE_STATUS> ruleStatus, bool isMulti)
    {
        FloorID = floorId;
        this.ruleStatus = ruleStatus.ToList();
        this.isMulti = isMulti;
    }

    public IResultSakasamaTower.RESULT Result { get; private set; }
    public int FloorID { get; }
    public GameConstants.SakasamaFloorStatus FloorStatus { get; private set; }
    public IReadOnlyList<ISakasamaDataStore.RULE_STATUS> RuleStatus => ruleStatus;

    public void JudgeResult(bool isWin)
    {
        var last = XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(FloorID);
        Result = isWin && !ruleStatus.Contains(ISakasamaDataStore.RULE_STATUS.FAILED) ? IResultSakasamaTower.RESULT.CLEAR : IResultSakasamaTower.RESULT.FAIL;
        if (Result == IResultSakasamaTower.RESULT.FAIL)
        {
            FloorStatus = last == GameConstants.SakasamaFloorStatus.Notfound ? GameConstants.SakasamaFloorStatus.CANCHALLENGE : last;
            return;
        }
        bool single = !isMulti || last == GameConstants.SakasamaFloorStatus.Single || last == GameConstants.SakasamaFloorStatus.SingleMulti;
        bool multi = isMulti || last == GameConstants.SakasamaFloorStatus.Multi || last == GameConstants.SakasamaFloorStatus.SingleMulti;
        FloorStatus = single && multi ? GameConstants.SakasamaFloorStatus.SingleMulti : single ? GameConstants.SakasamaFloorStatus.Single : GameConstants.SakasamaFloorStatus.Multi;
    }
}
