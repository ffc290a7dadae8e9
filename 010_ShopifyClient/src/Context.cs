/*
 * Builds the Shopify client's configuration. The constructor rejects any platform but Shopify and
 * assigns defaults; with fromSettings it then overwrites them from stored settings, keeping a
 * default where the stored VAT rate is empty or the request rate or shipping-method limit is not
 * positive. GetEndpointUrl joins shop_url with an API version to form the REST base URL.
 */
using System;
using Settings = SOLVONIX_Broker.Settings;

namespace Shopify
{
    /// <summary>
    /// Shopify connection and order-import settings: defaults first, then, with fromSettings, the
    /// stored settings. Every request goes to the shop URL (ShopifyShopUrl).
    /// </summary>
    public class Context
    {
        /// <summary>
        /// GetEndpointUrl uses this whenever the caller passes a null version.
        /// </summary>
        const string default_api_version = "2023-01";

        public enum PriceMode { netto, brutto }
        public enum OrderProductNameSources { Title, Name, VariantTitle }

        /// <summary>
        /// Which order status the order list filters on. Each range has two names: the Shopify
        /// field name and the range's name in the settings.
        /// </summary>
        public enum OrderStatusesRange
        {
            financial_status = 0,
            fulfillment_status = 1,
            status = 2,
            /// <summary>
            /// The aliases share the values of the first three members, so Accounting equals
            /// financial_status (both 0) and comparisons treat the two names as the same range.
            /// </summary>
            Accounting = financial_status,
            Fulfillment = fulfillment_status,
            Communication = status,
        }

        public string shop_url { get; set; }
        public string api_key { get; set; }
        public string api_password { get; set; }
        public PriceMode price_mode { get; set; }
        public string compare_price_name { get; set; }
        public decimal default_vat_rate { get; set; }
        public string vat_id_field { get; set; }
        public string vat_id_note_field_name { get; set; }
        public bool use_presentment_money { get; set; }
        public string want_invoice_entity_name { get; set; }
        public OrderProductNameSources order_product_name_source { get; set; }
        public string vat_rate_entity_name { get; set; }
        public string company_entity_name { get; set; }
        public string address_entity_name { get; set; }
        public string country_entity_name { get; set; }
        public string city_entity_name { get; set; }
        public string postcode_entity_name { get; set; }
        public string phone_entity_name { get; set; }
        public OrderStatusesRange order_status_range { get; set; }
        public int request_rate { get; set; }
        public int get_shipping_methods_limit { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            // Throws before any field is set, so no Context is built for another platform.
            if (storePlatform != StorePlatform.Shopify)
                throw new ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'Shopify'");

            // These defaults apply on both paths; with fromSettings false, shop_url and the
            // credentials stay null.
            price_mode = PriceMode.netto;
            default_vat_rate = 23;
            order_product_name_source = OrderProductNameSources.Title;
            order_status_range = OrderStatusesRange.financial_status;
            request_rate = 2; // zapytań na sekundę
            get_shipping_methods_limit = 10;

            if (fromSettings)
            {
                shop_url = Settings.GetString("ShopifyShopUrl");
                api_key = Settings.GetString("ShopifyApiKey");
                api_password = Settings.GetString("ShopifyPassword");
                // The enum settings pass netto, Title and financial_status as the second argument,
                // matching the defaults above.
                price_mode = Settings.GetEnum("ShopifyPriceMode", PriceMode.netto);
                compare_price_name = Settings.GetString("ShopifyComparePrice");
                // An empty stored rate keeps the default of 23 instead of being read as a number;
                // a stored "8", for example, gives 8.
                if (!string.IsNullOrEmpty(Settings.GetString("ShopifyDefaultVatRate")))
                    default_vat_rate = Settings.GetDecimal("ShopifyDefaultVatRate");
                // vat_id_field is assigned nowhere in this constructor, so it stays null.
                vat_id_note_field_name = Settings.GetString("ShopifyVatIdNoteFieldName");
                use_presentment_money = Settings.GetBool("ShopifyUsePresentmentMoney");
                want_invoice_entity_name = Settings.GetString("ShopifyWantInvoiceEntityName");
                order_product_name_source = Settings.GetEnum("ShopifyOrderProductNameSource", OrderProductNameSources.Title);
                vat_rate_entity_name = Settings.GetString("ShopifyVatRateEntityName");
                company_entity_name = Settings.GetString("ShopifyCompanyEntityName");
                address_entity_name = Settings.GetString("ShopifyAddressEntityName");
                country_entity_name = Settings.GetString("ShopifyCountryEntityName");
                city_entity_name = Settings.GetString("ShopifyCityEntityName");
                postcode_entity_name = Settings.GetString("ShopifyPostcodeEntityName");
                phone_entity_name = Settings.GetString("ShopifyPhoneEntityName");
                order_status_range = Settings.GetEnum("ShopifyOrderStatusesRange", OrderStatusesRange.financial_status);
                // 0 (unset) keeps the default rate.
                if (Settings.GetInt("ShopifyRequestRate") > 0)
                    request_rate = Settings.GetInt("ShopifyRequestRate");
                // As with the request rate, a stored limit of 0 or -5 keeps the default of 10.
                if (Settings.GetInt("ShopifyGetShippingMethodsLimit") > 0)
                    get_shipping_methods_limit = Settings.GetInt("ShopifyGetShippingMethodsLimit");
            }
        }

        /// <summary>
        /// The base URL of the Admin REST API, e.g. https://shop.myshopify.com/admin/api/2023-01/;
        /// a null api_version takes the default version.
        /// </summary>
        public string GetEndpointUrl(string api_version)
        {
            // Trailing slashes are trimmed so that exactly one separator comes before "admin". A
            // shop_url ending in "//" loses both slashes, and a null shop_url with a null version
            // gives "/admin/api/2023-01/".
            return string.Format("{0}/admin/api/{1}/", (shop_url ?? "").TrimEnd('/'), api_version ?? default_api_version);
        }
    }
}
