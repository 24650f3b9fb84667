/*
 * A shop product as a value type: its identity (id, name, price), stock, display sprites, sold-out
 * and new flags, and which role and characters it is for. Every field except isSoldout is set only
 * by the constructor. Equals treats two items as the same product by id, price and name.
 * ShopItemInfo keeps one of these per list cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = System.Object;

namespace ChaseGame.Shop
{
    public struct ItemInfo
    {
        public string id { get; private set; }
        public int price { get; private set; }
        public string name { get; private set; }
        public string explanation { get; private set; }
        public int stock { get; private set; }
        public Sprite sprite { get; private set; }
        public bool isSoldout { get; set; }
        public bool isNew { get; private set; }
        public CharaEquipRole role { get; private set; }
        public List<int> characterIdList { get; private set; }
        public Sprite charaIcon { get; private set; }
        

        public ItemInfo(string id, int price, string name, int stock, bool isSoldout = false, bool isNew = false, string explanation = null, Sprite sprite = null, CharaEquipRole role = CharaEquipRole.PLAYER, List<int> charaId = null, Sprite dressupIcon = null)
        {
            // With no character list given, the item gets a one-element list holding 0. A default
            // ItemInfo(), as ShopItemInfo.ResetItemInfo creates, skips this constructor, so its
            // characterIdList stays null.
            if (charaId == null)
            {
                charaId = new List<int>();
                charaId.Add(0);
            }
            
            this.id = id;
            this.price = price;
            this.name = name;
            this.explanation = explanation;
            this.stock = stock;
            this.sprite = sprite;
            this.isSoldout = isSoldout;
            this.isNew = isNew;
            this.role = role;
            this.characterIdList = charaId;
            this.charaIcon = dressupIcon;
        }

        /// <summary>
        /// ItemInfo is a struct, so this changes only the copy it is called on; a value read out of
        /// a List must be stored back to keep the change.
        /// </summary>
        public void SetIsSoldout(bool flag)
        {
            isSoldout = flag;
        }

        /// <summary>
        /// Only id, price and name are compared; stock, flags and sprites are ignored. This is an
        /// overload, separate from object.Equals, so it is picked only when the argument is typed
        /// ItemInfo.
        /// </summary>
        public bool Equals(ItemInfo item)
        {
            if (this.id == item.id &&
                this.price == item.price &&
                this.name == item.name)
            {
                return true;
            }

            return false;
        }
    }
}
