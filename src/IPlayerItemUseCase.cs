public interface IPlayerItemUseCase
{
}
