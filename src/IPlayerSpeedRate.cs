public interface IPlayerSpeedRate
{
}
