/*
 * Settable Action properties that customize scene parts share through CustomizeEventHub. Because
 * they are plain properties, assigning one replaces every handler (CustomizeMain clears
 * InitComplete this way), while += and -= add or remove a single handler. Raisers invoke the
 * delegates directly or through a null check.
 */
using ChaseGame.UserData;
using System;

namespace ChaseGame.Customize
{
    public class UiUpdateEvent
    {
        /// <summary>
        /// CustomizeMain raises this with 0 as the first int and the selected character id as the
        /// second, followed by the role and the character, user and possession data.
        /// </summary>
        public Action<
            int, 
            int, CustomizeConstants.DisplayRole, 
            CharaCustomizeData, 
            UserCustomizeData,
            UserPossessionData> 
        Initialize { get; set; }

        public Action<CharaCustomizeData, UserPossessionData, CustomizeConstants.SettingMode> DataStoredLocal   { get; set; }

        // キャラクターの切り替え
        public Action<int, CustomizeConstants.DisplayRole, CharaCustomizeData> ChangeCharacter  { get; set; }

        // 魔女と人を入れ替える
        public Action ChangeRole { get; set; }

        // セッティング画面のモードを切り替える
        public Action<CustomizeConstants.SettingMode> ChangeSettingMode  { get; set; }

        // セッティング画面のページをめくる
        public Action<CustomizeConstants.PageTurning, CustomizeConstants.SettingMode> TurnSettingPage { get; set; }

        // 初期化完了通知
        public Action InitComplete { get; set; }

        // マッチングでの演出の表示の設定
        public Action<bool> MatchingCustomizeVisible { get; set; }

        // マッチング中演出が終了した
        public Action MatchingCustomizeExit { get; set; }

        // BGMを切り替える
        public Action<string> EnableBGM { get; set; }
        
    }
}
