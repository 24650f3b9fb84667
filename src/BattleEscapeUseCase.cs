/*
 * Passes changes in whether escape is possible from the escape button store to the battle output.
 * It subscribes in the constructor and unsubscribes in Dispose.
 */
using System;

/// <summary>
///避難ボタンの検出
///避難ボタンの取得
///避難ボタンの有効化/無効化
/// </summary>
public class BattleEscapeUseCase : IDisposable
{
    NetworkingEventHub eventHub;
    IOutputBattle output;

    public BattleEscapeUseCase(NetworkingEventHub eh, IOutputBattle o)
    {
        this.eventHub = eh;
        output = o;

        //避難ボタン可用不可時のアクション取得
        var dataStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
        var escapeButtonStore = dataStore.EscapeButtonStore;
        escapeButtonStore.OnChangeEscapePossible += output.OnChangeEscapePossible;
    }

    public void Dispose()
    {
        var dataStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
        var escapeButtonStore = dataStore.EscapeButtonStore;
        // The store is looked up again through the hub so that the same handler is removed before
        // the references are cleared.
        escapeButtonStore.OnChangeEscapePossible -= output.OnChangeEscapePossible;

        eventHub = null;
        output = null;
    }
}
