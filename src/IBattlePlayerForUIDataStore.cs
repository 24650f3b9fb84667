/*
 * Looks up UI records by entry number, lists Friends and Enemies, and assigns UI ids from a unit
 * root. Disposable.
 */
using System;

public interface IBattlePlayerForUIDataStore : IDisposable
{
    int ClientEntryNumber { get; }
    IBattlePlayerForUI[] Friends { get; }
    IBattlePlayerForUI[] Enemies { get; }
    IBattlePlayerForUI BattlePlayerForUI(int entryNumber);
    void SetUiId(IBattlePlayerUnitRoot iBPUR);
}
