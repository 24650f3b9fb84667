using System;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// 基本移動チュートリアル用のイベントを定義したクラス
    /// </summary>
    public class TutorialBaseMoveEvent
    {
        /// <summary>
        /// チェックポジションに乗る
        /// </summary>
        public Action StepOnCheckPoint { get; set; }

        /// <summary>
        /// 攻撃チェックポイント
        /// </summary>
        public Action AttackCheckPoint { get; set; }

        /// <summary>
        /// スピードシューズ取得
        /// </summary>
        public Action GetSpeedShoes { get; set; }

        /// <summary>
        /// スピードダッシュ
        /// </summary>
        public Action SpeedDash { get; set; }

        /// <summary>
        /// スキル1攻撃
        /// </summary>
        public Action UseSkill1 { get; set; }

        /// <summary>
        /// スキル2攻撃
        /// </summary>
        public Action UseSkill2 { get; set; }

        /// <summary>
        /// Has no doc comment. Like the other actions it is null until something assigns it.
        /// </summary>
        public Action Defeat { get; set; }
    }
}
