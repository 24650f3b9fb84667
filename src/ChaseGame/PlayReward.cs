/*
 * Computes the experience earned from one play, using the team's settlement, the player's CP and
 * the medals won. BasicExperience and TotalExperience both cap at 999. Both return a flat 250 in
 * SAKASAMA mode, so medal bonuses have no effect there. The constructor copies the medals into its
 * own list, and a null medal sequence reads as empty.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame
{
    public class PlayReward{
        /// 基礎経験値の満量．
        [PublicAPI]
        public const int ExprienceCapacity = 999;

        /// 基礎経験値の満量(決定戦演出時)．
        [PublicAPI]
        public const int ExperienceSakasamaCapacity = 250;

        /// 獲得したメダル．
        public IEnumerable<MedalDataParam> Medals => _medals ?? Enumerable.Empty<MedalDataParam>();

        /// 基礎経験値．
        /// プレイの内容から決まる経験値の上限．
        public int BasicExperience
        {
            get
            {
                // 順位
                int expResult = 0;
                // Placement points are WIN_ALONE 200, WIN 150, LOSS 100 and 0 for any other
                // settlement. Half the CP, by integer division, is added and the sum is capped.
                // For example, WIN with 301 CP gives 150 + 150 = 300.
                switch (_battleRecord.GetBattleSettlement(_selfRecord.Team))
                {
                    case BattleSettlement.WIN_ALONE:
                        expResult += 200;
                        break;
                    case BattleSettlement.LOSS:
                        expResult += 100;
                        break;
                    case BattleSettlement.WIN:
                        expResult += 150;
                        break;
                }

                // UPタイム中の獲得CP
                int expCP = _cp / 2;

                if(_mode == GameConstants.Mode.SAKASAMA){
                    return ExperienceSakasamaCapacity;
                }

                // 加算して返す
                return Mathf.Min(expResult + expCP, ExprienceCapacity);
            }
        }
        /// 加算経験値．
        /// メダルとか働くやつ．
        public int BonusExperience => Medals.Sum(e => e.exp);
        /// 獲得した経験値の合計．
        /// 基礎経験値にボーナスが掛かった後の値．
        public int TotalExperience{
            get{
                if(_mode == GameConstants.Mode.SAKASAMA){
                    return ExperienceSakasamaCapacity;
                }

                // The medal bonus is added before the cap, so a basic 900 with 200 in medals
                // yields 999, not 1100.
                return Mathf.Min(BonusExperience + BasicExperience, ExprienceCapacity);
            }
        }

        /// インスタンスを初期化する．
        [PublicAPI]
        public PlayReward(IResultInfo team, IEnumerable<MedalDataParam> medals, IResultPlayerInfo self, int cp, GameConstants.Mode mode) {
            _battleRecord = team;
            _medals = medals?.ToList();
            _selfRecord = self;
            _cp = cp;
            _mode = mode;
        }

        List<MedalDataParam> _medals;
        IResultInfo _battleRecord;
        IResultPlayerInfo _selfRecord;
        int _cp;
        GameConstants.Mode _mode;
    }
}
