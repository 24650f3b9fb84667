/*
 * Finds an emote master row by id, or null if none matches.
 */
namespace ChaseGame
{
    public class EmoteModel : MasterModel<EmoteParam>
    {
        public EmoteParam GetEmoteData(int id) { return param.Find(x => x.id == id); }
    }
}
