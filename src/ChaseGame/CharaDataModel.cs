/*
 * Finds character master rows by id and answers whether dress-up or emotes are enabled for a
 * character in a given role.
 */
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame
{
    public class CharaDataModel : MasterModel<CharaDataParam>
    {
        public CharaDataParam GetCharaData(int charaID) { return param.Find(x => x.charaID == charaID); }

        /// <summary>
        /// An unknown charaID gives false, and any role other than Hito reads the oni flag.
        /// </summary>
        public bool CheckAvailableCustomizeDressUp(int charaID, GameConstants.Role role)
        {
            var chara = GetCharaData(charaID);
            return chara != null && (role == GameConstants.Role.Hito ? chara.hitoDressUp : chara.oniDressUp);
        }

        public bool CheckAvailableEmote(int charaID, GameConstants.Role role)
        {
            var chara = GetCharaData(charaID);
            return chara != null && (role == GameConstants.Role.Hito ? chara.hitoEmote : chara.oniEmote);
        }
    }
}
