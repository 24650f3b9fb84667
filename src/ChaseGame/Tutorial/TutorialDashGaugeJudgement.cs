/*
 * Tracks a dash gauge for each team member in the tutorial. Each gauge drains while a dash is
 * active, waits out a penalty after it runs dry, and refills only while recovery is switched on,
 * faster when the player's body is nearly still. OnServerFixedUpdate advances the gauges each
 * fixed step and reports every change through OnChangeGaugeEnergy. ServerIsDashable,
 * ServerActivate and ServerDeactivate drive a dash on the server side, while ClientApply
 * overwrites the local state from a 0 to 100 rate and a dash flag. Most of the remaining interface
 * members are fixed no-ops or constants.
 */
using System;
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialDashGaugeJudgement : IDashGauge, IDisposable
    {
        /// <summary>
        /// Mutable state for one member, indexed by the same entry number as the team store's
        /// members.
        /// </summary>
        private class Unit
        {
            public float Gauge { get; set; }
            public bool Activating { get; set; }
            /// <summary>
            /// Set by deactivate and cleared by activate. Unlike Activating, it is not cleared when
            /// the gauge empties, so after a dash runs dry ServerIsDashable stays false until a
            /// deactivate call.
            /// </summary>
            public bool DeActivated { get; set; }
            /// <summary>
            /// Seconds left before recovery may start. It is set to 2 when an active dash empties
            /// the gauge and counted down each fixed step while not dashing.
            /// </summary>
            public float PenaltyTime { get; set; }
        }

        private const float gaugeMax = 150f;
        private const float recoveryRate = 3.3f;
        /// <summary>
        /// Gauge values are exchanged as a rate where gaugeUsableMax (100) stands for a full
        /// gaugeMax (150); see GaugeRate and ClientApply.
        /// </summary>
        private const float gaugeUsableMax = 100f;
        private const float activatingTimeMax = 1.05f;

        /// <summary>
        /// Recovery stays off until SetIsRecovery(true), and while it is off gauges never refill.
        /// </summary>
        private bool isRecovery;

        public Action<int, float> OnChangeGaugeEnergy { get; set; }

        private Unit[] units;
        private IGameMainDataStores gameMainDataStores;
        private IBattleTeamStore battleTeamStore;

        public TutorialDashGaugeJudgement(IGameMainDataStores iGMDS)
        {
            gameMainDataStores = iGMDS;
            battleTeamStore = gameMainDataStores.BattleTeamStore;

            // One unit per team member, each starting full, not dashing, and in the deactivated
            // state so it can dash at once.
            units = new Unit[battleTeamStore.Members.Length];
            for (var i = 0; i < units.Length; ++i)
            {
                var u = new Unit()
                {
                    Gauge = gaugeMax,
                    Activating = false,
                    DeActivated = true,
                    PenaltyTime = 0f
                };
                units[i] = u;
            }
        }

        /// <summary>
        /// On each fixed step, every unit takes exactly one of three branches: drain while dashing,
        /// count down a penalty, or recover if recovery is enabled.
        /// </summary>
        public void OnServerFixedUpdate()
        {
            for (var entryNumber = 0; entryNumber < units.Length; ++entryNumber)
            {
                var unit = units[entryNumber];

                var old = unit.Gauge;
                if (unit.Activating)
                {
                    // Drains 33.3 per second, so a full gauge of 150 lasts about 4.5 seconds.
                    unit.Gauge -= 33.3f * Time.fixedDeltaTime;
                    if (unit.Gauge <= 0f)
                    {
                        unit.Gauge = 0f;
                        unit.Activating = false;
                        // Emptying the gauge ends the dash and blocks recovery for 2 seconds.
                        unit.PenaltyTime = 2f;
                    }
                }
                else if (0f < unit.PenaltyTime)
                {
                    unit.PenaltyTime -= Time.fixedDeltaTime;
                }
                else
                {
                    if (isRecovery)
                    {
                        // The base refill is 26 per second, doubled to 52 below. An empty gauge
                        // refills in about 5.8 seconds at the base rate, or about 2.9 seconds when
                        // the player is still.
                        float coefficient = 26f * Time.fixedDeltaTime;

                        var root = gameMainDataStores.BattlePlayerUnitRoot;
                        if (root != null)
                        {
                            // Assumes BattlePlayerUnits is indexed like units; a missing root or
                            // unit just leaves the base rate.
                            var playerUnit = root.BattlePlayerUnits[entryNumber];
                            if (playerUnit != null)
                            {
                                // A squared speed under about 0.01 means a speed under 0.1, so the
                                // player is practically standing.
                                if (playerUnit.Rigidbody.velocity.sqrMagnitude < 0.010000001f)
                                {
                                    coefficient *= 2f;
                                }
                            }
                        }

                        unit.Gauge += coefficient;
                        if (gaugeMax <= unit.Gauge)
                        {
                            unit.Gauge = gaugeMax;
                        }

                        unit.PenaltyTime = 0f;
                    }
                }

                var new_ = unit.Gauge;
                // Compares the squared difference against float.Epsilon so that only a real change
                // fires the callback; a unit resting full or empty sends nothing.
                if (float.Epsilon < (new_ - old) * (new_ - old))
                {
                    OnChangeGaugeEnergy.Invoke(entryNumber, new_);
                }
            }
        }

        /// <summary>
        /// Overwrites this unit from a received rate and dash flag, firing OnChangeGaugeEnergy only
        /// when the gauge changes, then starts or ends the dash.
        /// </summary>
        public void ClientApply(int entryNumber, bool isDashActivate, int gaugeRate)
        {
            var unit = this.units[entryNumber];

            // The int rate is divided as a float: a rate of 50 gives 150 * 0.5 = 75.
            var newGaugeEnergy = gaugeMax * (gaugeRate / gaugeUsableMax);
            var gauge = unit.Gauge - newGaugeEnergy;
            if (float.Epsilon < gauge * gauge)
            {
                unit.Gauge = newGaugeEnergy;

                OnChangeGaugeEnergy.Invoke(entryNumber, unit.Gauge);
            }

            if (isDashActivate)
            {
                if (unit.Activating == false)
                {
                    activate(unit);
                }
            }
            else
            {
                deactivate(unit);
            }
        }

        /// <summary>
        /// A new dash needs no dash in progress, a prior deactivate, and some gauge left.
        /// </summary>
        public bool ServerIsDashable(int entryNumber)
        {
            var unit = this.units[entryNumber];

            return unit.Activating == false
                && unit.DeActivated
                && 0f < unit.Gauge;
        }

        public void ServerActivate(int entryNumber)
        {
            var unit = this.units[entryNumber];

            activate(unit);
        }

        public void ServerDeactivate(int entryNumber)
        {
            var unit = this.units[entryNumber];

            if (unit.DeActivated == false)
            {
                deactivate(unit);
            }
        }

        /// <summary>
        /// Maps the gauge to 0..100: 150 gives 100, 75 gives 50, and 1 gives 0.67, which rounds to
        /// 1.
        /// </summary>
        public int GaugeRate(int entryNumber)
        {
            return Mathf.RoundToInt((this.units[entryNumber].Gauge * gaugeUsableMax / gaugeMax));
        }

        public int DashCount(int entryNumber)
        {
            return 0;       // 使わない
        }


        public void Dispose()
        {
            battleTeamStore = null;
            gameMainDataStores = null;
        }

        /// <summary>
        /// Logs only on the transition into dashing; calling it again just reasserts the flags.
        /// </summary>
        private void activate(Unit unit)
        {
            if (unit.Activating == false)
            {
                Debug.Log($"{this.GetType()} activate");
            }

            unit.Activating = true;
            unit.DeActivated = false;
        }

        public bool IsActivating(int entryNumber)
        {
            return this.units[entryNumber].Activating;
        }


        /// <summary>
        /// Logs only if a dash was still running, then marks the unit as ready for its next dash
        /// through ServerIsDashable.
        /// </summary>
        private void deactivate(Unit unit)
        {
            if (unit.Activating)
            {
                Debug.Log($"{this.GetType()} deactivate");
            }
            unit.Activating = false;
            unit.DeActivated = true;
        }

        public void SetIsRecovery(bool enable)
        {
            this.isRecovery = enable;
        }

        /// <summary>
        /// 内部のゲージから値を回復させる（使用しない）
        /// 最大まで回復したらtrueが返る
        /// </summary>
        public bool ServerRecoverDashGauge(int entryNumber, float recoveryVal)
        {
            return false;
        }

        /// <summary>
        /// 内部のゲージから値を消費する（使用しない）
        /// 一回ゲージの値を使用しきったらtrueが返る
        /// </summary>
        public bool ServerConsumeDashGauge(int entryNumber, float consumeVal)
        {
            return false;
        }

        /// <summary>
        /// 回復効率を取得(0から1の値)
        /// </summary>
        public float GetRecoveryRate(int entryNumber)
        {
            return 1.0f;
        }
        /// <summary>
        /// 消費効率を取得(0から1の値)
        /// </summary>
        public float GetConsumeRate(int entryNumber)
        {
            return 1.0f;
        }

        /// <summary>
        /// 回復効率を変更
        /// </summary>
        public void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate)
        {
            // 損失効果なので何もしない
        }

        /// <summary>
        /// 消費効率を変更
        /// </summary>
        public void SakasamaRuleChangeConsumeRate(int entryNumber,float rate)
        {
            // 損失効果なので何もしない
        }

        /// <summary>
        /// スタンが発生したら現在の消費効率を変更
        /// </summary>
        public void SakasamaRuleWhenUserUpStun(int entryNumber, float rate)
        {
            // 損失効果なので何もしない
        }

        /// <summary>
        /// エリア効果を発動させる
        /// </summary>
        public void ActivateAreaEffect(int entryNumber, ISkillEffectArea area)
        {
            // ダッシュのエリア効果は無い

            return;
        }

        /// <summary>
        /// エリア効果を切る
        /// </summary>
        public void DeactivateAreaEffect(int entryNumber, ISkillEffectArea area)
        {
            // ダッシュのエリア効果は無い

            return;
        }
    }
}
