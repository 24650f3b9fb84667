/*
 * Takes the data stores and presenter from the hub and output, and Dispose clears only the
 * presenter.
 */
using ChaseGame;
using System;

public class BattleRecoveryUseCase : IDisposable
{
    public BattleRecoveryUseCase(NetworkingEventHub eventHub, IOutputBattle output)
    {
        gameMainDataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
        presenter = output;
    }

    IGameMainDataStores gameMainDataStores;
    IOutputBattle presenter;

    public void Dispose ()
    {
        presenter = null;
    }
}
