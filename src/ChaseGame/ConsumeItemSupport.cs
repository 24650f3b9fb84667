/*
 * Builds a consumable item identifier numbered from 1, so CONSUME_BALL_STANDARD becomes item
 * number 1.
 */
namespace ChaseGame
{
    public static class ConsumeItemSupport
    {
        public static string ToIdentifier(GameConstants.ConsumeItemID id) => BaseID.MakeIdentifier(ItemCategory.ConsumableItem, (int)id + 1);
    }
}
