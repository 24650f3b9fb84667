namespace ChaseGame.Customize
{
    /// <summary>
    /// カスタマイズシーン内静的用定数
    /// </summary>
    public class CustomizeConstants
    {
        /// <summary>
        /// カスタマイズシーン設定モード
        /// </summary>
        public enum SettingMode
        {
            DRESS,      // 装備着せ替えのみ
            SKILL,      // スキルのみ
            ABILITY,    // アビリティのみ
            CHAT,       // チャットのみ
            LEVELUP,    // レベルアップ
            SHOGO,      // 称号
            BGM,        // BGM
            ALL,        // 全て設定
            NON,
            COLOR = DRESS,
            Effect = DRESS,
        }

        /// <summary>
        /// 着せ替え項目
        /// </summary>
        public enum TargetDressParts
        {
            HEAD,
            BODY,
            FOOT,
            WEAPON,
            OTHER
        }

        /// <summary>
        /// 役割
        /// </summary>
        public enum DisplayRole
        {
            Hito,
            Oni,
            ONI = Oni,
            TYPE_SELF = Hito,
            Player = Oni,
            Pac = Hito,
        }

        /// <summary>
        /// 移動
        /// </summary>
        public enum PageTurning
        {
            Preview,        // プレビュー
            Next,           // 決定し次へ遷移
            NonTransition,  // 操作ナシ/遷移ナシ
        }
    }
}
