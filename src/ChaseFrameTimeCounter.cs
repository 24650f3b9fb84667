/*
 * Waits frame by frame until the event hub exposes a phase store, then subscribes to its phase
 * changes and drives the sibling FrameTimer. Entering ClientPreStart clears its samples and
 * entering ClientStart stops it, so the kept frame times cover that window.
 */
using System.Collections;
using UnityEngine;

public class ChaseFrameTimeCounter : MonoBehaviour
{

    [SerializeField]
    private NetworkingEventHub EventHub;

    private IGameMainPhaseStore phaseStore;
    private FrameTimer counter;
    private IEnumerator Start()
    {
        counter = GetComponent<FrameTimer>();
        // Each link is polled separately, one frame at a time, because any of them can still be
        // null when Start runs; reading PhaseStore before its parents exist would throw.
        while (EventHub.GameMasterDataAccessEventHub == null)
        {
            yield return null;
        }
        while (EventHub.GameMasterDataAccessEventHub.GameMainDataStores == null)
        {
            yield return null;
        }
        while (EventHub.GameMasterDataAccessEventHub.GameMainDataStores.PhaseStore == null)
        {
            yield return null;
        }
        phaseStore = EventHub.GameMasterDataAccessEventHub.GameMainDataStores.PhaseStore;
        phaseStore.OnChange += onPhaseChange;
    }
    private void OnDisable()
    {
        if (phaseStore != null)
        {
            phaseStore.OnChange -= onPhaseChange;
        }
        counter = null;
    }
    private void onPhaseChange(GameMainPhaseDefine.Phase before, GameMainPhaseDefine.Phase after)
    {
        if (after == GameMainPhaseDefine.Phase.ClientPreStart)
        {
            counter.Clear();
        }
        else if (after == GameMainPhaseDefine.Phase.ClientStart)
        {
            counter.Stop();
        }
    }

}
