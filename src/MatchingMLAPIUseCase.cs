/*
 * Connects the matching lobby's data-access layer, its presenter and a MatchingMlapiEntity. Most
 * methods forward to one of them or give the entity callbacks that it invokes to reach the other
 * two. Server-side methods (heartbeats, ready roles, team making, COM creation) send results out
 * through data-access calls, while client-side methods relay button presses and received data to
 * the presenter. The constructor registers this instance on the data access. Dispose releases and
 * nulls all three dependencies, so no other method may run after it. MachMakeResultShowFlow must
 * await its steps in order to close the lobby and hand the match id on.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using ChaseGame;
using ChaseGame.System;
using static ChaseGame.GameConstants;
using System;
using UnityEngine.UI;

public class MatchingMLAPIUseCase : IInputMatchingMLAPI, System.IDisposable
{
    private IDataAccessMatchingMLAPI _dataAccess;
    private IOutputMatchingMLAPI _presenter;
    private MatchingMlapiEntity _entity;

    private MatchingMlapiEntityDefines.ReadyType _readyType;
    private Role _teamAFirstRole;
    private Role _teamBFirstRole;

    /// <summary>
    /// Six-element buffer shared by every ServerHeartbeat call, so no array is allocated per
    /// heartbeat; it is passed to GetCustomizeRevision and then to the entity.
    /// </summary>
    ushort[] revision = new ushort[6];

    public MatchingMLAPIUseCase(IDataAccessNetworkingModules nm, IDataAccessMatchingMLAPI da, IOutputMatchingMLAPI o)
    {
        _dataAccess = da;
        _presenter = o;
        // The entity is created and owned here, so Dispose disposes it along with the injected
        // dependencies.
        _entity = new MatchingMlapiEntity(nm);

        // 切断通知用
        _dataAccess.MatchingUseCase = this;
    }

    /// <summary>
    /// Each dependency is null-checked and nulled after disposal, so a second Dispose does nothing;
    /// UnloadCustomize runs before the data access itself is disposed.
    /// </summary>
    public void Dispose()
    {
        if (_dataAccess != null)
        {
            _dataAccess.UnloadCustomize();
            _dataAccess.Dispose();
            _dataAccess = null;
        }
        if (_presenter != null)
        {
            _presenter.Dispose();
            _presenter = null;
        }
        if (_entity != null)
        {
            _entity.Dispose();
            _entity = null;
        }
    }

    public void LoadedUI()
    {
        // The matching button is enabled only from the load-completion callback, and
        // SetMatchingUIEnable is handed over as the second callback.
        _dataAccess.LoadCustomizeScene(
            () =>
            {
                _presenter.SetMatchingButtonAvailable(true);
            },
            _presenter.SetMatchingUIEnable);
    }

    public async Task SelectMatchMakeMode(System.Action endCall)
    {
        // endCall runs only after the awaited wait completes, and it may be null.
        await ASyncExceptionCatch.Await(_presenter.WaitSelectMatchMakeMode());
        endCall?.Invoke();
    }

    public async Task LoadStage(System.Action endCall)
    {
        await ASyncExceptionCatch.Await(_dataAccess.LoadStageEtCetera());
        endCall?.Invoke();
    }

    public void SelectReadyType()
    {
        _presenter.SelectReadyType();
    }

    public void MainWipeOut()
    {
        _presenter.MainWipeOut();
    }
    // ロビー残り時間タイマーのワイプ退場
    public void SubWipeOut()
    {
        _presenter.SubWipeOut();
    }

    /// <summary>
    /// ロビーを作る時に決める隠しIDを登録する
    /// </summary>
    /// <param name="matchId"></param>
    public void SetMatchId(int matchId)
    {
        _entity.MatchId = matchId;
    }

    //【サーバ】心拍受信
    public void ServerRecvHeartbeat(int entryNumber, bool isFix, bool isStageReach, ushort[] customizeRevision)
    {
        _entity.ServerRecvHeartbeat(entryNumber, isFix, isStageReach, customizeRevision);
    }

    //【サーバ】心拍送信
    public void ServerHeartbeat()
    {
        // The buffer is refreshed just before the entity reads it, so each heartbeat carries the
        // current revisions.
        _dataAccess.GetCustomizeRevision(revision);
        // The entity chooses which of the four callbacks to run: stage name, one player's
        // customization, heartbeat, or flag update. The last ignores isFix and only stores the
        // not-reached flag on the data access.
        _entity.ServerHeartbeat(
            revision,
            () =>
            {
                _dataAccess.ServerSendToClientStageName();
            },
            (int entryNumber) =>
            {
                _dataAccess.ServerSendToClientPlayerCustom(entryNumber);
            },
            () =>
            {
                _dataAccess.ServerSendToClientHeartbeat();
            },
            (bool isFix, int notReachedPlayerFlag) =>
            {
                _dataAccess.NotReachedPlayerFlag = notReachedPlayerFlag;
            }
        );
    }


    //【クライアント】心拍送信
    public void ClientHeartbeat()
    {
        // The entity decides whether this tick actually sends a heartbeat to the server.
        _entity.ClientHeartbeat(() =>
        {
            _dataAccess.ClientSendToServerHeartbeat();
        });
    }

    //【クライアント】プレイヤーのカスタマイズ情報受信（全員ぶん）
    public void ApplyPlayerCustomize(int entryNumber, int clientEntryNumber, IMatchingPlayerDataStore.IMatchingPlayerData pData)
    {
        // Everything below runs only if the entity invokes the callback for this entry.
        _entity.ApplyPlayerCustomize(entryNumber, pData, () =>
        {
            _dataAccess.ApplyPlayerCustomize(entryNumber);
            _presenter.SetCharacterId(entryNumber, pData.CharaId, clientEntryNumber);
            bool hideName = false;
            // Only other players' names can be hidden; the local player's own name is always
            // shown.
            if(entryNumber != clientEntryNumber && pData.HideName)
            {
                hideName = true;
            }
            _dataAccess.CreateNamePlate(entryNumber, clientEntryNumber, pData, ((IBattlePlayerUnit player, int id, int entry, IMatchingPlayerDataStore.IMatchingPlayerData pdata) =>
            {
                // A hidden name becomes "プレーヤー" plus the one-based id in full-width digits, with
                // title id 1. For example, id 2 gives "プレーヤー３". Otherwise the name and title come
                // from the outer pData.
                _presenter.SetPlayerName(id, hideName ? "プレーヤー" + TextMeshProUtility.ConvertFullWidthChar((id + 1).ToString()) : pData.Name, hideName ? 1 : pData.TitleId, entry);
                // id equal to entry marks the local player's plate; every other entry gets the
                // other-player plate.
                if(id == entry)
                {
                    _presenter.CreatePlayerNamePlate(player, id, pdata);
                }
                else
                {
                    _presenter.CreateOtherNamePlate(player, id, pdata);

                }
            }));
            // Chat id lists and skill parameters are fetched only for the local player's own
            // entry.
            if (entryNumber == clientEntryNumber)
            {
                _dataAccess.GetCustomizeChatIdList((List<int> getterChatIdList, List<int> chaserChatIdList) => {
                    _presenter.SetCustomizeChatIdList(getterChatIdList, chaserChatIdList);
                });
                _dataAccess.GetMySkillParam((idSp, idGen, skillNameSp, skillNameGen, startRole) =>
                {
                    _presenter.skillInitialize(idSp, idGen, skillNameSp, skillNameGen, startRole);
                });
            }
        });
    }

    //【クライアント】プレイヤーのキャラクター・入力系設定終了、次の段階へ
    public void FinishPlayerCustomize()
    {
        // Closes the customize view, fixes the choice, then disables the matching button so it
        // cannot be reopened from here.
        _dataAccess.CloseCustomize();
        _dataAccess.FixCustomize();
        _presenter.SetMatchingButtonAvailable(false);
    }

    //【クライアント】スキル変更のリクエスト送る
    public void ClientSkillChangeButtonPressed(GameConstants.Skill skill)
    {
        _dataAccess.ClientSkillChangeButtonPress(skill);
    }

    // 【クライアント】チャットのボタンが飛んでくるところ 
    public void ClientViewChatButtonPressed(int buttonIndex)
    {
        _dataAccess.ClientChatButtonPress(buttonIndex);
    }

    //【クライアント】チャットを見る
    public void ShowChat(int entryNumber, int chatId, int clientEntryNumber)
    {
        _presenter.ShowChat(entryNumber, chatId, clientEntryNumber);
    }

    // ロビーでのキャラ切り替え
    public void LobbyChangeRole(int entryNumber, Role role, int clientEntryNumber)
    {
        _presenter.LobbyChangeRole(entryNumber, role, clientEntryNumber);
    }

    //【クライアント】ロビー滞在タイマー
    public void TimeRemain(int timeRemain)
    {
        _entity.TimeRemain(timeRemain, () =>
        {
            _presenter.LobbyTimeRemain(timeRemain);
        }, () =>
        {
            _presenter.LobbyHarryUp();
        });
    }

    public void HostMode(bool isHost)
    {
        _presenter.HostMode(isHost);
    }

    //【サーバ】準備状態を設定、ロール等を決める
    public void ReadyType(MatchingMlapiEntityDefines.ReadyType readyType)
    {
        Role teamAFirstRole, teamBFirstRole;

        // The entity picks each team's first role; these are sent to clients before being cached
        // in the fields.
        _entity.ReadyRoles(readyType, out teamAFirstRole, out teamBFirstRole);

        _dataAccess.ServerReadyType(teamAFirstRole, teamBFirstRole);
        _readyType = readyType;
        _teamAFirstRole = teamAFirstRole;
        _teamBFirstRole = teamBFirstRole;
    }

    //【クライアント】準備状態のカウント受信
    public void ReadyCount(int readyCount, int memberCount)
    {
        // EntryCount is read twice, once for the entity check and again inside the callback, so
        // the presenter sees the value current at callback time.
        _entity.ReadyCount(readyCount, _dataAccess.EntryCount, memberCount, () =>
        {
            _presenter.ReadyCount(readyCount, _dataAccess.EntryCount, _dataAccess.HumanCount, memberCount);
        });
    }

    //【クライアント】ロビー滞在モードの切り替え
    // !スキップする判定は、現行のサーバへ引き継がセル
    public void SetSkipDemo(bool isDemoSkip)
    {
        _dataAccess.ServerSetSkipDemo(isDemoSkip);
        // Setting the skip flag also ends customization, so calling this closes and fixes the
        // customize screen.
        FinishPlayerCustomize();
    }

    //【サーバ】マッチング開始時
    public void SetMatchingGroupId(int entryNumber, string gid, int power)
    {
        _entity.SetMatchingGroup(entryNumber, gid, power);
    }

    public void TeamMake(MatchingMlapiEntityDefines.E_TeamMake tm)
    {
        // The entity assigns a team to each entry and reports it through the callback, which sends
        // it per entry.
        _entity.TeamMake(tm, (entryNumber, team) =>
        {
            _dataAccess.ServerSetTeam(entryNumber, team);
        });
    }

    //【クライアント】フェーズ変更要求送信
    public void SendClientNextPhase()
    {
        _dataAccess.ClientSendToServerNextPhase();
    }

    //【クライアント】キャラ変更処置
    public void SendClientCustomize(bool change)
    {
        _dataAccess.ClientSendToServerCustomize(change);
    }

    //【クライアント】キャラ変更処置
    public void SendChangeClientRole()
    {
        _dataAccess.ClientSendToServerRoleChange();
    }


    //【クライアント】表情表示処置
    public void SendPlayEmote(int idEmote)
    {
        _dataAccess.ClientSendToServerPlayEmote(idEmote);
    }

    public void SendPlayBGM(int bgm)
    {
        _presenter.PlayBGM(bgm);
    }

    public void SendFinishMatching()
    {
        // Raises the presenter's ready event directly with the Normal ready type.
        _presenter.OnReady.Invoke(MatchingMlapiEntityDefines.ReadyType.Normal);
    }

    public void OpenCustomize()
    {
        _dataAccess.OpenCustomize(_presenter.GetSelectedMatchingBGM());
    }

    public void OpenMissionWindow()
    {
        _dataAccess.OpenMissionWindow();
    }

    public void CloseMissionWindow()
    {
        _dataAccess.CloseMissionWindow();
    }

    //【クライアント】マッチング終了時呼ばれる（フロー）
    public async Task MachMakeResultShowFlow(System.Action endCallback)
    {
        Debug.Log(Thread.CurrentThread.ManagedThreadId);
        // The steps must stay in this order: close the ready UI, wait for all characters, apply
        // the server's roles on data and UI, then finish.
        await ASyncExceptionCatch.Await(_presenter.ReadyClose());

        // 全キャラクター読み込みの終了を待機
        await ASyncExceptionCatch.Await(_dataAccess.AllAligned());

        //サーバがランダムで決めたロールとか適応する。
        await ASyncExceptionCatch.Await(_dataAccess.RoleChange());
        await ASyncExceptionCatch.Await(_presenter.RoleChange(_dataAccess.BattlePlayerForUI, _dataAccess.ClientCharaId, _dataAccess.ClientFirstRole, _dataAccess.IsDemoSkip));

        await ASyncExceptionCatch.Await(_presenter.Finish());
        // Uses the match id stored earlier by SetMatchId.
        _dataAccess.Finish(_entity.MatchId);

        endCallback?.Invoke();
    }


    public void ServerCreateComPlayer()
    {
        // The int overload of Random.Range excludes the upper bound, giving 0 to 5; one base index
        // is shared by all COMs created in this call.
        int randomBaseIndex = UnityEngine.Random.Range(0, 6);
        MatchingRank searchTargetMatchingRank = _entity.GetAverageMatchingRank();
        MatchingRank minMatchingRank = _entity.GetMinMatchingRank();
        // Integer midpoint of average and minimum rank, pulling the target down. For example,
        // average 5 and minimum 2 gives 7 / 2 = 3.
        searchTargetMatchingRank = (MatchingRank)(((int)searchTargetMatchingRank + (int)minMatchingRank) / 2);

        // The entity calls back once per entry not held by a human, and each one gets a COM.
        _entity.NonPlayerCharacters((int entryNumber) =>
        {
            Debug.Log($"{GetType()} en:{entryNumber}");
            _dataAccess.ServerCreateComPlayer(randomBaseIndex, entryNumber, searchTargetMatchingRank);
        });

    }

    // 練習では、ホストがCOMのレベルを決められるので外部から情報を得る
    public void ServerCreatePracticeComPlayer(int cpuLevel)
    {
        // Practice uses the host-chosen level instead of a rank derived from the players.
        int randomBaseIndex = UnityEngine.Random.Range(0, 6);

        _entity.NonPlayerCharacters((int entryNumber) =>
        {
            Debug.Log($"{GetType()} en:{entryNumber}");
            _dataAccess.ServerCreateComPlayer(randomBaseIndex, entryNumber, cpuLevel);
        });
    }

    public void ServerCreateComPlayerInPvEMode()
    {
        int randomBaseIndex = UnityEngine.Random.Range(0, 6);

        _entity.NonPlayerCharacters((int entryNumber) =>
        {
            Debug.Log($"{GetType()} en:{entryNumber}");
            _dataAccess.ServerCreateComPlayerInPvEMode(randomBaseIndex, entryNumber);
        });
    }

    public void ServerCreateComPlayer(int entryNumber)
    {
        int randomBaseIndex = UnityEngine.Random.Range(0, 6);
        // Unlike the parameterless overload, this uses the plain average rank without blending in
        // the minimum.
        MatchingRank searchTargetMatchingRank = _entity.GetAverageMatchingRank();

        // Walks all non-player entries but creates a COM only for the requested one, so nothing is
        // created if that entry is not in the list.
        _entity.NonPlayerCharacters((int _en) =>
        {
            if (_en == entryNumber)
            {
                Debug.Log($"{GetType()} en:{entryNumber}");
                _dataAccess.ServerCreateComPlayer(randomBaseIndex, entryNumber, searchTargetMatchingRank);
            }
        });
    }
}
