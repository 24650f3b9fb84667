/*
 * Master row for one chat: its id, the owning character (0 when shared), role, category and name.
 */
using System;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame
{
    [Serializable]
    public class ChatDataParam
    {
        public int chatID;
        public int charaID;
        public GameConstants.Role role;
        public GameConstants.ChatCategory category;
        public string name;
    }
}
