/*
 * Declares the matching use case driven over the network. It covers UI load, match-make mode and
 * stage loading that finish by calling a supplied callback, heartbeats, customize application,
 * chat, lobby roles, ready state, team making, client sends, the customize and mission windows,
 * and CPU creation.
 */
using System;
using System.Threading.Tasks;
using GameConstants = ChaseGame.GameConstants;

public interface IInputMatchingMLAPI : IDisposable
{
    void LoadedUI();
    Task SelectMatchMakeMode(Action endCall);
    Task LoadStage(Action endCall);
    void SelectReadyType();
    void MainWipeOut();
    void SubWipeOut();
    void SetMatchId(int matchId);
    /// <summary>
    /// A heartbeat carries the sender's entry number, the fix and stage-reach flags, and a
    /// customize revision array.
    /// </summary>
    void ServerRecvHeartbeat(int entryNumber, bool isFix, bool isStageReach, ushort[] customizeRevision);
    void ServerHeartbeat();
    void ClientHeartbeat();
    void ApplyPlayerCustomize(int entryNumber, int clientEntryNumber, IMatchingPlayerDataStore.IMatchingPlayerData pData);
    void FinishPlayerCustomize();
    void ClientSkillChangeButtonPressed(GameConstants.Skill skill);
    void ClientViewChatButtonPressed(int buttonIndex);
    void ShowChat(int entryNumber, int chatId, int clientEntryNumber);
    void LobbyChangeRole(int entryNumber, GameConstants.Role role, int clientEntryNumber);
    void TimeRemain(int timeRemain);
    void HostMode(bool isHost);
    void ReadyType(MatchingMlapiEntityDefines.ReadyType readyType);
    void ReadyCount(int readyCount, int memberCount);
    void SetSkipDemo(bool isDemoSkip);
    void SetMatchingGroupId(int entryNumber, string gid, int power);
    void TeamMake(MatchingMlapiEntityDefines.E_TeamMake tm);
    void SendClientNextPhase();
    void SendClientCustomize(bool change);
    void SendChangeClientRole();
    void SendPlayEmote(int idEmote);
    void SendPlayBGM(int bgm);
    void SendFinishMatching();
    void OpenCustomize();
    void OpenMissionWindow();
    void CloseMissionWindow();
    /// <summary>
    /// Four CPU creation forms: the default, PvE, practice with a CPU level, and one for a given
    /// entry number.
    /// </summary>
    void ServerCreateComPlayer();
    void ServerCreateComPlayerInPvEMode();
    void ServerCreatePracticeComPlayer(int cpuLevel);
    void ServerCreateComPlayer(int entryNumber);
    /// <summary>
    /// Awaitable, and also takes a callback to run at the end.
    /// </summary>
    Task MachMakeResultShowFlow(Action endCallback);
}
