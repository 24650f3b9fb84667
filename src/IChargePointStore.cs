/// <summary>
/// Holds the charge points and copies their charging flags into and out of a caller-supplied bool
/// array.
/// </summary>
public interface IChargePointStore
{
    IChargePoint[] ChargePoints { get; }
    void ServerCollectWorldSnapshot(bool[] chargings);
    void ClientApplyWorldSnapshot(bool[] chargings);
}
