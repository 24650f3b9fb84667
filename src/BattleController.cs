/*
 * Connects the scene root to the battle use case. ActionStart runs UI loading and then battle
 * start, and Dispose releases the use case once.
 */
using System;
using System.Threading.Tasks;
using SeldaTec.DelayRequest;
using UnityEngine;

public class BattleController : MonoBehaviour, IDisposable
{
    public void Dispose()
    {
        if (UseCase != null)
        {
            UseCase.Dispose();
            UseCase = null;
        }
    }

    public IInputBattle UseCase { get; set; }

    public async Task ActionStart(ChaseGame.GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER)
    {
        // BattleStart is awaited only after LoadedUI completes, so the use case has the UI
        // receivers before the battle begins.
        await ASyncExceptionCatch.Await(UseCase.LoadedUI(guiER, bcvER));
        Debug.Log($"{this.GetType()} LoadedUI");

        await ASyncExceptionCatch.Await(
            UseCase.BattleStart());
        Debug.Log($"{this.GetType()} BattleStart");
    }
}
