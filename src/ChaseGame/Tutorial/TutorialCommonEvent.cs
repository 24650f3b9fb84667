using System;

namespace ChaseGame.Tutorial
{
    public class TutorialCommonEvent
    {
        /// <summary>
        /// 対象CPU
        /// </summary>
        public enum CPUType
        {
            /// <summary>
            /// 敵
            /// </summary>
            Enemy,
            /// <summary>
            /// 味方
            /// </summary>
            Friend,
        }

        /// <summary>
        /// CPUのセクション管理用イベント
        /// (パラメータ：対象キャラ、セクション)
        /// </summary>
        public Action<int, int> TutorialCpuSectionEvent { get; set; }

        /// <summary>
        /// ギミック管理イベント
        /// 第一引数はギミックID
        /// 第二引数はギミック着火タイミング
        /// </summary>
        public Action<int, int> TutorialGimmickEvent { get; set; }

        /// <summary>
        /// スキルボタン押下
        /// 第一引数はスキル種別(G.Constants.Skill)
        /// </summary>
        public Action<int> PushSkillSelectButton { get; set; }

        /// <summary>
        /// 目標に到達
        /// </summary>
        public Action<TutorialPhase, int> OnReachDistination { get; set; }
        
        /// <summary>
        /// フェーズを変更
        /// </summary>
        public Action<TutorialPhase> OnChangePhase { get; set; }

        /// <summary>
        /// フェーズを開始
        /// </summary>
        public Action<TutorialPhase> OnStartPhase { get; set; }

        /// <summary>
        /// フェーズを終了(UIを戻したりすることもあるため)
        /// </summary>
        public Action<TutorialPhase> OnEndPhase { get; set; }

        /// <summary>
        /// 次のダイアログがある場合はイベントコールする
        /// </summary>
        public Action OnNextDialog { get; set; }

        /// <summary>
        /// ダイアログ入力待機状態か
        /// </summary>
        public Action<bool> OnDialogWaitInputState { get; set; }
    }
}
