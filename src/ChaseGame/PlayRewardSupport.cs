using JetBrains.Annotations;

namespace ChaseGame
{
    /// <summary>
    /// Applies the double item and the bonus rate after the cap, so the result can go above 999.
    /// </summary>
    public static class PlayRewardSupport{
        /// 獲得経験値にボーナスを適用して返す．
        /// @param reward 着地報酬．
        /// @param useYochanBall 経験値2倍アイテムの使用有無．
        /// @param expBonusMag 倍率を100パーセント単位で指定する．
        /// @return 補正後の経験値．[reward]が `null` のとき 0．
        /// @note アイテムが使われていない場合は何もしない．
        [PublicAPI]
        public static int ApplyBonus(this PlayReward reward, bool useYochanBall, int expBonusMag){
            if(reward == null){
                return 0;
            }
            int exp = reward.TotalExperience;
            if (useYochanBall){
                exp *= 2;
            }
            // Rates of 100 or less are ignored, so the rate can only raise the experience. 999
            // doubled to 1998 at 150 gives 2997.
            if (expBonusMag > 100){
                // Multiplying first keeps precision; integer division then rounds down.
                exp = exp * expBonusMag / 100;
            }
            return exp;
        }
    }
}
