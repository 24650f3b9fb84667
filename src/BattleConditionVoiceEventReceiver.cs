/*
 * Binds to at most one game UI event source at a time. SetEvent detaches from the previous source
 * before attaching four handlers. OnDestroy detaches so the source stops calling into a destroyed
 * component.
 */
using UnityEngine;
using ChaseGame;

// Plays the announcer voice for the battle's turning points reported through the game UI events.
public class BattleConditionVoiceEventReceiver : MonoBehaviour
{
    private IGameUIEvent gameUIEvent;

    public void SetEvent(IGameUIEvent uiEvent)
    {
        // Unsubscribing first means a repeated SetEvent neither leaves handlers on the old source
        // nor doubles them on the same one.
        Unset();
        gameUIEvent = uiEvent;
        gameUIEvent.OnGameStartGo += onGameStartGo;
        gameUIEvent.OnIntoOverTime += onIntoOverTime;
        gameUIEvent.OnIntoSuddenDeath += onIntoSuddenDeath;
        gameUIEvent.OnFeverEnable += onFeverEnable;
    }

    private void onGameStartGo() => UJKAudio.PlayVox("VOX_BATTLE_START");
    private void onIntoOverTime() => UJKAudio.PlayVox("VOX_BATTLE_OVERTIME");
    private void onIntoSuddenDeath() => UJKAudio.PlayVox("VOX_BATTLE_SUDDENDEATH");
    /// <summary>
    /// The role's enum name is built into the voice key; for example, Oni gives
    /// VOX_BATTLE_ESCAPE_Oni.
    /// </summary>
    private void onFeverEnable(GameConstants.Role role) => UJKAudio.PlayVox($"VOX_BATTLE_ESCAPE_{role}");

    private void Unset()
    {
        if (gameUIEvent == null) return;
        gameUIEvent.OnGameStartGo -= onGameStartGo;
        gameUIEvent.OnIntoOverTime -= onIntoOverTime;
        gameUIEvent.OnIntoSuddenDeath -= onIntoSuddenDeath;
        gameUIEvent.OnFeverEnable -= onFeverEnable;
        gameUIEvent = null;
    }

    void OnDestroy() => Unset();
}
