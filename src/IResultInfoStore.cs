/*
 * Builds results during play: the player result list, a settable role change count, a server fixed
 * update, and snapshot sync through ResultNetInfo. FixResult finalises the result;
 * OnUpdateResultInfo and OnFixResultInfo pass the IResultInfo to listeners.
 */
using System;
using System.Collections.Generic;

public interface IResultInfoStore
{
    int RoleChangeCount { get; set; }
    Action<IResultInfo> OnUpdateResultInfo { get; set; }
    Action OnPreFixResultInfo { get; set; }
    Action<IResultInfo> OnFixResultInfo { get; set; }
    List<IResultPlayerInfo> GetPlayerResultList();
    void FixResult();
    void OnServerFixedUpdate();
    void ServerCollectWorldSnapshot(ResultNetInfo netInfo);
    void ClientApply(ResultNetInfo netInfo);
}
