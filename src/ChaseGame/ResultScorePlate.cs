/*
 * Fills one player's result plate and computes the matching-rank change after a match.
 * ResultScorePlate.Init writes the names, score, character icon and per-player stats as full-width
 * digits and picks the background sprite. It also stores the player, role and self flag that
 * ShowBestPlayerBadge later uses for the MVP animation and voice. ResultUpdateRank.UpdateRank
 * turns the match score into a deviation value against the current rank's average and spread, then
 * looks up a gauge gain. It adjusts that gain for win or loss and for computer players, applies
 * rank caps and promotion or demotion, returns before and after values for the animation, and
 * saves the new rank and gauge to the user data.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ChaseGame
{
    public class ResultScorePlate : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI playerName;
        [SerializeField] TextMeshProUGUI anotherName;
        [SerializeField] TextMeshProUGUI score;
        [SerializeField] Image         icon;
        [SerializeField] Image         playerBanner;
        [SerializeField] Image         grade;
        [SerializeField] Image         backgound;

        [SerializeField] TextMeshProUGUI killCount;
        [SerializeField] TextMeshProUGUI assistKillCountIntegerPart;    // 整数部(小数点上)
        [SerializeField] TextMeshProUGUI assistKillCountDecimalPart;    // 小数部(小数点下)
        [SerializeField] TextMeshProUGUI chainCount;
        [SerializeField] TextMeshProUGUI keyBig;
        [SerializeField] TextMeshProUGUI keySmall;
        [SerializeField] TextMeshProUGUI escapeTime;

        [SerializeField] Animator        animatorMvp;//!< MVPになった時のアニメーション

        [Space]
        [SerializeField]
        private Sprite selfPlate;

        [SerializeField]
        private Sprite otherPlate;

        [SerializeField]
        private Sprite emptyPlate;

        public bool isMe{ get; protected set; }
        public GameConstants.Role lastRole { get; protected set; }

        public IResultPlayerInfo resultPlayerInfo { get; protected set; }

        public void Init(IResultPlayerInfo resultPlayerInfo, GameConstants.Role lastRole, int ContributePoint, bool isMe, ShogoParam title, bool hideName, int entryNumber, bool isFrend, SakasamaTowerParam param)
        {
            // Another player's name is replaced by a fixed label followed by entryNumber + 1 in
            // full-width digits, so entry 0 shows as １.
            if (playerName) playerName.text = (!isMe && hideName) ? "プレーヤー" + TextMeshProUtility.ConvertFullWidthChar((entryNumber + 1).ToString()) : resultPlayerInfo.Name;
            // When title is null, the sticker line receives null.
            if (anotherName) anotherName.text = (!isMe&& hideName) ? "新人チェイサー" : title?.name; // ステッカー
            if (score) score.text = CGPUtility.ReplaceToWideNumber(ContributePoint, "D");
            // Killers get the killer icon variant; every other role gets the normal character
            // icon.
            var charaDispState = lastRole == GameConstants.Role.killer ? ChaseGame.System.CharaDispState.Killer : ChaseGame.System.CharaDispState.CharaIcon;
            icon.sprite = ChaseGame.System.CharaSpriteDataManager.Instance.GetCharacterIconSprite(resultPlayerInfo.CharacterId, charaDispState);
            // The player banner is shown only on the player's own plate.
            playerBanner?.gameObject.SetActive(isMe);

            // Unlike the name, title and score fields, the stat fields below are used without a
            // check, so they must be assigned in the Inspector.
            killCount.text               = CGPUtility.ReplaceToWideNumber(resultPlayerInfo.KillGetterCount, "D");

            // 小数部有りの支援キル数表示
            // 例 支援キル数が15だったら、整数部「１」小数部「５」という表示になる
            assistKillCountIntegerPart.text = CGPUtility.ReplaceToWideNumber(resultPlayerInfo.AssistKillCount / 10, "D");
            // Values under 10 show a zero integer part, so 7 displays as ０ and ７.
            assistKillCountDecimalPart.text = CGPUtility.ReplaceToWideNumber(resultPlayerInfo.AssistKillCount % 10, "D");

            chainCount.text              = CGPUtility.ReplaceToWideNumber(resultPlayerInfo.ChainCount, "D");

            {// キーパワーは整数部と小数部を独立させている。
                //　例 キーパワーが55だったら　整数部「５」小数部「５」という表示になる
                int iKeyBig = resultPlayerInfo.ChargedKeyPower / 10;
                int iKeySmall = resultPlayerInfo.ChargedKeyPower % 10;
                keySmall.text = CGPUtility.ReplaceToWideNumber(iKeySmall, "D");
                keyBig.text = CGPUtility.ReplaceToWideNumber(iKeyBig, "D");
            }
            // DangerPoint is floored, so 12.9 shows as １２.
            escapeTime.text              = CGPUtility.ReplaceToWideNumber(Mathf.FloorToInt(resultPlayerInfo.DangerPoint), "D");

            if(backgound)
            {
                if(param == null)
                {
                    backgound.sprite = isMe ? selfPlate: otherPlate;
                }
                else 
                {
                    // In the hide-friend special mode, friends whose entry number is at or past
                    // the rule value get the empty plate, and everyone else gets the normal plate.
                    if(param.specialMode == SakasamaTowerParam.SPECIAL_TYPE.HIDE_FRIEND)
                    {
                        // ruleType and ruleValue are read as parallel arrays: the rule value sits
                        // at the same index as the hide-friend type.
                        int idx = Array.IndexOf(param.ruleType, (int)SakasamaTowerParam.SPECIAL_TYPE.HIDE_FRIEND);
                        if(entryNumber >= param.ruleValue[idx] && isFrend) backgound.sprite = emptyPlate; 
                        else backgound.sprite = isMe ? selfPlate: otherPlate;
                    }
                    else
                    {
                        backgound.sprite = isMe ? selfPlate: otherPlate;
                    }
                }
            }

            // These are stored last; ShowBestPlayerBadge reads lastRole and resultPlayerInfo, so
            // Init must run first.
            this.isMe             = isMe;
            this.lastRole         = lastRole;
            this.resultPlayerInfo = resultPlayerInfo;
        }

        public void ShowBestPlayerBadge(bool immediate)
        {
            if (immediate)
            {
                // immediate jumps straight to the loop state with no sound; otherwise the intro
                // plays with the MVP sound effect and the character's MVP voice.
                animatorMvp.Play("result_mvp_icon_loop", 0);
            }
            else
            {
                animatorMvp.Play("result_mvp_icon_in", 0);
                UJKAudio.PlaySfx("SFX_SYS_MVP1");
                // The voice set depends on the last role: killers use the closer set and all
                // others the survivor set.
                var chara_type = lastRole == GameConstants.Role.killer ? UJKAudio.CharaType.CLOSER : UJKAudio.CharaType.SURVIVOR;
                UJKAudio.PlayCharaVox(UJKAudio.SLOT.VOICE_ACTOR , resultPlayerInfo.CharacterId, chara_type, "MVP1", 0);                
            }
        }
    }

    public static class ResultUpdateRank
    {
        // ランク目安の式 偏差*10+50
        public static void UpdateRank(
                int score,
                out int o_BeforeRank,
                out int o_BeforeGauge,
                out int o_AfterRank,
                out int o_AfterGauge,
                BattleSettlement result,
                int cntComMyTeam,
                int cntComRivalTeam,
                bool burstMySelf,
                bool burstRival
            )
        {
            // The current rank and gauge come from this user object, and the same object receives
            // the result at the end.
            UserPlay user = ChaseGame.UserData.XrpcDataManager.Instance.UserPlay;

            // プレイヤー情報（ランク、ゲージ）
            int beforeRank = (int)user.MatchingRank;
            int beforeGauge = user.MatchExp;

            // 出力
            o_BeforeRank = beforeRank;
            // Set early and later overwritten with the same values.
            o_BeforeGauge = beforeGauge;

            double sd = 0;
            double avg = 0;

            if(SystemDataManager.Instance.RankUpData == null)
            {
                // Fallback average of 150 and spread of 50 when no rank-up table is loaded.
                sd = 50.0;
                avg = 150.0;
            }
            else
            {
                var ranks = SystemDataManager.Instance.RankUpData.data;
                var current = ranks.Find(n=>(int)n.rank == beforeRank);
                if(current == null)
                {
                    // An unknown rank falls back to the table's first entry.
                    current = ranks[0];
                }    
                sd = (double)current.cont_stddev;
                avg = (double)current.cont_avg;
            }

            float dev = 50.0f;
            if(sd != 0)
            {
                // Deviation value: score 200 with average 150 and spread 50 gives 10×50/50+50 =
                // 60; a zero spread leaves 50.
                dev = (10f * ((float)score - (float)avg) / (float)sd ) + 50f;
            }

            // Picks the exp table entry whose rank list includes the current rank, falling back to
            // the entry containing rank 1.
            var target = SystemDataManager.Instance.GameConfig.matchExpTable.Find(n=>n.matchingRank.Contains(beforeRank));

            if(target == null)
            {
                target = SystemDataManager.Instance.GameConfig.matchExpTable.Find(n=>n.matchingRank.Contains(1));
            }

            int index = SystemDataManager.Instance.GameConfig.matchExpTable.IndexOf(target);
            if(index >= 0)
            {
                target = SystemDataManager.Instance.GameConfig.matchExpTable[index];
            }

            // The table lists its thresholds from low to high; a reversed copy puts the highest first.
            var values = Enumerable.Reverse(target.values).ToList();

            // The first entry at or below dev is the highest threshold reached: thresholds 40, 50
            // and 60 with dev 55 select 50.
            var data = values.Find(n=>n.dev <= dev);

            if(data == null)
            {
                // Below every threshold, the last reversed entry, which is the lowest threshold,
                // is used.
                data = values[values.Count-1];
            }

            int abilitySum = 0;
            // Win and loss bonuses are indexed by rank, so a rank past either array's end gets no
            // bonus; any result other than win or loss also gets 0.
            if(beforeRank < SystemDataManager.Instance.GameConfig.matchiWinExp.Length && beforeRank < SystemDataManager.Instance.GameConfig.matchiLoseExp.Length)
            {
                switch(result)
                {
                    case BattleSettlement.Winner:
                        abilitySum = SystemDataManager.Instance.GameConfig.matchiWinExp[beforeRank];
                        break;
                    case BattleSettlement.Loser:
                        abilitySum = SystemDataManager.Instance.GameConfig.matchiLoseExp[beforeRank];
                        break;
                }
            }

            int gainExp = data.add + abilitySum;

            if(gainExp > 0)
            {
                // 味方COM減算
                // ランク７以上の場合、減算される
                // 自分が１体目なら１００％。２体目なら８５％、３体目なら７０％
                if(beforeRank >= 7)
                {
                    // A positive gain at rank 7 or above is cut by halfRankExp percent per rival
                    // computer player. Rank 8 with 2 rival COMs gives 100 − 30 = 70%, so 20
                    // becomes 14. burstMySelf forces three steps: 55% below rank 10 and 10% from
                    // rank 10 up.
                    int halfRankExp = beforeRank >= 10 ? 30 : 15;
                    int rate = 100 - (cntComRivalTeam * halfRankExp);
                    if(burstMySelf)
                    {
                        rate = 100 - (3 * halfRankExp);
                    }
                    
                    // Integer division truncates, and a result of 0 is raised to 1 so a positive
                    // gain never disappears.
                    gainExp = (gainExp * rate) / 100;
                    
                    // ０にならないように小数点以下切り上げ
                    if(gainExp == 0) gainExp = 1;
                }
            }
            else
            { 
                // 敵COM加算
                // ランク４以上の場合、COM数に応じて減点が軽減される
                // バースト時は４０％
                if(gainExp < 0 && beforeRank >= 4)
                {
                    // A loss at rank 4 or above is scaled by (10 − 3 per own-team COM)/10. With 1
                    // COM, −15 becomes −105/10 = −10, since division truncates toward zero.
                    // burstRival fixes the factor at 4/10.
                    int nRule = (10 - (cntComMyTeam * 3));
                    if (burstRival)
                    {
                        nRule = (4);    // 4/10 = 40%
                    }
                    gainExp = (gainExp * nRule) / 10;
                }
            }
            // 勝者のラットはマイナスへいかないようにする
            if (result == BattleSettlement.Winner)
            {
                // Winners never lose gauge, even if the lookup gave a negative value.
                gainExp = Mathf.Max(gainExp, 0);
            }

            int afterRank = beforeRank;
            int afterGauge= beforeGauge+gainExp;

            bool isSeason = SystemDataManager.Instance.League != null && SystemDataManager.Instance.League.season_id != 0;

            int limitRank = SystemDataManager.Instance.GameConfig.matchingRankLimit;
            if (isSeason)
            {
                // During a season the rank cap is 14 instead of the configured limit.
                limitRank = 14;
            }

            // 自身より上位ランクのボーナスは制限
            if (afterRank > limitRank)
            {
                // afterRank still equals beforeRank here, so this only clamps a stored rank that
                // already exceeds the cap.
                afterRank = limitRank;
            }

            // 上限チェック
            bool isLimit =( (!isSeason)
                        &&  (afterRank >= SystemDataManager.Instance.GameConfig.matchingRankLimit)
                        &&  (afterGauge > SystemDataManager.Instance.GameConfig.matchingRankExpLimit));
            // Outside a season, at or above the configured top rank, the gauge is held at the
            // configured exp limit, and promotion and demotion below are skipped.
            if (isLimit)
            {
                afterGauge = SystemDataManager.Instance.GameConfig.matchingRankExpLimit;
            }

            // 演出用
            o_BeforeRank = beforeRank;
            o_BeforeGauge = beforeGauge;
            o_AfterRank = afterRank;
            o_AfterGauge = afterGauge;

            if(!isLimit)
            {
                if(afterGauge >= 100)
                {
                    // 100超え、昇格
                    if(afterRank < 13)
                    {
                        // Promotion: rank 5 with gauge 110 becomes rank 6; the animation fills to
                        // 100 while the stored gauge restarts at 50. Ranks 13 and above keep their
                        // gauge instead.
                        afterRank++;
                        o_AfterRank = afterRank;
                        o_AfterGauge = 100;
                        afterGauge = 50;
                    }
                }
                else if(afterGauge <= 0)
                {
                    // 0を切る。０または降格
                    if(afterRank >= 13)
                    {
                        // Demotion from 13 or above always lands on 12, and other ranks drop one,
                        // never below 1. The animation empties to 0 while the stored gauge
                        // restarts at 50.
                        afterRank = 12;
                    }
                    else
                    {
                        afterRank--;
                    }
                    if(afterRank <= 0)
                    {
                        afterRank = 1;
                    }

                    o_AfterRank = afterRank;
                    o_AfterGauge = 0;
                    afterGauge = 50;
                }
            }

            if(afterRank >= 13)
            {
                // Ranks 13 and above are split by league points against a border, which is 1400
                // when no rank-up table is loaded; a border of 0 always gives rank 13.
                int border = SystemDataManager.Instance.RankUpData == null ? 1400 : SystemDataManager.Instance.RankUpData.season_border;
                // 境界ポイント未満であれば13ランク、以上であれば14ランク付与
                int leaguePoint = UserData.UserLeagueData.CalcLeaguePoint((GameConstants.MatchingRank)afterRank, afterGauge);
                if(border == 0 || leaguePoint < border)
                {
                    afterRank = 13;
                }
                else
                {
                    afterRank = 14;
                }
                o_AfterRank = afterRank;
            }

            // ユーザデータへセット（ダイアログ表示に使われる）
            user.SetMatchingRank((GameConstants.MatchingRank)afterRank, afterGauge);
        }
    }
}
