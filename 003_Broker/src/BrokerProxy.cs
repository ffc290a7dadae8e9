/*
 * Defines the shared contract for the store connectors in the Platforms namespace and chooses
 * which connector to build for a given StorePlatform value. Callers get an instance from one of
 * the two BrokerProxyFactory overloads, passing either a bare platform value or a ConfigPage. They
 * then call the abstract command methods, which the concrete connector classes override.
 * GetMinimumConfig lists the setting names each platform needs and covers the same set of
 * platforms as the factories. The base class holds only the platform value and leaves everything
 * else, including Dispose, to the subclasses.
 */
using Broker.BrokerTypes;
using System;
using System.Collections.Generic;

namespace Broker
{
    /// <summary>
    /// Being abstract, it is never created directly. Every concrete connector must override each
    /// abstract member, so adding a member here means changing every Platforms class the factories
    /// return.
    /// </summary>
    public abstract class BrokerProxy : IDisposable
    {
        /// <summary>
        /// Set by whichever constructor runs and readable by subclasses. Nothing in this class
        /// changes it afterwards.
        /// </summary>
        protected StorePlatform storePlatform;

        /// <summary>
        /// Batch write commands report through CommandResults. The single-order setters
        /// SetOrderShippingNumber and SetOrderInvoiceNumber return one CommandResult instead.
        /// </summary>
        public abstract CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite);
        public abstract CommandResults CreateProductPacksCommand(List<ProductPack> productPacks);
        /// <summary>
        /// store_id is nullable here and in CreateVariableProductsCommand. Read commands such as
        /// GetCategoriesCommand take a plain int store id, and UpdateProductsCommand takes a list
        /// of store ids instead.
        /// </summary>
        public abstract CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices,int? store_id);
        public abstract CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id);
        public abstract GetCategoriesCommandResult GetCategoriesCommand(int store_id);
        public abstract GetLanguagesCommandResult GetLanguagesCommand();
        /// <summary>
        /// store_ids is a list, so one call can cover several stores, and limit is a plain int.
        /// GetCancelledOrdersCommand also takes statuses and a limit, but it takes no stores and
        /// returns CommandResults rather than an order list result.
        /// </summary>
        public abstract GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit);
        /// <summary>
        /// Orders can be fetched by numeric order id here or by string sub_id through
        /// GetOrdersBySubIdsCommand. Both return GetOrdersCommandResult and both take the same
        /// vat_id_field string.
        /// </summary>
        public abstract GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field);
        public abstract GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field);
        public abstract GetOrderStatusesCommandResult GetOrderStatusesCommand();
        public abstract GetPaymentMethodsCommandResult GetPaymentMethodsCommand();
        public abstract GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id);
        public abstract GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products);
        public abstract GetStoresCommandResult GetStoresCommand();
        /// <summary>
        /// Warehouses, and price groups further down, come back as GetStoresCommandResult, the same
        /// type used for stores, so a caller reads all three lists the same way.
        /// </summary>
        public abstract GetStoresCommandResult GetWarehousesCommand();
        public abstract CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts);
        public abstract CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses);
        public abstract CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags);
        public abstract CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags);
        public abstract TestCommandResult TestCommand();
        public abstract CommandResults UpdateFinalVariantDataCommand();
        /// <summary>
        /// Thirteen bool flags follow the price list, one per product field, and they are passed by
        /// position. Adding or reordering a flag means changing every override and every call site;
        /// store_ids lets one call update several stores.
        /// </summary>
        public abstract CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids);
        public abstract CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files);
        public abstract CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices);
        public abstract CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments);
        public abstract CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider);
        public abstract CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit);
        public abstract ConfigPage GetConfigPage();
        public abstract CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number);

 
        // abstract
        public abstract void Dispose();
        public abstract Scope GetScope();
        public abstract OrderMarkerStorage GetOrderMarkerStorage();
        public abstract GetCustomerGroupsCommandResult GetCustomerGroupsCommand();
        public abstract GetCustomersCommandResult GetCustomersCommand();
        public abstract GetEnvitonmentStatusResult GetEnvitonmentStatus();
        public abstract GetShippingMethodsCommandResult GetShippingMethodsCommand();
        public abstract IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems();
        public abstract string GetProductUrl(long product_id, bool is_variant);
        public abstract string GetOrderUrl(long order_id, string sub_id);
        public abstract GetStoresCommandResult GetPriceGroups();
        public abstract JsonResult GetContextSettingsCommand();
        public abstract IEnumerable<IdNamePair> GetAvailableTags();
        public abstract Dictionary<string, string> GetSkuFields();
        #region Orders
        /// <summary>
        /// Zwraca id zamówienia w sklepie. Koniecznie ustawić sub_id, jeśli sklep obsługuje grupowanie zamówień
        /// </summary>
        /// <param name="order"></param>
        /// <returns>id zamówienia</returns>
        public abstract long UploadOrder(Order order);
        #endregion
        #region Constructors
        /// <summary>
        /// Stores the given value without checking whether it is one the factories support.
        /// </summary>
        public BrokerProxy(StorePlatform storePlatform)
        {
            this.storePlatform = storePlatform;
        }
        /// <summary>
        /// Copies the platform from the page. A null configPage throws NullReferenceException here
        /// before anything is stored.
        /// </summary>
        public BrokerProxy(ConfigPage configPage)
        {
            storePlatform = configPage.storePlatform;
        }
        #endregion
        #region Progres
        public void OnProgres(object sender, Progress progress)
        {
        }
        #endregion
        #region Static
        /// <summary>
        /// Returns a new array on each call, so a caller may change it freely. For example,
        /// StorePlatform.Shoper yields four names, with ShoperUrl first. A value with no case
        /// leaves the switch and reaches the throw below, so this switch must list the same
        /// platforms as both factories.
        /// </summary>
        public static string[] GetMinimumConfig(StorePlatform storePlatform)
        {
            switch(storePlatform)
            {
                // These six platforms need the same two settings because the factories give them
                // all to the SOLVONIX connector.
                case StorePlatform.SOLVONIX:
                case StorePlatform.RTCLOUD:
                case StorePlatform.RTEKNO:
                case StorePlatform.Vapsi:
                case StorePlatform.Elyoom:
                case StorePlatform.BIGBANG_NET: return new[]
                {
                   "BrokerUrl",
                   "BrokerSecret"
                };
                case StorePlatform.Shoper: return new[]
                {
                    "ShoperUrl",
                    "ShoperUser",
                    "ShoperPassword",
                    "ShoperProductStatus_Inactive",
                };
                case StorePlatform.Baselinker: return new[]
                {
                    "BaselinkerToken",
                    "Baselinker_Warehouses",
                    "Baselinker_PriceGroups",
                    "Baselinker_Inventory",
                };
                case StorePlatform.IAI: return new[]
                {
                    "IAI_ShopUrl",
                    "IAI_UserName",
                    "IAI_Password",
                    "IAI_StockId"
                };
                case StorePlatform.PlikCsv: return new[]
                {
                    "FtpHost",
                    "FtpPort",
                    "FtpUser",
                    "FtpPassword"
                };
                case StorePlatform.Shoplo: return new[]
                {
                    "ShoploOauthToken",
                    "ShoploOauthTokenSecret"
                };
                case StorePlatform.Ebay: return new[]
                {
                    "Ebay_UserName",
                    "Ebay_Password",
                    "Ebay_AppKey",
                    "Ebay_Localization",
                };
                case StorePlatform.Codarius: return new[]
                {
                    "Codarius_ServiceUrl",
                    "Codarius_Username",
                    "Codarius_Password"
                };
                case StorePlatform.Telvatro: return new[]
                {
                    "TelvatroServiceUrl",
                    "TelvatroUsername",
                    "TelvatroPassword",
                };
                // Unlike the other entries, each Allegro entry joins two setting names with '|' in
                // one string, and this method returns that string as written.
                case StorePlatform.Allegro: return new[]
                {
                    "AllegroAccessToken|AllegroUseTokenFile",
                    "AllegroRefreshToken|AllegroUseTokenFile",
                };
                case StorePlatform.EasyUploader: return new[]
                {
                    "EU_Server",
                    "EU_DB",
                    "EU_Accounts",
                };
                case StorePlatform.Shopify: return new[]
                {
                    "ShopifyShopUrl",
                    "ShopifyApiKey",
                    "ShopifyPassword",
                };
                case StorePlatform.Skyshop: return new[]
                {

                    "SkyshopServiceUrl",
                    "SkyshopApiKey"
                };
                case StorePlatform.Valrilix: return new[]
                {
                    "ValrilixServiceUrl",
                    "ValrilixApiKey"
                };
                case StorePlatform.Sellasist: return new[]
                {
                    "Sellasist_ShopUrl",
                    "Sellasist_ApiKey"
                };
                case StorePlatform.Erpbox: return new[]
                {
                    "ErpboxApiEndpoint",
                    "ErpboxClientId",
                    "ErpboxClientSecret",
                    "ErpboxAuthCode"
                };
                
            }
            // For a defined value, the F format prints the member name, so the message names the
            // platform that has no case here.
            throw new NotImplementedException($"[GetMinimumConfig] Nieobsługiwana platforma '{storePlatform:F}'");
        }
        /// <summary>
        /// Fabryka proxy
        /// </summary>
        /// <param name="storePlatform"></param>
        /// <returns></returns>
        public static BrokerProxy BrokerProxyFactory(StorePlatform storePlatform)
        {
            // This switch, GetMinimumConfig and the ConfigPage overload must list the same
            // platforms. A value added to only one of them makes the others throw
            // NotImplementedException for it.
            switch(storePlatform)
            {
                // These six platform values share one implementation. The value passed on lets the
                // SOLVONIX connector tell them apart.
                case StorePlatform.SOLVONIX:
                case StorePlatform.RTCLOUD:
                case StorePlatform.RTEKNO:
                case StorePlatform.Vapsi:
                case StorePlatform.Elyoom:
                case StorePlatform.BIGBANG_NET:
                    return new Platforms.SOLVONIX(storePlatform);
                case StorePlatform.Shoper:
                    return new Platforms.Shoper(storePlatform);
                case StorePlatform.Baselinker:
                    return new Platforms.Baselinker(storePlatform);
                case StorePlatform.IAI:
                    return new Platforms.IAI(storePlatform);
                case StorePlatform.PlikCsv:
                    // PlikCsv maps to the connector named FTP, which matches the Ftp setting names
                    // that GetMinimumConfig lists for it.
                    return new Platforms.FTP(storePlatform);
                case StorePlatform.Shoplo:
                    return new Platforms.Shoplo(storePlatform);
                case StorePlatform.Ebay:
                    return new Platforms.Ebay(storePlatform);
                case StorePlatform.Codarius:
                    return new Platforms.Codarius(storePlatform);
                case StorePlatform.Telvatro:
                    return new Platforms.Telvatro(storePlatform);
                case StorePlatform.Allegro:
                    return new Platforms.Allegro(storePlatform);
                case StorePlatform.EasyUploader:
                    return new Platforms.EasyUploader(storePlatform);
                case StorePlatform.Shopify:
                    return new Platforms.Shopify(storePlatform);
                case StorePlatform.Skyshop:
                    return new Platforms.Skyshop(storePlatform);
                case StorePlatform.Valrilix:
                    return new Platforms.Valrilix(storePlatform);
                case StorePlatform.Sellasist:
                    return new Platforms.Sellasist(storePlatform);
                case StorePlatform.Erpbox:
                    return new Platforms.Erpbox(storePlatform);
            }
            throw new NotImplementedException($"[BrokerProxyFactory] Nieobsługiwana platforma '{storePlatform:F}'");
        }
        /// <summary>
        /// Gives the same mapping as the switch above, written as a chain of if tests that return
        /// on the first match. Each test reads configPage.storePlatform, so a null page throws
        /// NullReferenceException at the first test.
        /// </summary>
        public static BrokerProxy BrokerProxyFactory(ConfigPage configPage)
        {
            // Same platform group as the switch above. Every one of them builds an SOLVONIX connector
            // from the page.
            if (
                configPage.storePlatform == StorePlatform.SOLVONIX ||
                configPage.storePlatform == StorePlatform.RTCLOUD ||
                configPage.storePlatform == StorePlatform.RTEKNO ||
                configPage.storePlatform == StorePlatform.Vapsi ||
                configPage.storePlatform == StorePlatform.Elyoom ||
                configPage.storePlatform == StorePlatform.BIGBANG_NET
                )
            {
                return new Platforms.SOLVONIX(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Shoper)
            {
                return new Platforms.Shoper(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Baselinker)
            {
                return new Platforms.Baselinker(configPage);
            }
            if (configPage.storePlatform == StorePlatform.IAI)
            {
                return new Platforms.IAI(configPage);
            }
            if (configPage.storePlatform == StorePlatform.PlikCsv)
            {
                return new Platforms.FTP(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Shoplo)
            {
                return new Platforms.Shoplo(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Ebay)
            {
                return new Platforms.Ebay(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Codarius)
            {
                return new Platforms.Codarius(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Telvatro)
            {
                return new Platforms.Telvatro(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Allegro)
            {
                return new Platforms.Allegro(configPage);
            }
            if (configPage.storePlatform == StorePlatform.EasyUploader)
            {
                return new Platforms.EasyUploader(configPage);
            }
            if(configPage.storePlatform == StorePlatform.Shopify)
            {
                return new Platforms.Shopify(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Skyshop)
            {
                return new Platforms.Skyshop(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Valrilix)
            {
                return new Platforms.Valrilix(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Sellasist)
            {
                return new Platforms.Sellasist(configPage);
            }
            if (configPage.storePlatform == StorePlatform.Erpbox)
            {
                return new Platforms.Erpbox(configPage);
            }
            // Reached only when no test above matched, so the message shows the page's platform
            // value.
            throw new NotImplementedException($"[BrokerProxyFactory] Nieobsługiwana platforma '{configPage.storePlatform:F}'");
        }
        #endregion
    }
}
