/*
 * Serializable stage row: names, a practice image path and three BGM labels.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class StageDataParam
    {
        public string stageName;
        public string fullName;
        public string PracticeStageImagePath;
        public string hitoBgmLabel;
        public string oniBgmLabel;
        public string hitoShortBgmLabel;
    }
}
