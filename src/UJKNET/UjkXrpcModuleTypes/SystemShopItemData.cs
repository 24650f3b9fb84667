using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    // The shop lineup: itemId[i] sells for price[i], item_stock[i] at most; the new_* lists are the new arrivals until new_expire_date.
    public class SystemShopItemData
    {
        public List<string> itemId;
        public List<int> price;
        public List<int> item_stock;
        public List<string> new_item_id;
        public List<int> new_price;
        public List<int> new_item_stock;
        public string new_expire_date;
    }
}
