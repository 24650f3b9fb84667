/*
 * Plays the battle sound effects. Most methods fire a one-shot effect or character voice by name,
 * chosen by role or flag. The three charging sounds live in ChargingSE objects, one per
 * E_ChargingSE value. Each keeps the id returned when it starts playing, so the sound can be
 * stopped later, and repeated start or stop requests do nothing. Dispose stops any charging sound
 * still playing and drops the objects, so no method that touches the charging array may be called
 * afterwards.
 */
using UnityEngine;
using System;
using GameConstants = ChaseGame.GameConstants;

public class BattlePresenterSE : IDisposable
{
    /// <summary>
    /// チャージSEの種別
    /// </summary>
    public enum E_ChargingSE
    {
        /// <summary>自分のチャージSE</summary>
        Mine,
        /// <summary>味方のチャージSE</summary>
        Friend,
        /// <summary>敵のチャージSE</summary>
        Enemy
    }

    /// <summary>
    /// チャージ音を扱うクラス
    /// </summary>
    private class ChargingSE
    {
        private E_ChargingSE _label; // 一応ラベルを保持しておく.
        private bool _isCharging; // 現在チャージ中かどうか
        public bool IsCharging { get { return this._isCharging; } }
        /// <summary>
        /// int.MinValue marks that no charging sound is held; Stop puts it back after stopping the
        /// held id.
        /// </summary>
        private int _id = int.MinValue;

        public ChargingSE(E_ChargingSE label)
        {
            _label = label;
        }
        public void Play()
        {
            // Only the first Play while idle starts a sound, so a charging sound never stacks with
            // itself.
            if (!this._isCharging)
            {
                this._isCharging = true;
                switch (_label)
                {
                    case E_ChargingSE.Mine:
                        _id = UJKAudio.PlaySfx("SFX_BTL_CHARGE1");
                        break;
                    case E_ChargingSE.Friend:
                        _id = UJKAudio.PlaySfx("SFX_BTL_CHARGE2");
                        break;
                    case E_ChargingSE.Enemy:
                        _id = UJKAudio.PlaySfx("SFX_BTL_CHARGE3");
                        break;
                    default: break;
                }
            }
        }
        public void Stop()
        {
            if (this._isCharging)
            {
                // Stops exactly the instance that Play started, using the id it saved.
                UJKAudio.Stop(_id, -1f);
                _id = int.MinValue;
                this._isCharging = false;
            }
        }
    }

    ChargingSE[] _chargingSEs;

    public BattlePresenterSE()
    {
        // ラベルの数だけ用意しておけばOK.
        _chargingSEs = new ChargingSE[(int)Enum.GetValues(typeof(E_ChargingSE)).Length];
        for (int i = 0; i < _chargingSEs.Length; i++)
        {
            _chargingSEs[i] = new ChargingSE((E_ChargingSE)i);
        }
    }

    public void Dispose()
    {
        for (int i = 0; i < _chargingSEs.Length; i++)
        {
            _chargingSEs[i].Stop();
            _chargingSEs[i] = null;
        }
        _chargingSEs = null;
    }

    public void PlayAppear(GameConstants.Role role)
    {
        // Roles other than HUNTER and HUNTED play no sound.
        if (role == GameConstants.Role.HUNTER)
        {
            UJKAudio.PlaySfx("SFX_BTL_APPEAR_H");
        }
        else if (role == GameConstants.Role.HUNTED)
        {
            UJKAudio.PlaySfx("SFX_BTL_APPEAR_O");
        }
    }

    public void PlayReady()
    {
        UJKAudio.PlaySfx("SFX_BTL_READY1");
    }

    public void PlayGo()
    {
        UJKAudio.PlaySfx("SFX_BTL_READY2");
    }

    public void PlayDanger()
    {
        UJKAudio.PlaySfx("SFX_BTL_ALART2");
    }

    public void PlayTargetNear()
    {

    }

    public void PlayCharging(E_ChargingSE label, bool isCharging)
    {
        // Compares with the current state first, so repeated calls with the same flag neither
        // restart nor stop the sound.
        if (_chargingSEs[(int)label].IsCharging != isCharging)
        {
            if (isCharging)
            {
                _chargingSEs[(int)label].Play();
            }
            else
            {
                _chargingSEs[(int)label].Stop();
            }
        }
    }

    public void PlayGoal(int winnerID)
    {
        UJKAudio.PlayCharaVox(UJKAudio.SLOT.Battle, winnerID, "H_GOAL1", 0);
    }

    public void Down(bool isMyTeamDown)
    {
        if (isMyTeamDown)
        {
            UJKAudio.PlaySfx("SFX_BTL_INFO1_H");
        }
        else
        {
            UJKAudio.PlaySfx("SFX_BTL_INFO1_O");
        }
    }

    public void Remain(int charaID, GameConstants.Role role, int downRemain)
    {
        // With an integer count this holds only for exactly one remaining down; 0, 2 and above
        // play nothing.
        if (downRemain <= 1 && downRemain > 0)
        {
            UJKAudio.CharaType charaType;
            if (role == GameConstants.Role.HUNTER)
            {
                charaType = UJKAudio.CharaType.Hunter;
            }
            else
            {
                // Any role other than HUNTER uses the hunted voice, but the effect below plays
                // only for HUNTER or HUNTED.
                charaType = UJKAudio.CharaType.Hunted;
            }
            UJKAudio.PlayCharaVox(UJKAudio.SLOT.Battle, charaID, charaType, "LASTONE1", 0);

            if (role == GameConstants.Role.HUNTER)
            {
                UJKAudio.PlaySfx("SFX_BTL_INFO2_H");
            }
            else if (role == GameConstants.Role.HUNTED)
            {
                UJKAudio.PlaySfx("SFX_BTL_INFO2_O");
            }
        }
    }

    public void PlaySkillGaugeMax()
    {
        UJKAudio.PlaySfx("SFX_BTL_SKILL1");
    }

    public void PlaySkill()
    {
        UJKAudio.PlaySfx("SFX_BTL_SKILL2");
    }

    public void EnemyCharging(bool isCharging)
    {
        if (isCharging)
        {
            // A one-shot play that keeps no id and is separate from the Enemy slot in the charging
            // array, so PlayCharging(Enemy, false) does not stop it.
            UJKAudio.PlaySfx("SFX_BTL_CHARGE3");
        }
    }

    public void EscapePossible(GameConstants.Role role)
    {
        // Any role other than HUNTER gets the _O effect.
        UJKAudio.PlaySfx(role == GameConstants.Role.HUNTER ? "SFX_BTL_INFO3_H" : "SFX_BTL_INFO3_O");
    }

}
