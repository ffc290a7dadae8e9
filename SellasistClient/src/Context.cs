/*
 * Holds what one Sellasist connection needs: the shop address and key, the product field that
 * identifies items, order look-back and paging values, tax rates, description field names and the
 * invoice PDF field. Construction is its only logic: it rejects any platform but Sellasist, fills
 * fixed defaults and, when asked, replaces them from Settings key by key. api_url is computed on
 * every read, so a later change to shop_url shows there at once.
 */
using SOLVONIX_Broker;
using System;

namespace SellasistClient
{
    /// <summary>
    /// Connection settings for Sellasist. The constructor sets the defaults first; with
    /// fromSettings the stored settings override them.
    /// </summary>
    public class Context
    {
        /// <summary>
        /// Names equal the keys of GetSkuFields, so the stored IdFieldShop value maps onto them.
        /// </summary>
        public enum ProductIdField { Symbol, EAN, catalog_number }

        public enum ShippingTaxMode { custom, max, min, last }

        public StorePlatform storePlatform { get; set; }
        /// <summary>
        /// Shop address, e.g. https://konto.sellasist.pl; the API lives under /api/v1 below it.
        /// </summary>
        public string shop_url { get; set; }
        public string api_key { get; set; }
        public ProductIdField product_id_field { get; set; }
        public int orders_date_offset { get; set; }
        public int get_orders_metadata_limit { get; set; }
        public decimal default_item_tax_rate { get; set; }
        public ShippingTaxMode shippingTaxMode { get; set; }
        public decimal shipping_tax_rate { get; set; }
        public string datacell_description { get; set; }
        public string datacell_description_short { get; set; }
        public bool stock_mapping_suppliers { get; set; }
        /// <summary>
        /// Additional order field that receives the invoice PDF; null when not configured.
        /// </summary>
        public int? pdf_field_id { get; set; }

        public string api_url
        {
            // TrimEnd removes all trailing slashes, so a shop_url ending in one or more slashes
            // gives the same api_url as one without; a null shop_url yields just /api/v1.
            get { return shop_url?.TrimEnd('/') + "/api/v1"; }
        }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            // The check comes before any assignment, so a wrong platform throws before any field
            // is set.
            if (storePlatform != StorePlatform.Sellasist)
                throw new ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'Sellasist'");

            this.storePlatform = storePlatform;
            product_id_field = ProductIdField.Symbol;
            orders_date_offset = 30;
            get_orders_metadata_limit = 500;
            default_item_tax_rate = 23;
            shippingTaxMode = ShippingTaxMode.custom;
            shipping_tax_rate = 23;
            datacell_description = "description";
            datacell_description_short = "short_description";

            if (fromSettings)
            {
                // Address and key are set only in this branch, so without fromSettings both stay
                // null until a caller assigns them.
                shop_url = Settings.GetString("Sellasist_ShopUrl");
                api_key = Settings.GetString("Sellasist_ApiKey");
                product_id_field = Settings.GetEnum("IdFieldShop", ProductIdField.Symbol);
                shippingTaxMode = Settings.GetEnum("Sellasist_ShippingTaxMode", ShippingTaxMode.custom);
                // stock_mapping_suppliers has no default above, so it is false unless this read
                // sets it.
                stock_mapping_suppliers = Settings.GetBool("Sellasist_StockMappingSuppliers");
                // Empty or non-positive numbers keep the defaults above.
                if (Settings.GetInt("Sellasist_OrdersDateOffset") > 0)
                    orders_date_offset = Settings.GetInt("Sellasist_OrdersDateOffset");
                // Each integer is read twice, once to test and once to assign; a stored 0 or -5
                // keeps the 500 default, while 200 replaces it.
                if (Settings.GetInt("Sellasist_GetOrdersMetadataLimit") > 0)
                    get_orders_metadata_limit = Settings.GetInt("Sellasist_GetOrdersMetadataLimit");
                // Decimals are tested by their raw text being non-empty, not by value, so a stored
                // 0 passes and sets the rate to 0, unlike the integers above.
                if (!string.IsNullOrEmpty(Settings.GetString("Sellasist_DefaultItemTaxRate")))
                    default_item_tax_rate = Settings.GetDecimal("Sellasist_DefaultItemTaxRate");
                if (!string.IsNullOrEmpty(Settings.GetString("Sellasist_DefaultShippingTaxRate")))
                    shipping_tax_rate = Settings.GetDecimal("Sellasist_DefaultShippingTaxRate");
                if (!string.IsNullOrEmpty(Settings.GetString("Sellasist_DatacellDescription")))
                    datacell_description = Settings.GetString("Sellasist_DatacellDescription");
                if (!string.IsNullOrEmpty(Settings.GetString("Sellasist_DatacellDescriptionShort")))
                    datacell_description_short = Settings.GetString("Sellasist_DatacellDescriptionShort");
                if (Settings.GetInt("Sellasist_PdfFieldId") > 0)
                    pdf_field_id = Settings.GetInt("Sellasist_PdfFieldId");
            }
        }
    }
}
