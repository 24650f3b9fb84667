/*
 * Picks the battle music from a few flags that the public methods set. Each setter stores its
 * value and calls Play, which checks the flags in priority order. Nothing plays once a result is
 * latched or no downs remain. Otherwise escape music comes first, then the final track at one
 * remaining down, then danger, then the normal track. Win, Lose and Draw play their track and
 * latch the result, so later Play calls leave the music alone.
 */
using System;
using UnityEngine;
using GameConstants = ChaseGame.GameConstants;

public class BattlePresenterBGM : IDisposable
{
    IGameMainDataStores gameMainDataStores;

    bool isWinLoseDraw;
    bool isDangerOrNear;
    bool escapePossible;
    /// <summary>
    /// Starts at 3, and LeaveRoleChange puts it back to 3, so the final-track branch and the stop
    /// at zero wait until Remain reports a lower count.
    /// </summary>
    int lastDownRemain = 3;

    public BattlePresenterBGM(NetworkingEventHub eh)
    {
        gameMainDataStores = eh.GameMasterDataAccessEventHub.GameMainDataStores;
    }

    public void Dispose()
    {
        // Stops the music, then unloads the battle music and all face voice effects, so nothing
        // from this battle keeps playing or stays loaded.
        UJKAudio.StopBattleBgm(0.5f);
        UJKAudio.UnloadBattleBgm();
        UJKAudio.UnloadSfx(UJKAudio.SfxKind.FACEVOICE_ALL, null);
        if (gameMainDataStores != null) { gameMainDataStores = null; }
    }

    public void PlayIntroBGM(GameConstants.Role role)
    {
        if (role == GameConstants.Role.HUNTER)
        {
            UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.MyHunter);
        }
        else
        {
            UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.MyHunted);
        }
    }
    public void Play()
    {
        Debug.Log(this.GetType() + $" Play dr:{lastDownRemain} WinLoseDraw:{isWinLoseDraw} escapePossible:{escapePossible} isDangerOrNear:{isDangerOrNear}");
        // Example: after Remain with a count of 0, Play returns at once and keeps whatever is
        // playing; nothing in this class clears the latch set by Win, Lose or Draw.
        if (isWinLoseDraw || lastDownRemain == 0) return;
        // Escape music outranks the final track: with escapePossible set and one down left, the
        // Escape track plays.
        if (escapePossible)
        {
            UJKAudio.PlayBattleBgm(clientRole() == GameConstants.Role.HUNTER ? UJKAudio.BattleBgmType.EscapeH : UJKAudio.BattleBgmType.EscapeO);
        }
        else if (lastDownRemain == 1)
        {
            UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.Final);
        }
        else if (isDangerOrNear)
        {
            // For a non-hunter client the danger branch plays the same BattleO track as the normal
            // branch, so only a hunter hears a change.
            UJKAudio.PlayBattleBgm(clientRole() == GameConstants.Role.HUNTER ? UJKAudio.BattleBgmType.BattleHDanger : UJKAudio.BattleBgmType.BattleO);
        }
        else
        {
            UJKAudio.PlayBattleBgm(clientRole() == GameConstants.Role.HUNTER ? UJKAudio.BattleBgmType.BattleH : UJKAudio.BattleBgmType.BattleO);
        }
    }

    public void Win()
    {
        UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.Win);
        isWinLoseDraw = true;
    }

    public void Lose()
    {
        UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.Lose);
        isWinLoseDraw = true;
    }

    public void Draw()
    {
        UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.Draw);
        isWinLoseDraw = true;
    }

    /// <summary>
    /// Unlike Win and Lose, the goal tracks do not latch, so a later Play can replace them.
    /// </summary>
    public void GoalWin()
    {
        UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.Goal_Win);
    }

    public void GoalLose()
    {
        UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.Goal_Lose);
    }

    public void Danger(bool enabled)
    {
        // Danger and TargetNear write the same flag, so the later call wins: Danger(true) followed
        // by TargetNear(false) gives the normal track.
        isDangerOrNear = enabled;
        Play();
    }

    public void TargetNear(bool enabled)
    {
        isDangerOrNear = enabled;
        Play();
    }

    public void Remain(GameConstants.Role role, int downRemain)
    {
        // The role argument is not used; only the count changes which track Play picks.
        lastDownRemain = downRemain;
        Play();
    }

    public void EnterRoleChange()
    {
        UJKAudio.PlayBattleBgm(UJKAudio.BattleBgmType.SwitchBattle);
        Debug.Log($"{this.GetType()} EnterRoleChange");
    }

    public void LeaveRoleChange(bool possible)
    {
        escapePossible = possible;
        lastDownRemain = 3;
        Play();
    }

    public void EscapePossible(bool possible)
    {
        escapePossible = possible;
        Play();
    }

    public void CursedSadako(int targetEntryNumber, bool isActivate)
    {
        // Acts only for the local player's entry number; curses on other players leave the sub
        // track alone.
        if (gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber == targetEntryNumber)
        {
            Debug.Log($"{this.GetType()} onCursedSadako aEN:{targetEntryNumber} act:{isActivate}");
            if (isActivate)
            {
                UJKAudio.PlayBattleSubBgm(UJKAudio.SubBgm.CursedSadako);
            }
            else
            {
                UJKAudio.StopBattleSubBgm();
            }
        }
    }

    private GameConstants.Role clientRole()
    {
        var team = gameMainDataStores.BattleTeamStore;
        var playerEntryNumber = team.ClientPlayerEntryNumber;
        // A negative client entry number falls back to member 0, so the role lookup still gets an
        // index of zero or more.
        if (playerEntryNumber < 0)
        {
            playerEntryNumber = 0;
        }
        return team.Member(playerEntryNumber).Role;
    }
}
