/*
 * Declares the matching-phase data access: server and client message sends, customize scene
 * loading and state, CPU player creation, and summary properties for the match.
 * InjectionInterfaces takes the event hub and the networking modules. MatchingUseCase holds the
 * use case. Several queries hand back their results through completion callbacks rather than
 * return values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GameConstants = ChaseGame.GameConstants;

public interface IDataAccessMatchingMLAPI : IDisposable
{
    void InjectionInterfaces(NetworkingEventHub eh, NetworkingModulesControlEvent nmce, IDataAccessNetworkingModules nmda, NetworkingModulesPresenterEvent nmpe);
    IInputMatchingMLAPI MatchingUseCase { get; set; }

    void ServerSendToClientStageName();
    void ServerSendToClientPlayerCustom(int entryNumber);
    void ServerSendToClientHeartbeat();
    void ClientSendToServerHeartbeat();
    void ClientSendToServerNextPhase();
    void ClientSendToServerCustomize(bool change);
    void ClientSendToServerRoleChange();
    void ClientSendToServerPlayEmote(int idEmote);
    void GetCustomizeRevision(ushort[] revision);
    /// <summary>
    /// The callback receives two integer lists.
    /// </summary>
    void GetCustomizeChatIdList(Action<List<int>, List<int>> completed);
    /// <summary>
    /// The callback receives two ints, two strings and a role.
    /// </summary>
    void GetMySkillParam(Action<int, int, string, string, GameConstants.Role> completed);
    /// <summary>
    /// The callback receives a battle player unit, two ints and a matching player data.
    /// </summary>
    void CreateNamePlate(int entryNumber, int clientEntryNumber, IMatchingPlayerDataStore.IMatchingPlayerData pData, Action<IBattlePlayerUnit, int, int, IMatchingPlayerDataStore.IMatchingPlayerData> completed);
    Task LoadStageEtCetera();
    /// <summary>
    /// Takes two callbacks: one with no arguments and one taking a bool.
    /// </summary>
    void LoadCustomizeScene(Action completed, Action<bool> matchingEnable);
    void UnloadCustomize();
    void OpenCustomize(string matchingBGM);
    void CloseCustomize();
    void OpenMissionWindow();
    void CloseMissionWindow();
    void FixCustomize();
    bool IsCustomizeFix();
    bool IsServerCustomizeFix();
    void SetPresenterReady();
    void ServerReadyType(GameConstants.Role aRole, GameConstants.Role bRole);
    void ServerSetSkipDemo(bool isDemoSkip);
    void ServerSetTeam(int entryNumber, BattleTeamDefs.EntryTeam team);
    void ClientChatButtonPress(int buttonIndex);
    void ClientSkillChangeButtonPress(GameConstants.Skill skill);

    int EntryCount { get; }
    int HumanCount { get; }
    GameMainPhaseDefine.Phase LastPhase { get; }

    void ApplyPlayerCustomize(int entryNumber);

    bool IsAllClientFixed { get; }
    /// <summary>
    /// The only settable property among the summary values.
    /// </summary>
    int NotReachedPlayerFlag { get; set; }
    bool IsAllApplyed { get; }

    /// <summary>
    /// The PvE form takes no strength argument, unlike the two overloads below.
    /// </summary>
    void ServerCreateComPlayerInPvEMode(int randomBaseIndex, int entryNumber);
    /// <summary>
    /// These two overloads differ only in how CPU strength is given: an average MatchingRank or a
    /// direct CPU level.
    /// </summary>
    void ServerCreateComPlayer(int randomBaseIndex, int entryNumber, GameConstants.MatchingRank aveMatchingRank);
    void ServerCreateComPlayer(int randomBaseIndex, int entryNumber, int cpuLevel);

    bool IsDemoSkip { get; }
    IBattlePlayerForUIDataStore BattlePlayerForUI { get; }

    Task AllAligned();
    Task RoleChange();

    GameConstants.Role ClientFirstRole { get; }
    int ClientCharaId { get; }

    void Finish(int matchId);
}
