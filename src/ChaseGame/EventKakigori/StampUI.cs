/*
 * Builds and animates a grid of stamp slots for the shaved-ice event. Setup chooses cell size and
 * column count from the currency's target border, creates one stamp per target, puts the stamps
 * already earned into their wait pose, and records the earned count as StartIndex. StartEffect
 * then plays the open animation, animates the newly gained stamps from StartIndex onward, closes,
 * and destroys every stamp so that Setup can be called again. The two waits inside it finish only
 * after InEffectFinish and OutEffectFinish are called.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventKakigori
{
    // かき氷イベントで共用しているスタンプUI
    public class StampUI : MonoBehaviour
    {
        // スタンプの配置設定
        private Dictionary<PATTERN, (float width, float height, int column)> StampPattern = new()
        {
            {PATTERN.TYPE_4, (138f, 168f, 4)},
            {PATTERN.TYPE_8, (90f, 120f, 4)},
            {PATTERN.TYPE_12, (90f, 120f, 6)},
            {PATTERN.TYPE_16, (64f, 78f, 8)},
            {PATTERN.TYPE_20, (48f, 64f, 10)},
        };

        // スタンプ生成に使用する
        [SerializeField] private GridLayoutGroup grid;
        // スタンプ生成場所
        [SerializeField] private Transform StampRoot;
        // スタンプのプレハブ
        [SerializeField] public GameObject StampObj;
        // スタンプを制御するリスト
        private List<Animator> StampList = new List<Animator>();
        /// <summary>
        /// Holds the created stamp objects in the same order as StampList, because both lists are
        /// appended together; StartEffect destroys these objects and then clears both lists.
        /// </summary>
        private List<GameObject> ObjList = new List<GameObject>();

        [SerializeField] private Image RewardImg;
        [SerializeField] private Image RewardGearImg;

        // ベース演出
        [SerializeField] private Animator BaseAnim;

        // チェイン数
        private int StartIndex = 0;

        internal void Setup(Sprite reward, NormaCurrency currency)
        {
            // With no reward sprite the gear image takes the reward image's place; otherwise the
            // sprite is shown and the gear image is hidden.
            if (reward == null)
            {
                RewardImg.enabled = false;
                RewardGearImg.enabled = true;
            }
            else
            {
                RewardImg.sprite = reward;
                RewardImg.enabled = true;
                RewardGearImg.enabled = false;
            }

            // レイアウト設定
            var pattern = currency.TargetBorder switch
            {
                4 => PATTERN.TYPE_4,
                8 => PATTERN.TYPE_8,
                12 => PATTERN.TYPE_12,
                16 => PATTERN.TYPE_16,
                _ => PATTERN.TYPE_20
            };
            // Only borders of exactly 4, 8, 12 or 16 have their own layout. Any other value, such
            // as 10 or 20, uses TYPE_20: 48×64 cells in 10 columns.
            grid.cellSize = new Vector2(StampPattern[pattern].width, StampPattern[pattern].height);
            grid.constraintCount = StampPattern[pattern].column;

            for (var i = 0; i < currency.TargetBorder; i++)
            {
                // スタンプ作成
                var obj = Instantiate(StampObj, StampRoot);
                Animator anim = obj.GetComponentInChildren<Animator>();
                if (obj != null && anim != null)
                {
                    ObjList.Add(obj);
                    StampList.Add(anim);
                    // Stamps with an index below TargetCount are already earned. With TargetCount
                    // 3, stamps 0 to 2 go straight to the wait animation and stamps 3 onward stay
                    // blank.
                    if (currency.TargetCount > i)
                    {
                        // 打ち込み済みのスタンプ演出
                        anim.Play("kakigori_item_wait", 0);
                    }
                }
            }

            // This is the first slot not yet earned, and StartEffect animates the gained stamps
            // starting here.
            StartIndex = currency.TargetCount;
        }

        internal IEnumerator StartEffect(int get)
        {
            // Both flags are cleared before each run so that a completion left over from the
            // previous run cannot end the waits early.
            IsInComplete = false;
            IsOutComplete = false;
            BaseAnim.SetTrigger("in");
            CallOpenSE();
            yield return new WaitUntil(() => IsInComplete);

            yield return new WaitForSeconds(0.8f);
            var wait = 0.3f;
            var rate = 0.6f;
            for (var i = 0; i < get; i++)
            {
                // Gained stamps follow the earned ones: with StartIndex 3 and get 2, slots 3 and 4
                // animate.
                StampList[StartIndex + i].SetTrigger("in");
                CallGetCurrencySE();
                // Wait is multiplied before it is used, so the delays shrink geometrically: 0.18s,
                // 0.108s, 0.0648s and so on. The whole run of gained stamps therefore stays under
                // 0.45s.
                yield return new WaitForSeconds(wait *= rate);
            }

            yield return new WaitForSeconds(2f);

            BaseAnim.SetTrigger("out");
            CallCloseSE();

            yield return new WaitUntil(() => IsOutComplete);

            // Once the close animation reports completion, every stamp is destroyed and the index
            // is reset, which leaves the grid empty for the next Setup.
            foreach(var obj in ObjList)
            {
                Destroy(obj);
            }
            StampList.Clear();
            ObjList.Clear();
            StartIndex = 0;
        }

        // スタンプ演出終了時に呼ぶ
        public void InEffectFinish()
        {
            IsInComplete = true;
        }

        // スタンプ演出終了時に呼ぶ
        public void OutEffectFinish()
        {
            IsOutComplete = true;
        }

        private bool IsInComplete = false;
        private bool IsOutComplete = false;

        // UIを開く時のSE
        private void CallOpenSE()
        {
            UJKAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }

        // 開いているUIが閉じるときのSE
        private void CallCloseSE()
        {
            UJKAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }

        // かき氷取得時のSE
        public void CallGetCurrencySE()
        {
            UJKAudio.PlaySfx("SFX_SYS_BONUS3");
        }

        // 画像レイアウトパターン
        private enum PATTERN
        {
            TYPE_4,
            TYPE_8,
            TYPE_12,
            TYPE_16,
            TYPE_20,
        }
    }
}
