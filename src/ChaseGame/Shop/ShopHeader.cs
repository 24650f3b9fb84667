/*
 * Manages the shop's tab header buttons. Start wires each button's click to SetSelectHeader.
 * SetInteractableHeader, given a ShopItemManager, disables tabs with no lineup and silently
 * selects the first tab that has one, falling back to DRESS. SetSelectHeader drives each header's
 * Animator triggers and ignores requests while a dialog is open or for 0.35 seconds after a
 * change, a lock set by COHeadrWait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Shop
{
    public class ShopHeader : MonoBehaviour
    {
        [global::System.Serializable]
        private struct Header
        {
            public ShopConstants.SelectMenu mode;
            public Animator animator;
            public Button button;
    
            private Header(ShopConstants.SelectMenu mode, Animator animator, Button button)
            {
                this.mode = mode;
                this.animator = animator;
                this.button = button;
            }
        }
    
        [SerializeField] private List<Header> headers;
        public ShopConstants.SelectMenu selectHeader { get; private set; }
    
        /// <summary>
        /// True for 0.35 seconds after a header change; requests arriving then are dropped.
        /// </summary>
        bool isChangWait = false;
        /// <summary>
        /// Set by other code while a dialog is open; header changes are ignored meanwhile.
        /// </summary>
        public bool isDialog { private get; set; } = false;
        void Update()
        {

        }
        private void Start()
        {
            foreach (var header in headers)
            {
                // The foreach variable is a fresh copy each iteration, so each listener passes its
                // own header's mode.
                header.button.onClick.AddListener(() =>
                {
                    SetSelectHeader(header.mode);
                });
            }
        }
    
        /// <summary>ショップヘッダーのボタンを一括管理する</summary>
        /// <param name="manager"></param>
        /// <returns>現在選択されているヘッダー</returns>
        public ShopConstants.SelectMenu SetInteractableHeader(ShopItemManager manager)
        {
            foreach (var header in headers)
            {
                // ヘッダーに商品が登録されている場合
                if (manager.GetShopLineup(header.mode)?.Count > 0)
                {
                    // そのヘッダーが最初の一つだった場合、そのヘッダーを選択状態にする
                    if (selectHeader == ShopConstants.SelectMenu.NONE)
                    {
                        // selectHeader is set before SetSelectHeader runs, so it stays set even if
                        // that call returns early because of the wait lock or a dialog. Since it
                        // is no longer NONE, a later call keeps this choice.
                        selectHeader = header.mode;
                        // ヘッダーのアニメーションをいい感じにする
                        SetSelectHeader(selectHeader, true);
                    }
                }
                else
                {
                    // 商品が登録されていないヘッダーを触れないようにする
                    header.button.interactable = false;
                    header.animator?.SetTrigger("Disabled");
                }
            }
            
            // Reached when no header has any items; DRESS is then shown as selected, even though
            // its button was disabled above.
            if (selectHeader == ShopConstants.SelectMenu.NONE)
            {
                selectHeader = ShopConstants.SelectMenu.DRESS;

                // 未選択の場合はドレスを強制的に選ぶ

                foreach (var header in headers)
                {
                    if (header.mode == selectHeader)
                    {
                        header.animator?.ResetTrigger("Disabled");
                        header.animator?.SetTrigger("Selected");
                        break;
                    }
                }
            }
            return selectHeader;
        }
        private void SetSelectHeader(ShopConstants.SelectMenu selectMode, bool isSilent = false)
        {
            // A blocked request leaves selectHeader and every animator as they were.
            if (isChangWait || isDialog)
            {
                return;
            }
    
            // The lock starts before switching, so a second click within 0.35 seconds is dropped.
            StartCoroutine(COHeadrWait());

            foreach (var header in headers)
            {
                // すでにセットできない状態になっていたら処理しない
                if (!header.button.interactable)
                {
                    header.animator?.SetTrigger("Disabled");
                }
                else if (header.mode == selectMode)
                {
                    header.animator?.ResetTrigger("Normal");
                    header.animator?.SetTrigger("Pressed");
                    if (!isSilent)
                    {
                        // The input sound plays only for clicks; automatic selection passes
                        // isSilent.
                        UJKAudio.PlaySfx("SFX_SYS_INPUT2");
                    }
                }
                else
                {
                    header.animator?.ResetTrigger("Pressed");
                    header.animator?.SetTrigger("Normal");
                }
            }
            selectHeader = selectMode;
        }

        IEnumerator COHeadrWait()
        {
            isChangWait = true;

            // WaitForSeconds counts scaled time, so a timeScale of 0 holds the lock.
            yield return new WaitForSeconds(0.35f);
            
            isChangWait = false;
        }
        private void OnDestroy()
        {            
        }
    }
}
