/*
 * Immutable pair of a pose identifier and a character number, both set once in the constructor.
 */
namespace ChaseGame
{
    public class CharacterPose
    {
        public CharacterPose(string identifier, int character)
        {
            Identifier = identifier;
            Character = character;
        }

        public string Identifier { get; }
        public int Character { get; }
    }
}
