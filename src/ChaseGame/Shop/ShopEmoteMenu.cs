/*
 * Handles the emote shop, which changes how items are selected. Each selection starts a 1.5 second
 * timer. While the timer runs, clicking the already selected emote does not reselect it; once it
 * ends, the same emote can be selected again, which replays the select state and sets the pushed
 * flag. A purchase marks the emote's numeric id as owned, records a receipt and rebuilds the entry
 * as sold out.
 */
using System.Collections;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;

namespace ChaseGame.Shop
{
    /// <summary>
    /// エモートショップの挙動
    /// </summary>
    public class ShopEmoteMenu : ShopMenuBase
    {
        private UserPossessionData possession;
        /// <summary>
        /// Handle of the running IntervalTimer; null means no interval is active.
        /// </summary>
        Coroutine coInterval;
        /// <summary>
        /// Length in seconds of the selection interval.
        /// </summary>
        float intervalTime = 1.5f;

        private void Start()
        {
            possession = XrpcDataManager.Instance.PossessionData;
        }

        // エモートを選んだ時に表示する部分
        public override void SetSelectItem(int index)
        {
            ItemInfo data = itemLineup[index];
            // Sold-out items and clicks while a dialog is shown are ignored. isPushed is cleared
            // first, so only a new selection below sets it.
            if (data.isSoldout || isShowDialog) { return; }
            isPushed = false;//ボタン表示を切り替えた時にCHECKダイアログが開くのを防ぐためのフラグ
            foreach (var item in itemInfos)
            {
                if (item.Equal(data))
                {
                    // A different emote is selected at once; the same emote is selected again only
                    // after the timer has cleared coInterval.
                    if (coInterval == null || !currentSelectItem.Equals(data))
                    {
                        coInterval = StartCoroutine(IntervalTimer());
                        UJKAudio.PlaySfx("SFX_SYS_CURSOR1");

                        StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.SELECT));
                        currentSelectItem = data;
                        ResetSelectItemTextSize();
                        TextMeshProUtility.SetTextAdjust(selectItem, data.name, selectItemSizeX);
                        isPushed = true; 
                    }
                }
                else
                {
                    if (item.isActive)
                    {
                        StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.ABLE));
                    }
                    else
                    {
                        StartCoroutine(item.SetSelectableItem(ShopConstants.SelectableState.UNABLE));
                    }
                }
            }
        }

        /// <summary>
        /// エモート表示間隔調整
        /// </summary>
        private IEnumerator IntervalTimer()
        {
            yield return new WaitForSeconds(intervalTime);
            // Clearing the handle is what lets the same emote be selected again.
            coInterval = null;
        }

        /// <summary>
        /// エモートの所有データを変更
        /// </summary>
        /// <returns></returns>
        public override bool SetSoldOut()
        {
            //エモートの所有データを変更
            int index = itemLineup.IndexOf(currentSelectItem);
            if (index < 0) return false;
            possession.SetEmotePossession(ChangeToIntId(itemLineup[index].id));
            possession.AddShopReceipt(itemLineup[index].id);
            itemLineup[index] = new ItemInfo(
                itemLineup[index].id,
                itemLineup[index].price,
                itemLineup[index].name,
                itemLineup[index].stock,
                true,
                itemLineup[index].isNew,
                itemLineup[index].explanation,
                itemLineup[index].sprite,
                itemLineup[index].role,
                itemLineup[index].characterIdList,
                itemLineup[index].charaIcon
                );
            currentSelectItem = itemLineup[index];
            UpdateLineup();
            return true;
        }

    }
}
