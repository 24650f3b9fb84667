/*
 * Filters chat master rows by character, role, category and the user's possession, and marks which
 * ones are new.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame
{
    // charaID 0 marks a chat every character may use.
    public class ChatDataModel : MasterModel<ChatDataParam>
    {
        public ChatDataParam Find(int charaID, GameConstants.Role role, GameConstants.ChatCategory category)
        {
            // Returns the first match in table order, so whether a character's own row or a shared
            // row wins depends on row order; gives null when nothing matches.
            return param.Find(x => (x.charaID == charaID || x.charaID == 0) && x.role == role && x.category == category);
        }

        public IEnumerable<ChatDataParam> WherePossession(UserPossessionData data, int charaID)
        {
            // Possession is looked up by chatID, so the same chat is kept for every character that
            // may use it.
            return param.Where(x => (x.charaID == charaID || x.charaID == 0) && data.GetChatPossession(x.chatID));
        }

        /// <summary>
        /// The role overload and the new-flag overload both narrow the same possession set.
        /// </summary>
        public IEnumerable<ChatDataParam> WherePossession(UserPossessionData data, int charaID, GameConstants.Role role) { return WherePossession(data, charaID).Where(x => x.role == role); }
        public IEnumerable<ChatDataParam> WhereNewPossession(UserPossessionData data, int charaID) { return WherePossession(data, charaID).Where(x => data.IsChatNew(x.chatID)); }
    }
}
