/*
 * Holds a player's account progress: matching rank and experience, play and login counts, accepted
 * terms version, recent contribution points and tower floor results. Most members set or read one
 * field; UpdateSRank rewrites a high rank from league points, and the tower methods look floors up
 * in the master tower table by tower id and floor number, storing results by floor id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class UserPlay
    {
        /// <summary>
        /// New players start at rank value 1.
        /// </summary>
        public GameConstants.MatchingRank MatchingRank = (GameConstants.MatchingRank)1;
        public int MatchExp;
        public int PlayCount;
        public int LoginCount;
        public int ContinueLoginCount;
        public int AcceptTOSVersion;
        public DateTimeOffset LastLoginDate = DateTimeOffset.MinValue;
        public List<int> ContributePointHistory = new List<int>();
        public Dictionary<int, GameConstants.SakasamaFloorStatus> SakasamaFloorStatus = new Dictionary<int, GameConstants.SakasamaFloorStatus>();
        public int SakasamaLastChallenge;
        /// <summary>
        /// Contribution history keeps at most this many recent entries.
        /// </summary>
        const int ContributePointHistoryMax = 10;

        /// <summary>
        /// True while PlayCount is 0 or 1.
        /// </summary>
        public bool IsFirstPlay => PlayCount <= 1;

        public void SetMatchingRank(GameConstants.MatchingRank rank, int exp)
        {
            MatchingRank = rank;
            MatchExp = exp;
        }

        // At rank 13 and above the stored rank follows the league points: 14 at or above the border, else 13.
        public GameConstants.MatchingRank UpdateSRank(int seasonBorder)
        {
            if ((int)MatchingRank >= 13)
            {
                int point = UserLeagueData.CalcLeaguePoint(MatchingRank, MatchExp);
                // A border of 0 always gives 13. E.g. 1200 points against a border of 1000 gives
                // 14, 900 gives 13. Ranks below 13 are returned unchanged.
                MatchingRank = (GameConstants.MatchingRank)(seasonBorder == 0 || point < seasonBorder ? 13 : 14);
            }
            return MatchingRank;
        }

        public DateTimeOffset GetLastLoginDate() => LastLoginDate;
        public void SetLastLoginDate(DateTimeOffset date) => LastLoginDate = date;

        public void IncrementLoginCount(bool isContinue)
        {
            LoginCount++;
            // A broken streak restarts the run at 1, not 0.
            ContinueLoginCount = isContinue ? ContinueLoginCount + 1 : 1;
        }

        public void IncrementPlayCount() => PlayCount++;

        /// <summary>
        /// Never lowers the accepted version, so accepting an older one after a newer changes
        /// nothing.
        /// </summary>
        public void AcceptTOS(int version) => AcceptTOSVersion = Math.Max(AcceptTOSVersion, version);
        public bool IsAcceptTOS(int version) => AcceptTOSVersion >= version;
        /// <summary>
        /// 0 means no terms version was ever accepted.
        /// </summary>
        public bool IsNeverAccept() => AcceptTOSVersion == 0;

        public void AddContributePointHistory(int point)
        {
            ContributePointHistory.Add(point);
            // The oldest entry drops once an eleventh is added, e.g. the 11th point removes the
            // 1st.
            if (ContributePointHistory.Count > ContributePointHistoryMax) ContributePointHistory.RemoveAt(0);
        }

        /// <summary>
        /// The mean is cut toward zero: points 3 and 4 average 3.5 and give 3; an empty history
        /// gives 0.
        /// </summary>
        public int GetContributePointAverage() => ContributePointHistory.Count == 0 ? 0 : (int)ContributePointHistory.Average();

        /// <summary>
        /// Callers treat a null result as no such floor.
        /// </summary>
        static SakasamaTowerParam Floor(int towerId, int floorNo) => MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(towerId, floorNo);

        // The status stored by the last result on that floor; Notfound for a floor never tried.
        public GameConstants.SakasamaFloorStatus GetSakasamaFloorStatus(int floorId)
        {
            return SakasamaFloorStatus.TryGetValue(floorId, out var status) ? status : GameConstants.SakasamaFloorStatus.Notfound;
        }

        public GameConstants.SakasamaFloorStatus GetSakasamaFloorStatus(int towerId, int floorNo)
        {
            var floor = Floor(towerId, floorNo);
            // A floor missing from the table reads as Notfound, like one never tried.
            return floor == null ? GameConstants.SakasamaFloorStatus.Notfound : GetSakasamaFloorStatus(floor.id);
        }

        bool IsCleared(int floorId)
        {
            // Only Single, Multi and SingleMulti count as cleared; any other stored status does
            // not.
            return SakasamaFloorStatus.TryGetValue(floorId, out var s) && (s == GameConstants.SakasamaFloorStatus.Single || s == GameConstants.SakasamaFloorStatus.Multi || s == GameConstants.SakasamaFloorStatus.SingleMulti);
        }

        public void SetSakasamaFloorStatus(int floorId, GameConstants.SakasamaFloorStatus status) => SakasamaFloorStatus[floorId] = status;

        // The deepest floor number of the tower with a clear mark; 0 when none.
        public int GetSakasamaReachFloorNumber(int towerId)
        {
            int reach = 0;
            // Floors are checked from 1 upward until the table has no floor at that number; a
            // cleared floor counts even if a lower one is not, e.g. clears on 1 and 3 give 3.
            for (int no = 1; Floor(towerId, no) is SakasamaTowerParam floor; no++)
            {
                if (IsCleared(floor.id)) reach = no;
            }
            return reach;
        }

        // The floor of the last tower run; before any run, the first floor of the tower table.
        public int GetSakasamaLastChallenge()
        {
            // 0 marks no run yet; with an empty tower table this also returns 0.
            return SakasamaLastChallenge != 0 ? SakasamaLastChallenge : MasterDataManager.GetInstance().SakasamaTowerData.param.FirstOrDefault()?.id ?? 0;
        }
        public void SetSakasamaLastChallenge(int floorId) => SakasamaLastChallenge = floorId;
    }
}
