/*
 * Holds the check points. The server checks one by id and entry, clears or sets all, and collects
 * updates; clients apply per index or all at once. Count changes report two ints and a bool.
 */
using System;

public interface ICheckPointStore
{
    ICheckPoint[] CheckPoints { get; }
    Action<int, int, bool> OnChangeCheckPointCount { get; set; }
    void ServerCheck(int checkPointId, int entryNumber);
    void ServerAllCheckClear();
    void ServerAllClearOrChecked(bool check);
    void ServerDebugCheckPointOneLeft();
    void ServerCollectedUpdate();
    void ClientApply(int index, bool check, int entryNumber);
    void ClientApply();
}
