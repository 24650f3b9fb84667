/*
 * Binds the control event's send delegates to a networking use case. It unbinds them and shuts the
 * use case down on destroy or when a new one is set.
 */
using UnityEngine;

public class NetworkingModulesControler : MonoBehaviour
{
    private NetworkingModulesControlEvent controlEvent;
    private NetworkingModulesUseCase useCase;

    public NetworkingModulesUseCase UseCase => useCase;

    public void SetUseCase(NetworkingModulesControlEvent nmce, NetworkingModulesUseCase uc)
    {
        // Reusing OnDestroy shuts down and unhooks any previous use case before the new one is
        // wired.
        OnDestroy();
        controlEvent = nmce;
        useCase = uc;
        controlEvent.ClientSendStream += useCase.ClientSendStream;
        controlEvent.ServerSendAllClientsStream += useCase.ServerSendAllClientsStream;
    }

    void OnDestroy()
    {
        // Runs even when no control event is bound.
        useCase?.Shutdown();
        if (controlEvent == null) return;
        controlEvent.ClientSendStream -= useCase.ClientSendStream;
        controlEvent.ServerSendAllClientsStream -= useCase.ServerSendAllClientsStream;
        controlEvent = null;
    }
}
