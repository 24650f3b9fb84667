/*
 * Immutable bonus entry whose identifier, item and count are set once in the constructor and have
 * only getters.
 */
namespace ChaseGame
{
    public class LoginBonus
    {
        public LoginBonus(string identifier, string item, int count)
        {
            Identifier = identifier;
            Item = item;
            Count = count;
        }

        public string Identifier { get; }
        public string Item { get; }
        public int Count { get; }
    }
}
