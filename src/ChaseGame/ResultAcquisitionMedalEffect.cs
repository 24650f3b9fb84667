/*
 * Plays the earned-medal sequence page by page. Show activates the dialog and splits the medals
 * into pages that fit the content height. For each page it spawns one plate per medal with its
 * in-animation, sound and OnShow event. It then waits for a timeout, decide input or touch before
 * animating the page out and destroying it. m_displayed holds the current page's plates between
 * these steps, and Close destroys whatever is left in it. Awake starts the dialog hidden with
 * touch disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Katana;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ChaseGame
{
    /// 獲得メダルエフェクトクラス
    [DisallowMultipleComponent]
    public class ResultAcquisitionMedalEffect : MonoBehaviour {
        /// 獲得メダルの表示
        [SerializeField, Header("表示内容")] GameObject m_prefab;
        /// 獲得メダルの表示領域
        [SerializeField, Header("表示領域")] RectTransform m_content;
        /// タッチでスクロールを送るための領域
        [SerializeField] private ButtonTrigger m_touchTrigger;

        /// メダルを表示したときのイベント．
        public event Action<MedalDataParam> OnShow;

        /// アイコン管理者
        public IRewardIconPool IconPool { get; set; }

        /// 獲得メダルを表示する．
        /// @param rewards 獲得メダル．
        [PublicAPI]
        public IEnumerator Show(IEnumerable<MedalDataParam> rewards)
        {
            // ダイアログの作成
            VisibleSupport.Activate(gameObject);

            yield return null;

            // 開始時にダイアログを 1 Fだけ静止する

            // リストを再構成する．
            Rect shape = m_content.rect;
            // Medals per page: a 500-unit tall area with a stride of 120 holds 4. The page count
            // below rounds up, so 10 medals make pages of 4, 4 and 2. An empty reward list makes
            // zero pages, so Show ends after its first frame.
            int count = Mathf.FloorToInt(shape.height / m_stride);

            // Each medal is paired with its position in the whole list, which decides its slot on
            // the page and whether it is that page's last item.
            var elements = rewards.Select((e, s) => (s, e)).ToList();
            int cartonCount = elements.Count % count != 0 ? elements.Count / count + 1 : elements.Count / count;

            for (int i = 0; i < cartonCount; ++i)
            {
                int start = count * i;
                // This is the index of the last slot on a full page. On a shorter final page no
                // medal reaches it, so the appear interval also follows that page's last medal.
                int stop = start + count - 1;

                // 獲得したmedalの表示分ループを回す
                foreach (var element in elements.Skip(start).Take(count))
                {
                    var index = element.Item1;
                    var reward = element.Item2;

                    // 表示用プレハブの作成
                    GameObject instance = Instantiate(m_prefab, m_content);

                    // 表示の作成
                    if (instance.GetComponent<MedalPlate>() is var plate && (bool) plate)
                    {
                        plate.MedalData = reward;
                        plate.Icon = IconPool?.Get(reward);
                    }

                    // 表示領域内に配置するときの初期位置算出
                    if (instance.GetComponent<RectTransform>() is var rect && rect != null)
                    {
                        // Slots fill from the top down: index 5 with 4 per page is slot 1, so in a
                        // 500 tall area it sits at 500 - 2 × 120 = 260.
                        float v = shape.height - (index % count + 1) * m_stride;
                        rect.SetVerticalLocalPosition(v);
                        rect.SetHorizontalLocalPosition(0.0f);
                    }

                    Animator animator = instance.GetComponent<Animator>();

                    // 表示領域に残す
                    m_displayed.Add(
                        new Element { Instance = instance, Animator = animator });

                    if (animator)
                    {
                        // 表示状態へ
                        animator.Play("get_medal_in");

                        // なぜか`get_medal_in`になるのでFrame指定する
                        yield return null;

                        // Waits out the in state before the sound so it plays once the medal has
                        // landed.
                        while (animator.GetCurrentAnimatorStateInfo(0).IsName("get_medal_in"))
                        {
                            yield return null;
                        }

                        // 獲得音を再生
                        OBLAZAAudio.PlaySfx("SFX_SYS_BONUS1");
                    }

                    // Raised for every medal, whether or not its plate has an Animator.
                    OnShow?.Invoke(reward);

                    // 次のインスタンスを生成するまで時間をあける
                    if (index != stop)
                        yield return new WaitForSeconds(m_appearInterval);
                }

                // 1画面分の表示

                // スキップ可能に
                UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, true);

                // The touch trigger is enabled only while a page is held on screen. It is switched
                // off again, together with the STAFF_MESS output, once the wait ends.
                if( m_touchTrigger ) {
                    m_touchTrigger.Interactable = true;
                }

                // 表示時間経過、もしくはタッチでスキップ
                yield return new WaitWithCondition(
                    m_showDuration,
                    () => {

                	    if(UJKIO.IsDecideTrigger())
                	    {
                	        return true;
                	    }

                        if( m_touchTrigger && m_touchTrigger.IsTriggered ) {
                            return true;
                        }

                        return false;
                    }
                );
                UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, false);

                if( m_touchTrigger ) {
                    m_touchTrigger.Interactable = false;
                }

                // 次ページへ繰り出すためのアニメーション開始
                foreach (var e in m_displayed)
                {
                    // Plates without an Animator are skipped here. The wait below treats them as
                    // already idle, so they do not hold up the page change.
                    if (e.Animator is var animator && animator)
                    {
                        animator.Play("get_medal_out");
                    }
                }

                // 全体のアニメーションが待機状態に戻るまで続行
                yield return new WaitUntil(
                    () => m_displayed.All(
                        e => !e.Animator || e.Animator.GetCurrentAnimatorStateInfo(0).IsName("get_medal_idle")));

                // 表示要素の破棄．
                m_displayed.RemoveAll(
                    e =>
                    {
                        // Returning true for every element destroys each plate and empties
                        // m_displayed in one pass.
                        Destroy(e.Instance);
                        return true;
                    }
                );
            }
        }

        /// リソースを解放
        public void Close()
        {
            VisibleSupport.Deactivate(gameObject);

            m_displayed.RemoveAll(
                e =>
                {
                    Destroy(e.Instance);
                    return true;
                }
            );
        }

        private void Awake() {
            VisibleSupport.Deactivate(gameObject);
            if (m_touchTrigger) {
                m_touchTrigger.Interactable = false;
            }
        }

        /// 表示要素の縦幅
        [SerializeField, Header("表示要素の縦幅")] float m_stride = 120.0f;

        /// 表示要素の投入間隔
        [SerializeField, Header("メダル表示インターバル [秒]")] float m_appearInterval = 0.5f;

        /// 表示要素の表示時間
        [SerializeField, Header("ページ表示インターバル [秒]")] float m_showDuration = 1f;

        /// <summary>
        /// Plates of the page now shown. The list fills as each medal appears and empties when the
        /// page is torn down or Close is called.
        /// </summary>
        readonly List<Element> m_displayed = new List<Element>();

        /// 表示要素
        class Element {
            public GameObject Instance { get; set; }
            public Animator Animator { get; set; }
        }
    }
}
