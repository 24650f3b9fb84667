public interface IPlayerKeyPowerChargeUseCase
{
}
