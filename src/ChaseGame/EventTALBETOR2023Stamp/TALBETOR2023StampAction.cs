/*
 * Drives the stamp card for the stamp event. Setup stores the listener and the shared currency and
 * fills the reward images with pooled icons. Ready stamps every slot already earned. StartAction
 * subscribes to currency changes before invoking the listener's Stamp callback, so each later
 * change of the count stamps the newest slot until Finish unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTALBETOR2023Stamp
{
    public class TALBETOR2023StampAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        // 共通イベント知らせる口
        private TALBETOR2023EventListener EventListener;
        // 進捗件数
        private TALBETOR2023EventCurrency Currency;
        // 景品表示
        [SerializeField] private List<Image> rewardImages;
        // 進捗状況表示
        [SerializeField] private TALBETOR2023StampCardUI StampCard;

        // 準備
        internal void Setup(TALBETOR2023EventListener eventListener, ItemIconPool iconPool, List<string> targets, TALBETOR2023EventCurrency currency)
        {
            this.EventListener = eventListener;
            this.Currency = currency;
            
            // Only as many images are filled as both lists allow; any extra targets or extra
            // images are left untouched.
            for (var i = 0; i < targets.Count && i < rewardImages.Count; i++)
            {
                var image = rewardImages[i];
                var iconId = targets[i];
                image.sprite = iconPool.Rent(iconId);
            }
        }

        // 演出前の必要設定
        internal void Ready()
        {
            // スタンプカード
            // 各進捗地点までの演出しておく
            for (var i = 0; i < Currency.Count; i++)
            {
                StampCard.Stamp(i);
            }
        }

        internal void StartAction()
        {
            IsActive = true;

            // The subscription comes before the listener is invoked, so a count change caused by
            // that callback still reaches the card.
            Currency.ChangeValue += Stamp;

            EventListener.Stamp();
        }

        internal void Finish()
        {
            Currency.ChangeValue -= Stamp;
            
            IsActive = false;
        }

        // 個数再取得で画面更新
        private void Stamp(TALBETOR2023EventCurrency currency)
        {
            // The newest slot is the count minus one: a count going from 3 to 4 stamps index 3.
            StampCard.Stamp(currency.Count - 1);
            CallStampSE();
        }

        // フラグ取得時のSE
        private void CallStampSE()
        {
            UJKAudio.PlaySfx("SFX_SYS_BONUS3");
        }
    }
}
