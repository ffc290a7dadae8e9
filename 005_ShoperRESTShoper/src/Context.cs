/*
 * Builds the Shoper connection settings in two passes: the constructor rejects any platform but
 * Shoper, fills in defaults, and with fromSettings overwrites them from the stored keys. Some keys
 * replace a default only when they hold a usable value (a positive number or a non-empty string).
 * The others are copied as read, so an unset key leaves a null string, zero or false. A Context
 * made with fromSettings = false keeps only the defaults and leaves the URL and credentials null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Settings = SOLVONIX_Broker.Settings;

namespace ShoperREST
{
    /// <summary>
    /// Shoper connection and behaviour settings: defaults first, then, with fromSettings, the
    /// stored settings. The shop base URL (ShoperUrl) is also the base of every API call.
    /// </summary>
    public class Context
    {
        public enum ProductIdField { SKU, EAN }
        public enum AttributesMode { TEXT, AVAL }

        /// <summary>
        /// Maps a broker availability id (IdNamePair.id) to a Shoper warehouse id.
        /// </summary>
        public class AdditionalWarehousesConfiguration
        {
            /// <summary>
            /// The setter is public, so deserialized or assigned configuration may replace this
            /// with null.
            /// </summary>
            public Dictionary<string, int> warehouse_mapping { get; set; } = new Dictionary<string, int>();

            public bool Ready()
            {
                // Returns false both for a null mapping and for an empty one, so callers can use
                // it as the single check before any warehouse lookup.
                return warehouse_mapping != null && warehouse_mapping.Any();
            }
        }

        public string endpointUrl { get; set; }
        public string api_user { get; set; }
        public string api_password { get; set; }
        public int request_rate_msec { get; set; }
        public ProductIdField productIdField { get; set; }
        public int ProductStatus_Inactive { get; set; }
        /// <summary>
        /// The constructor never assigns this, so it stays null until a caller sets it.
        /// </summary>
        public AdditionalWarehousesConfiguration additionalWarehousesConfiguration { get; set; }
        public string default_lang { get; set; }
        public int page_codes_size { get; set; }
        public string want_invoice_field { get; set; }
        public AttributesMode attributes_mode { get; set; }
        public int default_attribute_group_id { get; set; }
        public string default_attribute_group_name { get; set; }
        public bool order_marker_storage_internal { get; set; }
        public bool enable_allegro_payments { get; set; }
        public string expiry_date_attribute { get; set; }
        public bool immune_promo_price { get; set; }
        public bool recalculate_variant_prices { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            // Checked before any field is set, so a wrong platform never yields a half-filled
            // Context.
            if (storePlatform != StorePlatform.Shoper)
                throw new ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'Shoper'");

            // Defaults come first so they stand when fromSettings is false and when a guarded key
            // below is unset.
            productIdField = ProductIdField.SKU;
            attributes_mode = AttributesMode.TEXT;
            default_lang = "pl_PL";
            page_codes_size = 50;
            request_rate_msec = 500; // 120 zapytań na minutę
            default_attribute_group_name = "Atrybuty";

            if (fromSettings)
            {
                endpointUrl = Settings.GetString("ShoperUrl");
                api_user = Settings.GetString("ShoperUser");
                api_password = Settings.GetString("ShoperPassword");
                ProductStatus_Inactive = Settings.GetInt("ShoperProductStatus_Inactive");
                productIdField = Settings.GetEnum("IdFieldShop", ProductIdField.SKU);

                // ShoperRequestRate is given in requests per minute; 0 (unset) keeps the default.
                int rate = Settings.GetInt("ShoperRequestRate");
                // Worked values: 120 per minute gives 60000 / 120 = 500 ms. 7 gives 8571 ms after
                // integer division. A negative rate keeps the default. A rate above 60000 gives 0
                // ms, so there is no spacing at all.
                if (rate > 0)
                    request_rate_msec = 60000 / rate;

                // An empty or missing value keeps pl_PL.
                if (!string.IsNullOrEmpty(Settings.GetString("ShoperDefaultLang")))
                    default_lang = Settings.GetString("ShoperDefaultLang");
                // Zero or a negative value keeps the page size of 50.
                if (Settings.GetInt("ShoperPageCodesSize") > 0)
                    page_codes_size = Settings.GetInt("ShoperPageCodesSize");

                // Copied as read, with no default, so an unset key leaves null or 0.
                want_invoice_field = Settings.GetString("ShoperWantInvoiceField");
                default_attribute_group_id = Settings.GetInt("ShoperDefaultAttributeGroupId");
                if (!string.IsNullOrEmpty(Settings.GetString("ShoperDefaultAttributeGroupName")))
                    default_attribute_group_name = Settings.GetString("ShoperDefaultAttributeGroupName");
                attributes_mode = Settings.GetEnum("ShoperAttributesMode", AttributesMode.TEXT);

                // External (default) keeps the imported markers in shop order fields.
                order_marker_storage_internal = string.Compare(Settings.GetString("ShoperOrderMarkerStorage"), "Internal", true) == 0;
                // These switches have no default of their own and are false unless the stored
                // value says otherwise.
                enable_allegro_payments = Settings.GetBool("ShoperEnableAllegroPayments");
                expiry_date_attribute = Settings.GetString("ShoperExpiryDateAttribute");
                immune_promo_price = Settings.GetBool("ShoperImmunePromoPrice");
                recalculate_variant_prices = Settings.GetBool("ShoperRecalculateVariantPrices");
            }
        }
    }
}
