/*
 * Energy changes arrive through the gauge's event and are kept only for this entry. TryActivate
 * starts a dash only when the gauge allows it. After Dispose unsubscribes and drops the gauge,
 * TryActivate returns false and Deactivate does nothing.
 */
using System;

// Follows the dash gauge energy of one entry and asks the gauge whether a dash may start.
public class PlayerDash : IPlayerDash, IDisposable
{
    private readonly int entryNumber;
    private IDashGauge dashGauge;

    public float Energy { get; private set; }

    public PlayerDash(int entryNumber, IDashGauge gauge)
    {
        this.entryNumber = entryNumber;
        dashGauge = gauge;
        if (dashGauge != null) dashGauge.OnChangeGaugeEnergy += onChangeGaugeEnergy;
    }

    private void onChangeGaugeEnergy(int entry, float energy)
    {
        // The gauge reports every entry; updates for other entries are ignored.
        if (entry == entryNumber) Energy = energy;
    }

    public bool TryActivate()
    {
        if (dashGauge == null || !dashGauge.ServerIsDashable(entryNumber)) return false;
        dashGauge.ServerActivate(entryNumber);
        return true;
    }

    public void Deactivate() => dashGauge?.ServerDeactivate(entryNumber);

    public void Dispose()
    {
        if (dashGauge != null) dashGauge.OnChangeGaugeEnergy -= onChangeGaugeEnergy;
        dashGauge = null;
    }
}
