/*
 * Switches which shop menu is shown. Each menu whose mode matches the selection is reset, slid in,
 * and started with the lineup fetched from shopItemManager. Every other menu is reset and slid
 * out. SetShopItemManager must be called before SetMenus, because the lineup is fetched through
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Shop
{
    /// <summary>
    /// 複数のメニューを受け持つメニュー
    /// </summary>
    public class ShopMenus : MonoBehaviour
    {
        [Serializable]
        struct Menu
        {
            public ShopConstants.SelectMenu mode;
            public ShopMenuBase shopMenu;
        }

        private ShopItemManager shopItemManager;
        [SerializeField] private List<Menu> shopMenus;

        public ShopMenuBase currentShopMenu { get; private set; }

        private void Start()
        {
            foreach (var menu in shopMenus)
            {
                // All menus start slid out until SetMenus picks one.
                menu.shopMenu.SetAnim(false);
            }
        }

        public void SetShopItemManager(ShopItemManager manager)
        {
            shopItemManager = manager;
        }

        // メニューの切り替え
        public IEnumerator SetMenus(ShopConstants.SelectMenu selectMode)
        {
            foreach (var menu in shopMenus)
            {
                if (menu.mode == selectMode)
                {
                    // ボタンが消えずに切り替わった時に文字が逆転する事があるため、メニュー切り替えの際全てでチェックを行う
                    menu.shopMenu.ResetcurrentSelectItem();
                    menu.shopMenu.SetAnim(true);
                    // The loop waits for StartMenu to finish, so currentShopMenu is set, and the
                    // menus after it are slid out, only once it completes.
                    yield return menu.shopMenu.StartMenu(shopItemManager.GetShopLineup(menu.mode));

                    currentShopMenu = menu.shopMenu;
                }
                else
                {
                    // 上記を行ったため演出効果で消える前に文字が変わる事を避ける
                    menu.shopMenu.ResetcurrentSelectItem();
                    menu.shopMenu.SetAnim(false);
                }
            }
        }
    }
}
