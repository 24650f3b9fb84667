/*
 * Shows a list of medals inside the ScrollRect on the same object. Assigning Contents destroys
 * every plate spawned so far and instantiates one prefab copy per medal under the scroll content.
 * Add appends a single medal and its plate. Each plate that carries a MedalPlate gets its medal
 * data and an icon from IconPool, so IconPool has to be set before plates are built or their icons
 * stay null. Scrollbar and FocusPosition read or move the vertical scroll, falling back to null or
 * 0 when no ScrollRect is found.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// 獲得したメダル一覧
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    [DisallowMultipleComponent]
    public class ResultAcquisitionMedalListView : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_medalPlatePrefab;

        /// <summary>
        /// Tracks every plate instantiated by Contents or Add, so the next Contents assignment can
        /// destroy them all.
        /// </summary>
        private readonly List<GameObject> m_displayed = new List<GameObject>();

        /// <summary>
        /// Private copy of the assigned medals; null means no contents, which the getter turns into
        /// an empty sequence.
        /// </summary>
        private List<MedalDataParam> m_contents;

        private ScrollRect _scroll;

        public IRewardIconPool IconPool { get; set; }

        /// <summary>
        /// コンテンツの取得＆設定
        /// 指定された項目数だけ、UI上にプレファブ複製を生成する
        /// </summary>
        public IEnumerable<MedalDataParam> Contents
        {
            get => this.m_contents ?? Enumerable.Empty<MedalDataParam>();
            set
            {
                // 表示に必要な情報が揃っていない
                if (!m_medalPlatePrefab)
                {
                    // Returning early here leaves both the existing plates and m_contents
                    // untouched.
                    return;
                }

                var scroll = this.Scroll;
                if(scroll == null)
                {
                    return;
                }

                if(scroll.content == null)
                {
                    return;
                }

                // 既存の表示は全部破棄
                m_displayed.RemoveAll(e =>
                {
                    // Each plate is destroyed and the predicate returns true, so the tracking list
                    // is emptied in the same pass.
                    GameObject.Destroy(e);
                    return true;
                });

                // 新規作成
                if (value is object)
                {
                    // ToList snapshots the sequence, so later changes to the caller's collection
                    // do not alter m_contents.
                    this.m_contents = value.ToList();

                    foreach (var item in this.m_contents)
                    {
                        var ui = GameObject.Instantiate(m_medalPlatePrefab, scroll.content);
                        m_displayed.Add(ui);

                        var plate = ui.GetComponent<MedalPlate>();
                        if(plate)
                        {
                            plate.MedalData = item;
                            // Icon is null when IconPool is unset or the pool has no loaded sprite
                            // for this medal.
                            plate.Icon = this.IconPool?.Get(item);
                        }
                    }
                }
                else
                {
                    // Assigning null still clears the old plates, and Contents then reports an
                    // empty sequence.
                    this.m_contents = null;
                }
            }
        }

        /// <summary>
        /// メダルを追加
        /// </summary>
        public bool Add(MedalDataParam medal)
        {
            var scroll = this.Scroll;
            if (scroll == null)
            {
                return false;
            }

            // The list is created lazily, so Add works even if Contents was never assigned.
            if (this.m_contents is null)
            {
                this.m_contents = new List<MedalDataParam>();
            }

            this.m_contents.Add(medal);

            // プレファブ生成
            var ui = GameObject.Instantiate(m_medalPlatePrefab, scroll.content);
            m_displayed.Add(ui);
            var plate = ui.GetComponent<MedalPlate>();
            if (plate)
            {
                plate.MedalData = medal;
                plate.Icon = this.IconPool?.Get(medal);
            }

            // Returns false only when no ScrollRect is found; a plate without a MedalPlate still
            // counts as added.
            return true;
        }

        /// <summary>
        /// プレファブを複製したもの
        /// </summary>
        public IEnumerable<GameObject> Displayed => this.m_displayed;

        /// <summary>
        /// スクロールビューに付帯する、スクロールハンドル
        /// </summary>
        public Scrollbar Scrollbar
        {
            get
            {
                var scroll = this.Scroll;
                if (scroll)
                {
                    return scroll.verticalScrollbar;
                }

                return null;
            }
        }

        /// <summary>
        /// スクロール位置
        /// </summary>
        public float FocusPosition
        {
            // ScrollRect's normalized vertical position, where 1 is the top and 0 the bottom of
            // the scroll range.
            get => ((this.Scroll) ? this.Scroll.verticalNormalizedPosition : 0.0f);
            set
            {
                if (this.Scroll)
                {
                    this.Scroll.verticalNormalizedPosition = value;
                }
            }
        }

        private ScrollRect Scroll
        {
            get
            {
                // Caches the lookup; RequireComponent ensures a ScrollRect is added alongside this
                // component.
                if(this._scroll == null)
                {
                    this._scroll = this.GetComponent<ScrollRect>();
                }

                return this._scroll;
            }
        }
    }
}
