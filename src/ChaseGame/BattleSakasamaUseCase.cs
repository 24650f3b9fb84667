/*
 * Applies the tower's per-battle rules by reading up to seven rule slots from the
 * SakasamaDataStore, recording in indexList which slot holds each rule ID, and calling the
 * matching activator in ruleActive with that slot's rate. Most activators make a one-off change to
 * the stores, such as key power, charge limits, respawn counts, gauge or speed rates, or blocked
 * actions. They target the client's team, the opposing team or every member. The others subscribe
 * handlers to store events: power changes, server time-left ticks, a team filling its key, and
 * role assignment. These handlers reread their slot's rate through indexList, then change power or
 * mark the slot RESULTED, and detach themselves when done. RuleAttach must run after construction,
 * because indexList starts with no slot recorded for any rule. Dispose detaches the handlers that
 * rules 2, 3, 4, 5 and 9 subscribe.
 */
namespace ChaseGame
{
    using UnityEngine;
    using global::System;
    using Event.Networking.Battle;

    /// <summary>
    /// バトル シーン逆さまタワー用のユースケースです。
    /// </summary>
    public class BattleSakasamaUseCase : IDisposable
    {
        /// <summary>NetworkingEventHub。</summary>
        private NetworkingEventHub eventHub;

        /// <summary>プレゼンター。</summary>
        private IOutputBattle presenter;

        /// <summary>データアクセス担当。</summary>
        private IDataAccessBattle dataAccess;

        /// <summary>マスターデータストア</summary>
        private IGameMainDataStores gameMainDataStores;

        /// <summary>ルール一覧</summary>
        private Action<float>[] ruleActive;

        /// <summary>ルール参照リスト</summary>
        private int[] indexList;

        /// <summary>有効でない</summary>
        private const int NOT_AVAILABLE_INDEX_VALUE = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BattleSakasamaUseCase(NetworkingEventHub eh, IOutputBattle o, IDataAccessBattle da)
        {
            eventHub = eh;
            presenter = o;
            dataAccess = da;
            // The stores are read once through the hub and kept in this field. Dispose clears
            // eventHub but leaves this reference set, so the Finish methods that Dispose calls can
            // still reach the stores to detach handlers.
            gameMainDataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;

            // An entry's position in the array is its rule ID, because RuleAttach calls
            // ruleActive[id]. ID 1 runs ActiveRule1 and ID 56 runs ActiveRule56. Position 0 is
            // null because an ID of 0 marks an empty slot and is never dispatched. An ID above 56
            // would index past the end. A new rule's activator must go at the position equal to
            // its ID.
            ruleActive = new Action<float>[]
            {
                null,
                ActiveRule1,
                ActiveRule2,
                ActiveRule3,
                ActiveRule4,
                ActiveRule5,
                ActiveRule6,
                ActiveRule7,
                ActiveRule8,
                ActiveRule9,
                ActiveRule10,
                ActiveRule11,
                ActiveRule12,
                ActiveRule13,
                ActiveRule14,
                ActiveRule15,
                ActiveRule16,
                ActiveRule17,
                ActiveRule18,
                ActiveRule19,
                ActiveRule20,
                ActiveRule21,
                ActiveRule22,
                ActiveRule23,
                ActiveRule24,
                ActiveRule25,
                ActiveRule26,
                ActiveRule27,
                ActiveRule28,
                ActiveRule29,
                ActiveRule30,
                ActiveRule31,
                ActiveRule32,
                ActiveRule33,
                ActiveRule34,
                ActiveRule35,
                ActiveRule36,
                ActiveRule37,
                ActiveRule38,
                ActiveRule39,
                ActiveRule40,
                ActiveRule41,
                ActiveRule42,
                ActiveRule43,
                ActiveRule44,
                ActiveRule45,
                ActiveRule46,
                ActiveRule47,
                ActiveRule48,
                ActiveRule49,
                ActiveRule50,
                ActiveRule51,
                ActiveRule52,
                ActiveRule53,
                ActiveRule54,
                ActiveRule55,
                ActiveRule56
            };

            // indexList maps a rule ID to the data-store slot (0 to 6) that holds it. Its size
            // comes from the number of names in SakasamaTowerParam.TYPE, not from ruleActive, so
            // every rule ID read in RuleAttach must also be below that count.
            indexList = new int[Enum.GetNames(typeof(SakasamaTowerParam.TYPE)).Length];
            for (int i = 0; i < Enum.GetNames(typeof(SakasamaTowerParam.TYPE)).Length; i++)
            {
                // -1 means no slot holds the rule. Each event handler compares against this value
                // before using the entry as a slot for GetRuleRate or SetRuleStatus.
                indexList[i] = NOT_AVAILABLE_INDEX_VALUE;
            }
        }

