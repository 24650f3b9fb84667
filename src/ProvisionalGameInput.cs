/*
 * Calls enableGamePad once the networking host or client has started, by subscribing one handler
 * to both start events of the scene's NetworkingEventHub.
 */
using UnityEngine;
using ChaseGame;

public class ProvisionalGameInput : MonoBehaviour
{
    private NetworkingEventHub eventHub;
    private void OnDisable()
    {
        if (eventHub != null)
        {
            eventHub.NetworkingModulesPresenterEventHub.OnHostStarted -= onHostClientStarted;
            eventHub.NetworkingModulesPresenterEventHub.OnClientStarted -= onHostClientStarted;
            eventHub = null;
        }
    }

    void Start()
    {
      // Assumes a NetworkingEventHub exists, because FindObjectOfType returns null otherwise and
      // the next line throws. Start runs once per object, so subscriptions removed in OnDisable
      // are not restored when the object is re-enabled.
      eventHub = FindObjectOfType<NetworkingEventHub>();
      eventHub.NetworkingModulesPresenterEventHub.OnHostStarted += onHostClientStarted;
      eventHub.NetworkingModulesPresenterEventHub.OnClientStarted += onHostClientStarted;
    }

    private void onHostClientStarted()
    {
        enableGamePad();
    }

    private void enableGamePad()
    {
        GamePad gamePad = FindObjectOfType<GamePad>();
        IChaseBattleInputDeviceObserver chaseBattleInputGamePad = new ChaseBattleInputGamePad();

        NetworkingGameMaster networkingGameMaster = FindObjectOfType<NetworkingGameMaster>();
    }
}
