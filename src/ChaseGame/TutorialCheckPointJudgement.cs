/*
 * Tutorial version of the checkpoint judgement. It caches the team members, the store and its
 * checkpoints, and approves a check only for a Warrior whose checkpoint is not yet checked, by
 * calling okCallback. Entry number and team are not read, and CheckFull does nothing.
 */
using System;
using static ChaseGame.GameConstants;

namespace ChaseGame
{
    public class TutorialCheckPointJudgement : ICheckPointJudgement, IDisposable
    {
        IBattleTeamMember[] battleTeamMembers;
        ICheckPointStore checkPointStore;
        ICheckPoint[] checkPoints;
        
        public TutorialCheckPointJudgement(IGameMainDataStores iGMDS)
        {
            battleTeamMembers = iGMDS.BattleTeamStore.Members;
            checkPointStore = iGMDS.CheckPointStore;
            checkPoints = checkPointStore.CheckPoints;
        }

        public void Dispose()
        {
            // After this, Check must not be called, because checkPoints is null.
            battleTeamMembers = null;
            checkPointStore = null;
            checkPoints = null;
        }

        public void Check(int checkPointId, int entryNumber, Role role, BattleTeamDefs.EntryTeam team, Action okCallback)
        {
            if (role != Role.Warrior)
                return;
            // checkPointId is used directly as an array index, so it must be within range.
            if (checkPoints[checkPointId].Checked)
                return;
            if (okCallback == null)
                return;

            okCallback();
        }
        public void CheckFull(Action okCallback)
        {
        }
    }
}
