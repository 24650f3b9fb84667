/*
 * Matching and lobby screen. It covers showing the UI and enabling its buttons, chat and skill
 * panels, lobby status (connected count, time left, and each entry's name, character and role),
 * and the transitions out of the lobby. LobbyOut, VsIn, VsInSoloOni and Decision return a Task, so
 * callers can await them before moving on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;
using System.Threading.Tasks;

public interface IMatchingMLAPIView
{
    void SetMatchingUIEnable(bool isEnable);
    void Dispose();
    void SetMatchingUIButtonAvailable(bool isAvailable);
    void SetEnableMatchingFinishButton(bool isEnable);
    /// <summary>
    /// Takes two separate chat id lists, one per role, plus an Action and the isSakasamaSolo flag.
    /// </summary>
    void ChatInitialize(List<int> chatIdListGetter, List<int> chatIdListChaser, System.Action endCall, bool isSakasamaSolo);
    void ChatRole(GameConstants.Role role);
    /// <summary>
    /// Sets the id and name for both the sp and the gen skill, plus the starting role.
    /// OnSkillEnable, OnSkillEnough and OnSkillGauge also take their values in sp, gen order.
    /// </summary>
    void SkillInitialize(int idSp, int idGen, string skillNameSp, string skillNameGen, GameConstants.Role startRole);
    void OnSkillPlay(int entryNumber, int skillID);
    void OnSkillChange(GameConstants.Skill skill);
    void OnSkillChangeRole(GameConstants.Role role);
    void OnSkillEnable(bool spEnable, bool genEnable);
    void OnSkillEnough(bool isEnoughSp, bool isEnoughGen);
    void OnSkillGauge(float spGauge, float genGauge);
    Task LobbyOut();
    void LobbyOff();
    Task VsIn(IBattlePlayerForUIDataStore iBPFUI,GameConstants.Role firstRole);
    Task VsInSoloOni(IBattlePlayerForUIDataStore iBPFUI,GameConstants.Role firstRole);
    void LobbyConnectedCount(int count, int member);
    void LobbyTimeRemain(int timeRemain);
    void LobbyHarryUp();
    /// <summary>
    /// Each Lobby per-entry setter takes the entry being shown and, separately, clientEntryNumber.
    /// </summary>
    void LobbyPlayerName(int entryNumber, string name, int titleID, int clientEntryNumber);
    void LobbyCharacterId(int entryNumber, int charaId, int clientEntryNumber);
    void LobbyRole(int entryNumber, GameConstants.Role role, int clientEntryNumber);
    Task Decision(GameConstants.Role role);
}
