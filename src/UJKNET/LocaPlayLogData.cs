/*
 * Plain data class serialized with Json.NET. NetGameData.CoSendPlayLog wraps it under a data key
 * next to the refId, and nothing here checks its values.
 */
using ChaseGame;

namespace UJKNET
{
    // One play's log record sent to the server.
    public class LocaPlayLogData
    {
        /// <summary>
        /// Number fields default to zero and reference fields to null until a caller sets them, and
        /// they are sent exactly as set.
        /// </summary>
        public int modeSelect;
        public int sakasamaFloorId;
        public string matchingId;
        public string stageId;
        public int teamId;
        public int humanCount;
        public int entryNumber;
        public int firstHito;
        public int result;
        public int roleChangeCount;
        public float timeRemain;
        public float myTeamScore;
        public float rivalTeamScore;
        public int contributePoint;
        public bool isMvp;
        public int mvpEntryNumber;
        public int killCount;
        public int assistKillCount;
        public int downCount;
        public int downCountNonFullCharge;
        public float charge;
        public int keyPowerGetCount;
        public int chainCount;
        public float maxEscapeTime;
        public float dangerPoint;
        /// <summary>
        /// Stays null unless assigned, and Json.NET then writes null rather than an empty array.
        /// </summary>
        public string[] medals;
        public int exp;
        public int matchingRank;
        public int matchingPower;
        public int charaId;
        public int charaLv;
        public int mainSkillCount;
        public int subSkillCount;
        public int dashCount;
        public int shutterDestroy;
        public int shutterHit;
        public int chatCount;
        public int killGetter3ComboCount;
        public int escapeBlockCount;
        public int warpCount;
        public int jumpPointCount;
        public bool isAllChara;
        public int MainSkillToKillCount;
        public int MainAbilityCount;
        public int gachaSelect;
        public string gachaId;
        public int playCount;
        public int entryPlayCount;
        /// <summary>
        /// modelCustomize and the three LogValue fields below are nested objects, serialized along
        /// with the record and null when unset.
        /// </summary>
        public CharacterModelCustomize modelCustomize;
        public int subSkillId;
        public int ability1;
        public int ability2;
        public int ability3;
        public string changeSingleTimestamp;
        public LogValue trafic;
        public LogValue latency;
        public LogValue frameTime;
    }
}