        /// <summary>
        /// 開放処理です。
        /// </summary>
        public void Dispose()
        {
            // Only eventHub and presenter are cleared. The Finish calls below work through
            // gameMainDataStores, which is still set at this point.
            eventHub = null;
            presenter = null;
            // These calls run whatever rules were attached, detaching the handlers that rules 2,
            // 3, 4, 9 and 5 subscribe.
            FinishCheckPower();
            FinishCheckIntervalFriendCharge();
            FinishCheckIntervalEnemyCharge();
            FinishCheckRemainTime();
            FinishCheckPowerIsFull();
        }

        /// <summary>
        /// ルールをアタッチ
        /// </summary>
        public void RuleAttach()
        {
            // Seven slots are read in order, and an ID of 0 leaves a slot empty. For example, if
            // slot 3 holds ID 9 with rate 60, this sets indexList[9] = 3, runs ActiveRule9(60) and
            // marks slot 3 WORKING.
            for (int i = 0; i < 7; i++)
            {
                int id = gameMainDataStores.SakasamaDataStore.GetRuleID(i);
                if (id != 0)
                {
                    float rate = gameMainDataStores.SakasamaDataStore.GetRuleRate(i);
                    // The slot is recorded before the activator runs, so the handlers the
                    // activator subscribes can later find their rate. If two slots hold the same
                    // ID, indexList keeps the later slot and the activator runs once for each
                    // slot.
                    indexList[id] = i;
                    CallbackUtil.InvokeSafety(ruleActive[id], rate);
                    // The status becomes WORKING only after the activator returns. The
                    // event-driven rules later move their slot to RESULTED.
                    gameMainDataStores.SakasamaDataStore.SetRuleStatus(i, ISakasamaDataStore.RULE_STATUS.WORKING);
                }
            }
        }

        /// <summary>
        /// ルールID 1
        /// </summary>
        private void ActiveRule1(float rate)
        {
            // チーム
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team == BattleTeamDefs.EntryTeam.Friend ? BattleTeamDefs.EntryTeam.Enemy : BattleTeamDefs.EntryTeam.Friend;
            // パワー
            gameMainDataStores.MasterKeyStore.DirectChargePower(team, Mathf.FloorToInt(rate * 1000.0f));
        }

