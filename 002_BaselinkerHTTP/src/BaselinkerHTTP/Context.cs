/*
 * Holds the per-connection configuration of an HTTP store connector: credentials, endpoint, paging
 * and rate limits, tax and sorting choices, and which product field serves as the product
 * identifier. The constructor first fills the options with hard-coded defaults. Only when
 * fromSettings is true does it then overwrite them from the Settings store. In that pass it falls
 * back to a default wherever a stored value is empty, unparsable or out of range. Static defaults
 * and the shop-note placeholder table are shared by all instances. Two computed properties derive
 * a symbol length limit and a product map file path from the current field choice, token and
 * inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;

using SOLVONIX_Broker;

namespace BaselinkerHTTP
{
    public class Context
    {
        /// <summary>
        /// Fallback used both before settings are read and when the stored delivery tax rate string
        /// is empty.
        /// </summary>
        public static decimal defaultDeliveryTaxRate = 23;

        public static int defaultMaxRequestRate = 100;

        public static int defaultDaysOffset = 10;

        const string default_endpoint = "https://api.baselinker.com/connector.php";

        /// <summary>
        /// Placeholder keys a user may choose for shop_notes, each mapped to a Polish description
        /// for display; the constructor takes the first enumerated key as the initial shop_notes
        /// value.
        /// </summary>
        public static Dictionary<string, string> available_shop_notes = new Dictionary<string, string>()
        {
            { "{admin_comments}", "Uwagi sprzedawcy" },
            { "{order_source}", "Żródło zamówienia" },
            { "{order_source_id}", "Identyfikator źródła (np wewnętrzne ID konta allegro, wewnętrzne ID sklepu itp)." },
            { "{order_source_info}", "Opis źródła zamówienia - np. adres sklepu lub nick sprzedawcy Allegro (pole obecnie niedostępne!)" },
            { "{external_order_id}", "Identyfikator zamówienia które zostało pobrane z zewnętrzego źródła. Np numer zamówienia w sklepie, lub numer transakcji Allegro." },
            { "{payment_done}", "Wpłacona kwota" },
            { "{delivery_package_nr}", "Numer nadania" },
            { "{invoice_id}", "ID faktury z Baselinkera" },
            { "{user_login}", "Login kupującego z Allegro" }
        };

        public string token { get; set; }
        public string endpoint { get; set; }
        public StorePlatform storePlatform { get; set; }
        /// <summary>
        /// A plain field rather than a property; MaxProductSymbolLength reads it, so changing it
        /// later also changes that limit.
        /// </summary>
        public ProductIdField productIdField;
        public ShippingTaxMode shippingTaxMode { get; set; }
        public OrderSortMode orderSortMode { get; set; }
        public decimal deliveryTaxRate { get; set; }
        public string variantOptionName { get; set; }
        public int days_offset { get; set; }
        public string shop_notes { get; set; }
        public long invoice_series { get; set; }
        public bool get_unconfirmed_orders { get; set; }

        public string extra_field_discriminator = "extra_field_";

        public int[] storage_ids;
        public int maxRequestRate;
        public bool opt_payuIdToShopNotes;
        public bool opt_skipShippingService;

        public IdNamePair inventory { get; set; }
        public IEnumerable<IdNamePair> warehouses { get; set; }
        public IEnumerable<IdNamePair> price_groups { get; set; }

        public OrderPositionName order_position_name { get; set; }
        public string lang { get; set; }
        public bool get_order_packages { get; set; }
        public bool get_products_extra_fields { get; set; }
        public string manufacturer_code_extra_field { get; set; }
        public bool allow_id_mapping { get; set; }
        public string product_map_export_template_id { get; set; }
        public int MaxProductSymbolLength
        {
            get
            {
                // maks. długosć symbolu produktu jest ograniczona naszym wymiarem
                const int length_ean = 32; // ze specyfikacji API Baselinker minimum 13 znaków
                const int length_sku = 50; // ze specyfikacji API Baselinker
                // SKU gives 50, while EAN and ID both fall to the 32-character branch.
                return (productIdField == ProductIdField.SKU)
                    ? length_sku
                    : length_ean;
            }
        }

        public enum ImportedMarkerLookup
        {
            All,
            Extra_1,
            Extra_2
        }

        public ImportedMarkerLookup imported_marker_lookup;
        public InvoiceMode invoice_mode { get; set; }
        public string product_map_path
        {
            get
            {
                // The map file lives next to the executing assembly, not in the current working
                // directory.
                var assemblee_path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // The name is built from the absolute token hash and the inventory id, with "0"
                // when inventory or its id is null; e.g. hash -12345 and inventory id "7" give
                // "12345_7_ProductMap.xml", so different tokens or inventories use separate files.
                return Path.Combine(assemblee_path, string.Format("{0}_{1}_ProductMap.xml", Math.Abs(token.GetHashCode()), inventory?.id ?? "0"));
            }

        }
        public int get_orders_by_top_positions_limit { get; set; }
        public bool get_orders_by_top_positions { get; set; }
        public bool get_delivery_point_id { get; set; }
        public int maxProductPages { get; set; }
        public int default_order_limit { get; set; }
        public int GetShippingMethodsLimit { get; set; }
        public bool use_product_map { get; set; } // wyłączenie kompletnie product mappingu na wybór użytkownika

        public enum ProductIdField { SKU, EAN, ID }

        /// <summary>
        /// storePlatform must be Baselinker, or an ArgumentException is thrown before any field is
        /// set. Defaults are assigned first, so an instance built with fromSettings false has them
        /// already set, and the settings reads below can fall back to them.
        /// </summary>
        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            if (storePlatform != StorePlatform.Baselinker)
                throw new ArgumentException(
                    $"Próba użycia platformy '{storePlatform:F}' z platformą 'Baselinker'");

            this.storePlatform = storePlatform;
            productIdField = ProductIdField.SKU;
            variantOptionName = "Wariant";
            deliveryTaxRate = defaultDeliveryTaxRate;
            days_offset = defaultDaysOffset;
            storage_ids = new[] { 1 };
            maxRequestRate = defaultMaxRequestRate;

            shop_notes = available_shop_notes.First().Key;

            invoice_mode = InvoiceMode.Auto;
            invoice_series = 0;
            shippingTaxMode = ShippingTaxMode.Fixed;
            orderSortMode = OrderSortMode.Id;
            maxProductPages = 250;
            default_order_limit = 1000;
            GetShippingMethodsLimit = 1000;
            imported_marker_lookup = ImportedMarkerLookup.All;
            endpoint = default_endpoint;
            product_map_export_template_id = "3";
            use_product_map = false;
            if (fromSettings)
            {
                token = Settings.GetString("BaselinkerToken");
                shop_notes = Settings.GetString("BaselinkerShopNotes");
                // The value is checked as a string first, so an empty setting keeps
                // defaultDaysOffset.
                if(!string.IsNullOrEmpty(Settings.GetString("BaselinkerDaysOffset")))
                    days_offset = Settings.GetInt("BaselinkerDaysOffset");

                // The dedicated key takes precedence: when it exists, only the exact value "EAN"
                // switches away from SKU, so any other stored text, including "ID", leaves SKU.
                // Only when the key is absent is the generic IdFieldShop enum used, defaulting to
                // SKU.
                if (Settings.Exists("BaselinkerProductIdField"))
                {
                    if( Settings.GetString("BaselinkerProductIdField") == "EAN" )
                        productIdField = ProductIdField.EAN;
                }
                else
                    productIdField = Settings.GetEnum<ProductIdField>("IdFieldShop", ProductIdField.SKU);

                if (!string.IsNullOrEmpty(Settings.GetString("BaselinkerMaxRequestRate")))
                {
                    maxRequestRate = Settings.GetInt("BaselinkerMaxRequestRate");
                    // Zero is accepted; only negative rates abort construction.
                    if (maxRequestRate < 0)
                        throw new ArgumentOutOfRangeException("BaselinkerMaxRequestRate < 0");
                }

                // Enum.Parse throws on a null, empty or unknown name, and the empty catch then
                // keeps the Auto default set above; shippingTaxMode below works the same way with
                // its Fixed default.
                try
                {
                    invoice_mode = (InvoiceMode)Enum.Parse(typeof(InvoiceMode), Settings.GetString("BaselinkerInvoiceMode"));
                }
                catch
                {
                }

                try
                {
                    shippingTaxMode = (ShippingTaxMode)Enum.Parse(typeof(ShippingTaxMode), Settings.GetString("BaselinkerShippingTaxMode"));
                }
                catch
                {
                }

                if (string.IsNullOrEmpty(Settings.GetString("BaselinkerDeliveryTaxRate")))
                    deliveryTaxRate = defaultDeliveryTaxRate;
                else
                    deliveryTaxRate = Settings.GetDecimal("BaselinkerDeliveryTaxRate");

                opt_payuIdToShopNotes = Settings.GetBool("PayuIdToShopNotes");
                opt_skipShippingService = Settings.GetBool("Baselinker_SkipShippingService");

                invoice_series = Settings.GetPrefixValueInt("InvoiceSeries");

                get_unconfirmed_orders = Settings.GetBool("Baselinker_GetUnconfirmedOrders");
                allow_id_mapping = Settings.GetBool("Baselinker_AllowIdMapping");

                get_delivery_point_id = Settings.GetBool("Baselinker_GetDeliveryPointId");

                get_products_extra_fields = Settings.GetBool("Baselinker_GetProductsExtraFields");

                orderSortMode = Settings.GetEnum<OrderSortMode>("Baselinker_OrderSortMode", OrderSortMode.Id);

                // Nonpositive values, including a stored zero, restore the 250-page default;
                // GetShippingMethodsLimit below follows the same rule with 1000.
                maxProductPages = Settings.GetInt("Baselinker_MaxProductPages");
                if (maxProductPages <= 0)
                    maxProductPages = 250;

                if (this.storage_ids == null || !this.storage_ids.Any())
                    this.storage_ids = new[] { 1 };

                inventory = IdNamePair.Parse(Settings.GetString("Baselinker_Inventory"));

                // Stored as a JSON array of IdNamePair. A malformed value stops construction with
                // an exception that names the setting and wraps the parser error. An empty setting
                // leaves warehouses null; price_groups below is handled the same way.
                if (!string.IsNullOrEmpty(Settings.GetString("Baselinker_Warehouses")))
                {
                    try
                    {
                        warehouses = JsonConvert.DeserializeObject<IdNamePair[]>(Settings.GetString("Baselinker_Warehouses"));
                    }
                    catch (Exception x)
                    {
                        throw new Exception("Nieprawidłowa konfiguracja pola 'Baselinker_Warehouses' : " + x.Message, x);
                    }
                }

                if (!string.IsNullOrEmpty(Settings.GetString("Baselinker_PriceGroups")))
                {
                    try
                    {
                        price_groups = JsonConvert.DeserializeObject<IdNamePair[]>(Settings.GetString("Baselinker_PriceGroups"));
                    }
                    catch (Exception x)
                    {
                        throw new Exception("Nieprawidłowa konfiguracja pola 'Baselinker_PriceGroups' : " + x.Message, x);
                    }
                }

                lang = Settings.GetString("Baselinker_Lang");

                GetShippingMethodsLimit = Settings.GetInt("Baselinker_GetShippingMethodsLimit");
                if (GetShippingMethodsLimit <= 0)
                    GetShippingMethodsLimit = 1000;

                imported_marker_lookup = Settings.GetEnum<ImportedMarkerLookup>("Baselinker_ImportedMarkerLookup", ImportedMarkerLookup.All);
                order_position_name = Settings.GetEnum<OrderPositionName>("Baselinker_OrderPositionName", OrderPositionName.NameAndAttribute);
                // An empty stored endpoint reverts to the built-in connector address.
                endpoint = Settings.GetString("Baselinker_Endpoint");
                if (string.IsNullOrEmpty(endpoint))
                    endpoint = default_endpoint;
                get_order_packages = Settings.GetBool("Baselinker_GetOrderPackages");
                manufacturer_code_extra_field = Settings.GetString("Baselinker_ManufacturerCodeExtraField");

                use_product_map = Settings.GetBool("Baselinker_UseProductMap");

                get_orders_by_top_positions = Settings.GetBool("Baselinker_GetOrdersByTopPositions");
                // Unlike the other limits, no fallback is applied here, so a zero or negative
                // value is kept as read.
                get_orders_by_top_positions_limit = Settings.GetInt("Baselinker_GetOrdersByTopPositionsLimit");
            }

            // This read sits outside the fromSettings block, so even a default-only instance
            // consults Settings; values below 1 become 1000.
            default_order_limit = Settings.GetInt("Baselinker_DefaultOrderLimit");
            if (default_order_limit < 1)
                default_order_limit = 1000;
        }

        public enum ShippingTaxMode { Fixed, Highest, Lowest, Last }

        public enum OrderSortMode { Id, Date, StatusThenID }

        public enum InvoiceMode { Auto, OnlyInvoices, NoInvoices }

        public enum OrderPositionName { Name, NameAndAttribute, NameInNotes }

        /// <summary>
        /// Appends the language code after a pipe, e.g. "name" with lang "en" yields "name|en";
        /// with no language set, the field name is returned unchanged.
        /// </summary>
        public string GetLocalizedFieldName(string field)
        {
            if (string.IsNullOrEmpty(lang)) return field;
            else return field + "|" + lang;
        }
    }
}
