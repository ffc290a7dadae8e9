using SOLVONIX_Broker;
using System;

namespace IAIHTTP
{
    /// <summary>
    /// Connection settings of the IAI shop: gate address, API user, stock and the advanced
    /// settings (order source filter, stock update mode). Without fromSettings the values stay
    /// empty.
    /// </summary>
    public class Context
    {
        public enum StockUpdateModes
        {
            ByQuantity = 0,
            ByDocuments
        }

        public enum SkuFields
        {
            SKU = 0,
            SizeCodeExternal
        }

        public string shop_url { get; set; }
        public string user_name { get; set; }
        public string password { get; set; }
        public int stock_id { get; set; }
        /// <summary>
        /// Auction service names (e.g. "allegro, ebay") the order list is limited to; empty means
        /// every source.
        /// </summary>
        public string order_source_filter { get; set; }
        public StockUpdateModes stock_update_mode { get; set; }
        public SkuFields sku_field { get; set; }
        public StorePlatform storePlatform { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            if (storePlatform != StorePlatform.IAI)
                throw new ArgumentException(String.Format("Próba użycia platformy '{0:F}' z platformą '{1:F}'", storePlatform, StorePlatform.IAI));
            this.storePlatform = storePlatform;
            stock_update_mode = StockUpdateModes.ByQuantity;
            sku_field = SkuFields.SKU;
            if (fromSettings)
            {
                shop_url = Settings.GetString("IAI_ShopUrl");
                user_name = Settings.GetString("IAI_UserName");
                password = Settings.GetString("IAI_Password");
                stock_id = Settings.GetInt("IAI_StockId");
                order_source_filter = PairId("IAI_OrderSourceFilter");
                StockUpdateModes mode;
                if (Enum.TryParse(PairId("IAI_StockUpdateMode"), true, out mode)) stock_update_mode = mode;
                sku_field = Settings.GetEnum("IdFieldShop", SkuFields.SKU);
            }
        }

        /// <summary>
        /// The advanced settings are IdNamePair values, stored as {"id":..,"name":..}; their id
        /// is the value (plain text is taken as it is).
        /// </summary>
        static string PairId(string key)
        {
            var value = Settings.GetString(key);
            return value != null && value.TrimStart().StartsWith("{") ? IdNamePair.Parse(value)?.id : value;
        }
    }
}
