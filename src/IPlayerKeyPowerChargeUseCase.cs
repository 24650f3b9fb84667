/// <summary>
/// Server charge-point events for one player: enter, stay with a time delta, and leave.
/// </summary>
public interface IPlayerKeyPowerChargeUseCase
{
    void ServerEnter(IChargePoint point);
    void ServerStay(IChargePoint point, float deltaTime);
    void ServerLeave(IChargePoint point);
}
