/*
 * Settable Action properties, one for each kind of user-data change made in the customize screens,
 * reached through CustomizeEventHub.UserDataUpdateEventHub. Assigning a property replaces all its
 * handlers, while += adds one.
 */
using System;
using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    public class UserDataUpdateEvent
    {
        // アクセサリ
        public Action<int, CustomizeConstants.DisplayRole, CustomizeConstants.TargetDressParts, string> UpdateAccessary { get; set; }
            // キャラクターid, 切り替わった魔女か人か
        
        // スキル
        public Action<int, int> UpdateSkill { get; set; }
        
        // アビリティ
        public Action<int, int, int> UpdateAbility { get; set; }

        // チャット
        public Action<int, CustomizeConstants.DisplayRole, int, GameConstants.ChatCategory> UpdateChat { get; set; }
        /// <summary>
        /// Same first two parameter types as UpdateChat, but it ends with an int where UpdateChat
        /// takes a ChatCategory.
        /// </summary>
        public Action<int, CustomizeConstants.DisplayRole, int, int> UpdateChatSwitch { get; set; }

        // スキルLV上げ
        public Action<int, int, int ,int> UpdateSkillLvup { get; set; }  // キャラクターID、必要Exp、必要素材、消費素材数

        // アビリティLV上げ
        public Action<int, int, int, int> UpdateAbilityLvup { get; set; }  // キャラクターID、必要Exp、必要素材、消費素材数

        // アビリティマスター
        public Action<int, int, int, int> UpdateAbilityMaster { get; set; }  // キャラクターID、必要Exp、必要素材、消費素材数

        // 正護の実装
        public Action<int,int> UpdateShogo { get; set; }
    }
}
