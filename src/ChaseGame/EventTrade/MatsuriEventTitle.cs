/*
 * Specializes the base title presentation for the festival event by overriding the two title-end
 * voice hooks: W_MATSURI1 plays for the first trade type and W_MATSURI2 for the second.
 */
using UnityEngine;

namespace ChaseGame.EventTrade
{
    /// <summary>
    /// 祭イベント タイトルとシナリオ演出処理
    /// </summary>
    public class MatsuriEventTitle : WeddingEventTitle
    {
        /// <summary>
        /// 第1タイプ(騎係チャレンジ)タイトル表示演出終了時のボイス再生
        /// </summary>
        public override void CallTradeTitleFirstVoice()
        {
            UJKAudio.PlaySysVox("W_MATSURI1");
        }

        /// <summary>
        /// 第2タイプ(総合チャレンジ)タイトル表示演出終了時のボイス再生
        /// </summary>
        public override void CallTradeTitleSecondVoice()
        {
            UJKAudio.PlaySysVox("W_MATSURI2");
        }
    }
}