        /// <summary>
        /// ルールID 2
        /// </summary>
        private void ActiveRule2(float rate)
        {
            // The rate passed in is not used here. CheckPower rereads the threshold from the slot
            // on every power change.
            gameMainDataStores.MasterKeyStore.OnChangePower += CheckPower;
        }
        /// <summary>
        /// ルールID 2 の 確認
        /// </summary>
        private void CheckPower(IMasterKeyStore master)
        {
            // If no slot carries this rule ID, the handler detaches itself instead of reading a
            // rate for slot -1.
            if (indexList[(int)Sakasama.Rule.RuleID.MASTER_KEY_HIT_NOTIFICATION_SET] == NOT_AVAILABLE_INDEX_VALUE)
            {
                FinishCheckPower();
                return;
            }
            // チーム
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team == BattleTeamDefs.EntryTeam.Friend ? BattleTeamDefs.EntryTeam.Enemy : BattleTeamDefs.EntryTeam.Friend;
            // パワー
            int power = Mathf.FloorToInt(gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.MASTER_KEY_HIT_NOTIFICATION_SET]) * 1000.0f);
            // The opposing team's power must be strictly above floor(rate × 1000). With a rate of
            // 0.5 the threshold is 500, so a power of 500 does not notify and 501 does. After
            // notifying, the handler detaches, so the status is set only once.
            if (master.MasterKeyPower(team) > power)
            {
                // 通知
                gameMainDataStores.SakasamaDataStore.SetRuleStatus(indexList[(int)Sakasama.Rule.RuleID.MASTER_KEY_HIT_NOTIFICATION_SET], ISakasamaDataStore.RULE_STATUS.RESULTED);
                FinishCheckPower();
            }
        }
        /// <summary>
        /// ルールID 2、確認を終わる
        /// </summary>
        private void FinishCheckPower()
        {
            // Called from CheckPower once it has notified or finds no slot, and from Dispose.
            gameMainDataStores.MasterKeyStore.OnChangePower -= CheckPower;
        }


        /// <summary>
        /// ルールID 3
        /// </summary>
        private void ActiveRule3(float rate)
        {
            // Each server time-left change calls CheckIntervalFriendCharge, which adds the slot's
            // rate to the client team's key power on every tick until the key is full.
            gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft += CheckIntervalFriendCharge;
        }
        /// <summary>
        /// ルールID 3 の確認
        /// </summary>
        private void CheckIntervalFriendCharge(int time)
        {
            // A tick whose time equals the start-position rule's rate is skipped without
            // detaching, so charging resumes on the next tick.
            if (IsEqualStartTime(time))
            {
                return;
            }
            // チーム
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team;
            bool isFull = gameMainDataStores.MasterKeyStore.IsFull(team);
            // The handler detaches for good when the rule has no slot, the client team's key is
            // already full, or the rate is 0. Nothing attaches it again if power later drops.
            if (indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_FRIENDLY_ADD_KEY] == NOT_AVAILABLE_INDEX_VALUE
                || isFull
                || gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_FRIENDLY_ADD_KEY]) == 0)
            {
                FinishCheckIntervalFriendCharge();
                return;
            }

            // 現在のパワー
            int nowMasterKeyPower = gameMainDataStores.MasterKeyStore.MasterKeyPower(team);
            // 1000 is the power ceiling this class uses everywhere, since rates are scaled by
            // 1000, so a power at or above it also ends the interval charge.
            if (nowMasterKeyPower >= 1000
                || gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_FRIENDLY_ADD_KEY]) == 0)
            {
                FinishCheckIntervalFriendCharge();
                return;
            }
            // 新しいパワー
            int power = nowMasterKeyPower + Mathf.FloorToInt(gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_FRIENDLY_ADD_KEY]) * 1000.0f);
            // The result is clamped to the 0 to 1000 range before it is written. For example, a
            // power of 900 with a rate of 0.25 gives 1150, which becomes 1000.
            if (power < 0)
            {
                power = 0;
            }
            if (power > 1000)
            {
                power = 1000;
            }
            // The new total is passed, not the increment: a power of 400 with a rate of 0.1 writes
            // 500. A negative rate can lower power, but never below 0.
            gameMainDataStores.MasterKeyStore.DirectChargePower(team, power);
        }
        /// <summary>
        /// ルールID 3、4 の 限定テスト
        /// </summary>
        private bool IsEqualStartTime(int time)
        {
            // Returns true only when the start-position rule sits in a slot other than 0 and the
            // tick's time equals that slot's rate, so a rule stored in slot 0 is treated as absent
            // here. With a rate of 180, a time of 180 returns true and 179 returns false. The int
            // time is compared with the float rate, so a fractional rate never matches.
            if(indexList[(int)Sakasama.Rule.RuleID.STARTING_APPEARANCE_POSITION_SETTING] != NOT_AVAILABLE_INDEX_VALUE 
                && indexList[(int)Sakasama.Rule.RuleID.STARTING_APPEARANCE_POSITION_SETTING] != 0
                && time == gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.STARTING_APPEARANCE_POSITION_SETTING]))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// ルールID 3、確認を終わる
        /// </summary>
        private void FinishCheckIntervalFriendCharge()
        {
            // Called from CheckIntervalFriendCharge when a stop condition holds, and from Dispose.
            gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft -= CheckIntervalFriendCharge;
        }


        /// <summary>
        /// ルールID 4
        /// </summary>
        private void ActiveRule4(float rate)
        {
            // Same tick-driven pattern as rule 3, but it targets the team opposing the client.
            gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft += CheckIntervalEnemyCharge;
        }
        /// <summary>
        /// ルールID 4 の 確認
        /// </summary>
        private void CheckIntervalEnemyCharge(int time)
        {
            // As with rule 3, the start-time tick is skipped while the handler stays attached.
            if (IsEqualStartTime(time))
            {
                return;

            }
            // チーム
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team == BattleTeamDefs.EntryTeam.Friend ? BattleTeamDefs.EntryTeam.Enemy : BattleTeamDefs.EntryTeam.Friend;
            // The stop conditions match rule 3 but are checked against the opposing team's key: no
            // slot, the key is already full, or a rate of 0.
            bool isFull = gameMainDataStores.MasterKeyStore.IsFull(team);
            if (indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_ENEMY_ADD_KEY] == NOT_AVAILABLE_INDEX_VALUE
                || isFull
                || gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_ENEMY_ADD_KEY]) == 0)
            {
                FinishCheckIntervalEnemyCharge();
                return;
            }

            // 現在のパワー
            int nowMasterKeyPower = gameMainDataStores.MasterKeyStore.MasterKeyPower(team);
            // Reaching the 1000 ceiling on the opposing team's key detaches this handler.
            if (nowMasterKeyPower >= 1000
                || gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_ENEMY_ADD_KEY]) == 0)
            {
                FinishCheckIntervalEnemyCharge();
                return;
            }
            // 新しいパワー
            int power = nowMasterKeyPower + Mathf.FloorToInt(gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.INTERVAL_SCORE_ENEMY_ADD_KEY]) * 1000.0f);
            // The same 0 to 1000 clamp as rule 3. For example, 950 with a rate of 0.1 gives 1050,
            // which is written as 1000.
            if (power < 0)
            {
                power = 0;
            }
            if (power > 1000)
            {
                power = 1000;
            }
            // As in rule 3, the clamped total is passed, not the increment.
            gameMainDataStores.MasterKeyStore.DirectChargePower(team, power);
        }
        /// <summary>
        /// ルールID 4、確認を終わる
        /// </summary>
        private void FinishCheckIntervalEnemyCharge()
        {
            // Called from CheckIntervalEnemyCharge when a stop condition holds, and from Dispose.
            gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft -= CheckIntervalEnemyCharge;
        }


        /// <summary>
        /// ルールID 5
        /// </summary>
        private void ActiveRule5(float rate)
        {
            // Rule 5 works in two stages. It first waits for a team's key to become full, then
            // waits for the next role assignment before notifying.
            gameMainDataStores.MasterKeyStore.OnTeamIsFull += CheckPowerIsFull;
        }
        /// <summary>
        /// ルールID 5 の確認
        /// </summary>
        private void CheckPowerIsFull(BattleTeamDefs.EntryTeam team)
        {
            // Only the client's own team filling its key counts. An event for the other team is
            // ignored and the handler stays attached.
            if (gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team == team)
            {
                // The handler swaps itself for CheckRoleChange, so a later full event cannot
                // subscribe CheckRoleChange a second time.
                gameMainDataStores.RuleJudgements.Role.OnReady += CheckRoleChange;
                gameMainDataStores.MasterKeyStore.OnTeamIsFull -= CheckPowerIsFull;
            }
        }
        /// <summary>
        /// ルールID 5 の 役割チェック
        /// </summary>
        private void CheckRoleChange()
        {
            // If no slot carries this rule ID, both stages are detached without notifying.
            if(indexList[(int)Sakasama.Rule.RuleID.FULL_CHARGE_KEY_NEW] == NOT_AVAILABLE_INDEX_VALUE)
            {
                FinishCheckPowerIsFull();
                return;
            }
            // 通知
            gameMainDataStores.SakasamaDataStore.SetRuleStatus(indexList[(int)Sakasama.Rule.RuleID.FULL_CHARGE_KEY_NEW], ISakasamaDataStore.RULE_STATUS.RESULTED);
            // Notifying ends the rule, so no later role change sets the status again.
            FinishCheckPowerIsFull();
        }
        /// <summary>
        /// ルールID 5、確認を終わる
        /// </summary>
        private void FinishCheckPowerIsFull()
        {
            // Both stages are removed because Dispose may run while either one is attached.
            gameMainDataStores.MasterKeyStore.OnTeamIsFull -= CheckPowerIsFull;
            gameMainDataStores.RuleJudgements.Role.OnReady -= CheckRoleChange;
        }


        /// <summary>
        /// ルールID 6
        /// </summary>
        private void ActiveRule6(float rate)
        {
            // The (int) cast truncates toward zero, so a rate of 2.9 sets a respawn count of 2 for
            // the client's team.
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team;
            gameMainDataStores.BattleTeamStore.ServerDirectChangeRespawnCount(team, (int)rate);
        }

        /// <summary>
        /// ルールID 7
        /// </summary>
        private void ActiveRule7(float rate)
        {
            // The charge time rate is applied to every member index regardless of team. Rule 46
            // applies the same call to client-friendly members only.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                gameMainDataStores.PlayerKeyPowerStore.DirectChangeChargeTimeRate(i, rate);
            }
        }

        /// <summary>
        /// ルールID 8
        /// </summary>
        private void ActiveRule8(float rate)
        {
            // Both teams get the same minimum adjustment. Rules 25 and 26 apply it to one team at
            // a time.
            gameMainDataStores.MasterKeyStore.DirectAdjustChargeMin(BattleTeamDefs.EntryTeam.Friend, rate);
            gameMainDataStores.MasterKeyStore.DirectAdjustChargeMin(BattleTeamDefs.EntryTeam.Enemy, rate);
        }

        /// <summary>
        /// ルールID 9
        /// </summary>
        private void ActiveRule9(float rate)
        {
            // Each server tick calls CheckRemainTime until the remaining time falls below the
            // slot's rate.
            gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft += CheckRemainTime;
        }
        /// <summary>
        /// ルールID 9 の確認
        /// </summary>
        private void CheckRemainTime(int time)
        {
            // If no slot carries this rule ID, the handler detaches without reading a rate.
            if (indexList[(int)Sakasama.Rule.RuleID.KEY_CHARGE_COMPLETION_TIME_NOTIFICATION] == NOT_AVAILABLE_INDEX_VALUE)
            {
                FinishCheckRemainTime();
                return;
            }
            float limitTime = gameMainDataStores.SakasamaDataStore.GetRuleRate(indexList[(int)Sakasama.Rule.RuleID.KEY_CHARGE_COMPLETION_TIME_NOTIFICATION]);
            // Notifies once the server's remaining time drops below the slot's rate. With a rate
            // of 60, a tick of 60 does nothing and a tick of 59 marks the slot RESULTED. If ticks
            // jump past the limit, the first tick below it still fires, and the handler then
            // detaches.
            if (time < limitTime)
            {
                // 通知
                gameMainDataStores.SakasamaDataStore.SetRuleStatus(indexList[(int)Sakasama.Rule.RuleID.KEY_CHARGE_COMPLETION_TIME_NOTIFICATION], ISakasamaDataStore.RULE_STATUS.RESULTED);
                FinishCheckRemainTime();
            }
        }
        /// <summary>
        /// ルールID 9、確認が終わる
        /// </summary>
        private void FinishCheckRemainTime()
        {
            // Called from CheckRemainTime after it notifies or finds no slot, and from Dispose.
            gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft -= CheckRemainTime;
        }


        /// <summary>
        /// ルールID 10
        /// </summary>
        private void ActiveRule10(float rate)
        {
            // Only members flagged IsClientFriend are blocked from skills. Rules 11 and 12 block
            // abilities and items the same way.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.SkillDataStore.NotAllowed(i, true);
                }
            }
        }

        /// <summary>
        /// ルールID 11
        /// </summary>
        private void ActiveRule11(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.AbilityDataStore.NotAllowed(i, true);
                }
            }
        }

        /// <summary>
        /// ルールID 12
        /// </summary>
        private void ActiveRule12(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.ItemDataStore.NotAllowed(i, true);
                }
            }
        }

        /// <summary>
        /// ルールID 13
        /// </summary>
        private void ActiveRule13(float rate)
        {

        }

        /// <summary>
        /// ルールID 14
        /// </summary>
        private void ActiveRule14(float rate)
        {
            // Rules 14 and 15 set the dash gauge consume rate for client-friendly and client-enemy
            // members. Rules 16 and 17 set the recovery rate with the same split.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.RuleJudgements.DashGauge.SakasamaRuleChangeConsumeRate(i, rate);
                }
            }
        }
        
        /// <summary>
        /// ルールID 15
        /// </summary>
        private void ActiveRule15(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientEnemy)
                {
                    gameMainDataStores.RuleJudgements.DashGauge.SakasamaRuleChangeConsumeRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 16
        /// </summary>
        private void ActiveRule16(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.RuleJudgements.DashGauge.SakasamaRuleChangeRecoveryRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 17
        /// </summary>
        private void ActiveRule17(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientEnemy)
                {
                    gameMainDataStores.RuleJudgements.DashGauge.SakasamaRuleChangeRecoveryRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 18
        /// </summary>
        private void ActiveRule18(float rate)
        {
            // Rules 18, 19 and 20 set the skill recovery rate for client-friendly members, for
            // client-enemy members, and for every member.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.SkillDataStore.SakasamaRuleChangeRecoveryRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 19
        /// </summary>
        private void ActiveRule19(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientEnemy)
                {
                    gameMainDataStores.SkillDataStore.SakasamaRuleChangeRecoveryRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 20
        /// </summary>
        private void ActiveRule20(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                gameMainDataStores.SkillDataStore.SakasamaRuleChangeRecoveryRate(i, rate);
            }
        }

        /// <summary>
        /// ルールID 21
        /// </summary>
        private void ActiveRule21(float rate)
        {
            // The speed buff rate is applied to every member. Rule 51 limits it to client-friendly
            // members.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                gameMainDataStores.RuleJudgements.SpeedrateMultiplayUpJudgement.SakasamaRuleUnitSpeedBuffRate(i, rate);
            }
        }

        /// <summary>
        /// ルールID 22
        /// </summary>
        private void ActiveRule22(float rate)
        {

        }

        /// <summary>
        /// ルールID 23
        /// </summary>
        private void ActiveRule23(float rate)
        {
            // Rules 23 and 24 adjust the charge maximum for the client's team and the opposing
            // team. Rules 25 and 26 adjust the minimum the same way.
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team;
            gameMainDataStores.MasterKeyStore.DirectAdjustChargeMax(team, rate);
        }

        /// <summary>
        /// ルールID 24
        /// </summary>
        private void ActiveRule24(float rate)
        {
            // The opposing team is chosen so that Friend maps to Enemy and any other value maps to
            // Friend.
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team == BattleTeamDefs.EntryTeam.Friend
                ? BattleTeamDefs.EntryTeam.Enemy
                : BattleTeamDefs.EntryTeam.Friend;
            gameMainDataStores.MasterKeyStore.DirectAdjustChargeMax(team, rate);
        }

        /// <summary>
        /// ルールID 25
        /// </summary>
        private void ActiveRule25(float rate)
        {
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team;
            gameMainDataStores.MasterKeyStore.DirectAdjustChargeMin(team, rate);
        }

        /// <summary>
        /// ルールID 26
        /// </summary>
        private void ActiveRule26(float rate)
        {
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team == BattleTeamDefs.EntryTeam.Friend
                ? BattleTeamDefs.EntryTeam.Enemy
                : BattleTeamDefs.EntryTeam.Friend;
            gameMainDataStores.MasterKeyStore.DirectAdjustChargeMin(team, rate);
        }

        /// <summary>
        /// ルールID 27
        /// </summary>
        private void ActiveRule27(float rate)
        {
            
        }

        /// <summary>
        /// ルールID 28
        /// </summary>
        private void ActiveRule28(float rate)
        {

        }

        /// <summary>
        /// ルールID 29
        /// </summary>
        private void ActiveRule29(float rate)
        {
            // The key power gain rate is applied only to members flagged IsClientFriend, including
            // CPU units.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.PlayerKeyPowerStore.SakasamaRuleGetKeypowerRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 30
        /// </summary>
        private void ActiveRule30(float rate)
        {

        }

        /// <summary>
        /// ルールID 31
        /// </summary>
        private void ActiveRule31(float rate)
        {

        }

        /// <summary>
        /// ルールID 32
        /// </summary>
        private void ActiveRule32(float rate)
        {

        }

        /// <summary>
        /// ルールID 33
        /// </summary>
        private void ActiveRule33(float rate)
        {

        }

        /// <summary>
        /// ルールID 34
        /// </summary>
        private void ActiveRule34(float rate)
        {

        }

        /// <summary>
        /// ルールID 35
        /// </summary>
        private void ActiveRule35(float rate)
        {

        }

        /// <summary>
        /// ルールID 36
        /// </summary>
        private void ActiveRule36(float rate)
        {

        }

        /// <summary>
        /// ルールID 37
        /// </summary>
        private void ActiveRule37(float rate)
        {

        }

        /// <summary>
        /// ルールID 38
        /// </summary>
        private void ActiveRule38(float rate)
        {

        }

        /// <summary>
        /// ルールID 39
        /// </summary>
        private void ActiveRule39(float rate)
        {

        }

        /// <summary>
        /// ルールID 40
        /// </summary>
        private void ActiveRule40(float rate)
        {
            // Rules 40, 41, 42 and 49 skip CPU-controlled units, so only human players on the
            // client's side are affected.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend && gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i).IsCpu == false)
                {
                    gameMainDataStores.RuleJudgements.DashGauge.SakasamaRuleWhenUserUpStun(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 41
        /// </summary>
        private void ActiveRule41(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend && gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i).IsCpu == false)
                {
                    gameMainDataStores.PlayerKeyPowerStore.SakasamaRuleChargeMinimumRequireKeyPower(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 42
        /// </summary>
        private void ActiveRule42(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend && gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i).IsCpu == false)
                {
                    gameMainDataStores.PlayerKeyPowerStore.SakasamaRuleChargeNotAllowedCancel(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 43
        /// </summary>
        private void ActiveRule43(float rate)
        {

        }

        /// <summary>
        /// ルールID 44
        /// </summary>
        private void ActiveRule44(float rate)
        {

        }

        /// <summary>
        /// ルールID 45
        /// </summary>
        private void ActiveRule45(float rate)
        {

        }

        /// <summary>
        /// ルールID 46
        /// </summary>
        private void ActiveRule46(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.PlayerKeyPowerStore.DirectChangeChargeTimeRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 47
        /// </summary>
        private void ActiveRule47(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.StageEffectAreaDataStore.SetInvalidStageAreaEffectState(i, true);
                }
            }
        }

        /// <summary>
        /// ルールID 48
        /// </summary>
        private void ActiveRule48(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientEnemy)
                {
                    gameMainDataStores.StageEffectAreaDataStore.SetInvalidStageAreaEffectState(i, true);
                }
            }
        }

        /// <summary>
        /// ルールID 49
        /// </summary>
        private void ActiveRule49(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend && gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i).IsCpu == false)
                {
                    // FloorToInt rounds toward negative infinity, unlike the (int) casts in rules
                    // 6, 50, 52 and 54. A rate of 2.7 gives 2, and -0.5 gives -1.
                    gameMainDataStores.RuleJudgements.Stun.SakasamaStunKeyReduceRate(i, Mathf.FloorToInt(rate));
                }
            }
        }

        /// <summary>
        /// ルールID 50
        /// </summary>
        private void ActiveRule50(float rate)
        {
            // Same truncation as rule 6, but it sets the respawn count for the opposing team.
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team == BattleTeamDefs.EntryTeam.Friend ? BattleTeamDefs.EntryTeam.Enemy : BattleTeamDefs.EntryTeam.Friend;
            gameMainDataStores.BattleTeamStore.ServerDirectChangeRespawnCount(team, (int)rate);
        }

        /// <summary>
        /// ルールID 51
        /// </summary>
        private void ActiveRule51(float rate)
        {
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; ++i)
            {
                if (gameMainDataStores.BattleTeamStore.Members[i].IsClientFriend)
                {
                    gameMainDataStores.RuleJudgements.SpeedrateMultiplayUpJudgement.SakasamaRuleUnitSpeedBuffRate(i, rate);
                }
            }
        }

        /// <summary>
        /// ルールID 52
        /// </summary>
        private void ActiveRule52(float rate)
        {
            // The rate is truncated to whole units before the timer is set, so 90.8 becomes 90.
            gameMainDataStores.BattleTimerStore.SetSakasamaTimer((int)rate);
        }

        /// <summary>
        /// ルールID 53
        /// </summary>
        private void ActiveRule53(float rate)
        {
            BattleTeamDefs.EntryTeam team = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Team;
            // The rate is scaled by 1000 and floored, so 0.35 charges 350. Rule 54 passes 1, which
            // charges 1000.
            gameMainDataStores.MasterKeyStore.DirectChargePower(team, Mathf.FloorToInt(rate * 1000.0f));
        }

        /// <summary>
        /// ルールID 54
        /// </summary>
        private void ActiveRule54(float rate)
        {
            // Only negative rates are replaced. A rate of 0 is kept, so every friendly member is
            // then moved outside by the loop below.
            if (rate < 0.0f)
            {
                rate = 1.0f;
                Debug.LogError("rate is incorrect value. rate change to 1");
            }
            // JoinPlayer receives the truncated rate, the same value the loop below uses as its
            // limit. For example, 2.6 becomes 2.
            gameMainDataStores.SakasamaDataStore.JoinPlayer = (int)rate;
            // Charges the client's team with floor(1 × 1000) = 1000.
            ActiveRule53(1);
            // WinningRun stays attached until FinishWinGame runs, so it is checked again on every
            // role assignment.
            gameMainDataStores.RuleJudgements.Role.OnReady += WinningRun;

            // Counts each member kept in play, friendly or not.
            int remainEnemiesCount = 0;//計算用

            ICpuManager cpuManager = gameMainDataStores.SyncStageObjects.CpuManager;

            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; i++)
            {
                // A friendly member is dropped once the count of kept members reaches the limit.
                // With a rate of 2 and members Friend, Friend, Friend, Enemy, the first two
                // friends are kept (count 1, then 2). The third friend sees 2 <= 2 and is moved
                // outside, and the enemy is kept (count 3). Non-friendly members raise the count
                // too, so any listed before the friends use up part of the limit.
                if (gameMainDataStores.BattleTeamStore.IsFriend(i) && (int)rate <= remainEnemiesCount)
                {
                    // CPU agents run on the server only.
                    if (gameMainDataStores.IsServer) cpuManager.CpuAgents[i].CpuAgentBrain.IsEnable = false;
                    // IsOutSide is set on every peer, while the CPU brain change above is limited
                    // to the server.
                    gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i).IsOutSide = true;//脱落者に切り替え
                }
                else
                {
                    remainEnemiesCount++;
                }
            }
        }

        /// <summary>
        /// ゲーム終わりの動きをします
        /// </summary>
        private void WinningRun()
        {

            // Runs on every Role.OnReady. It does nothing unless the racing-run rule has a slot
            // and the client's role is Caught, and in that case it stays attached for the next
            // role assignment.
            GameConstants.Role role = gameMainDataStores.BattleTeamStore.Members[gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber].Role;
            if (indexList[(int)Sakasama.Rule.RuleID.RACING_RUN_MODE] != NOT_AVAILABLE_INDEX_VALUE && role == GameConstants.Role.Caught)
            {
                ICpuManager cpuManager = gameMainDataStores.SyncStageObjects.CpuManager;
                for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; i++)
                {
                    // The server check sits inside the loop, so on a client this loop changes
                    // nothing and only the emote step is subscribed.
                    if (gameMainDataStores.BattleTeamStore.IsEnemy(i) && gameMainDataStores.IsServer)
                    {
                        cpuManager.CpuAgents[i].CpuAgentBrain.IsEnable = false;
                    }
                }
                // The emote waits for the next server time-left tick instead of playing inside the
                // role event.
                gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft += WinningEmote;//エモート待ち
            }
        }

        /// <summary>
        /// 勝利のエモートを送ります。
        /// </summary>
        private void WinningEmote(int time)
        {
            // Each client-enemy member plays the emote once. FinishWinGame then detaches both
            // handlers, so later ticks play nothing.
            for (int i = 0; i < gameMainDataStores.BattleTeamStore.Members.Length; i++)
            {
                if (gameMainDataStores.BattleTeamStore.IsEnemy(i))
                {
                    gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i).Player.PlayEmote(10);//勝利エモート
                }
            }
            FinishWinGame();
        }
        /// <summary>
        /// 終わりの処理を終わります。
        /// </summary>
        private void FinishWinGame()
        {
            // After this, no later role assignment repeats the win sequence and no later tick
            // replays the emote.
            gameMainDataStores.RuleJudgements.Role.OnReady -= WinningRun;//処理終了
            gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft -= WinningEmote;//エモート終了
        }

        /// <summary>
        /// ルールID 55 未実装
        /// </summary>
        private void ActiveRule55(float rate)
        {

        }

        /// <summary>
        /// ルールID 56 未実装
        /// </summary>
        private void ActiveRule56(float rate)
        {

        }
    }
}
