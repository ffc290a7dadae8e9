/*
 * When a debug check reports debug mode, wraps an existing broker proxy so that reads, product and
 * customer writes, and order uploads still reach that proxy, while calls that report order
 * processing results back to the shop are absorbed locally. Create is the only way to build the
 * wrapper, because both constructors are private; it hands back the original proxy untouched when
 * debug mode is off. The wrapped proxy is held in one field, set once through an object
 * initializer in Create, and every forwarding member reads it. Six members never touch it and
 * return empty results instead.
 */
using System.Collections.Generic;
using Broker.BrokerTypes;
using LorbeTor.Helpers;

namespace Broker.Platforms
{
    /// <summary>
    /// Derives from BrokerProxy so callers can hold it wherever a proxy is expected and never need
    /// to know whether debug mode is on.
    /// </summary>
    internal class DebugPlatformWrapper : BrokerProxy
    {
        /// <summary>
        /// The proxy that forwarding calls reach. Create assigns it right after construction, so it
        /// is only set when the wrapper comes from Create.
        /// </summary>
        private BrokerProxy _targetStorePlatform;

        /// <summary>
        /// Passes the platform to the base so the wrapper's own base state matches the target's
        /// platform, even though almost all behaviour comes from the wrapped proxy.
        /// </summary>
        private DebugPlatformWrapper(StorePlatform storePlatform) : base(storePlatform)
        {
        }

        /// <summary>
        /// Counterpart of the platform constructor for proxies built from a configuration page;
        /// Create picks it whenever a page is supplied.
        /// </summary>
        private DebugPlatformWrapper(ConfigPage configPage) : base(configPage)
        {
        }

        /// <summary>
        /// Decides whether wrapping happens at all. With debug off the result is baseBrokerProxy
        /// itself, so no behaviour changes. With debug on, a non-null configPage takes priority
        /// over storePlatform; for example, passing both Shopify and a page builds the wrapper from
        /// the page. Passing neither builds it with StorePlatform.NONE.
        /// </summary>
        internal static BrokerProxy Create(
            BrokerProxy baseBrokerProxy,
            StorePlatform storePlatform = StorePlatform.NONE,
            ConfigPage configPage = null
        )
        {
            // The debug flag is read on each Create call, not cached, so a proxy built earlier
            // keeps the mode it was created under.
            var debugModeEnabled = ApplicationHelper.CheckIfDebugModeEnabled();
            if (!debugModeEnabled)
            {
                return baseBrokerProxy;
            }

            if (configPage != null)
            {
                return new DebugPlatformWrapper(configPage)
                {
                    _targetStorePlatform = baseBrokerProxy
                };
            }
            else
            {
                // Also reached with the default NONE platform when the caller gave neither a
                // platform nor a page; the base then carries NONE while calls still go to
                // baseBrokerProxy.
                return new DebugPlatformWrapper(storePlatform)
                {
                    _targetStorePlatform = baseBrokerProxy
                };
            }
        }

        /// <summary>
        /// Like most members below, this one forwards the arguments unchanged and returns whatever
        /// the target returns. Exceptions from the target propagate to the caller.
        /// </summary>
        public override CommandResults AddErpOrderReturnPdfToShopCommand(RemoteOrSubId orderReturnId,
            RemoteOrSubId orderId, byte[] pdfFileData, string documentName)
            => _targetStorePlatform.AddErpOrderReturnPdfToShopCommand(orderReturnId, orderId, pdfFileData, documentName);

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
            => _targetStorePlatform.AssignProductSymbolCommand(assignments);

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email,
            string meta_field_nip, bool overwrite)
            => _targetStorePlatform.CreateCustomersCommand(Customers, send_password_via_email, meta_field_nip,
                overwrite);

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
            => _targetStorePlatform.CreateProductPacksCommand(productPacks);

        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties,
            List<IndividualPrice> IndividualPrices, int? store_id)
            => _targetStorePlatform.CreateProductsCommand(Products, ExtendedProperties, IndividualPrices, store_id);

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
            => _targetStorePlatform.CreateVariableProductsCommand(products, store_id);

        /// <summary>
        /// Disposing the wrapper disposes the wrapped proxy, so the wrapper owns it; the caller
        /// must not keep using baseBrokerProxy after disposing the wrapper.
        /// </summary>
        public override void Dispose() => _targetStorePlatform.Dispose();

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
            => _targetStorePlatform.GetAdvancedConfigItems();

        public override IEnumerable<IdNamePair> GetAvailableTags() => _targetStorePlatform.GetAvailableTags();

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
            => _targetStorePlatform.GetCancelledOrdersCommand(order_statuses, limit);

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
            => _targetStorePlatform.GetCategoriesCommand(store_id);

        /// <summary>
        /// Returns the target's configuration page, not one passed to this wrapper's base
        /// constructor, so callers see the real platform's settings.
        /// </summary>
        public override ConfigPage GetConfigPage() => _targetStorePlatform.GetConfigPage();

        public override JsonResult GetContextSettingsCommand() => _targetStorePlatform.GetContextSettingsCommand();

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
            => _targetStorePlatform.GetCustomerGroupsCommand();

        public override GetCustomersCommandResult GetCustomersCommand() => _targetStorePlatform.GetCustomersCommand();

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
            => _targetStorePlatform.GetEnvitonmentStatus();

        public override GetLanguagesCommandResult GetLanguagesCommand() => _targetStorePlatform.GetLanguagesCommand();

        /// <summary>
        /// The optional arguments repeat the base defaults; the values the caller actually passed,
        /// defaults included, are forwarded as they are.
        /// </summary>
        public override IEnumerable<OrderEvent> GetOrderEvents(
            long? event_id_from,
            System.DateTime? date_from = default(System.DateTime?),
            OrderEvent.EventType? eventTypes = default(OrderEvent.EventType?),
            long? order_id = default(long?),
            string order_sub_id = null)
            => _targetStorePlatform.GetOrderEvents(event_id_from, date_from, eventTypes, order_id, order_sub_id);

        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses,
            int limit)
            => _targetStorePlatform.GetOrderListCommand(store_ids, order_statuses, limit);

        public override OrderMarkerStorage GetOrderMarkerStorage() => _targetStorePlatform.GetOrderMarkerStorage();

        public override GetOrderReturnExtraFieldsCommandResult GetOrderReturnExtraFieldsCommand()
            => _targetStorePlatform.GetOrderReturnExtraFieldsCommand();

        public override GetOrderReturnListCommandResult GetOrderReturnListCommand(List<int> store_ids,
            List<string> order_statuses, int limit,
            RemoteOrSubId startFetchingOrderReturnsFromId = null, int? offset = default(int?))
            => _targetStorePlatform.GetOrderReturnListCommand(store_ids, order_statuses, limit,
                startFetchingOrderReturnsFromId, offset);

        public override GetOrderReturnPositionDetailsCommandResult GetOrderReturnPositionDetailsCommand(
            RemoteOrSubId orderReturnId)
            => _targetStorePlatform.GetOrderReturnPositionDetailsCommand(orderReturnId);

        public override GetOrderStatusesCommandResult GetOrderReturnStatusesCommand()
            => _targetStorePlatform.GetOrderReturnStatusesCommand();

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
            => _targetStorePlatform.GetOrdersBySubIdsCommand(sub_ids, vat_id_field);

        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
            => _targetStorePlatform.GetOrdersCommand(order_ids, vat_id_field);

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
            => _targetStorePlatform.GetOrderStatusesCommand();

        public override string GetOrderUrl(long order_id, string sub_id) => _targetStorePlatform.GetOrderUrl(order_id, sub_id);

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
            => _targetStorePlatform.GetPaymentMethodsCommand();

        public override GetStoresCommandResult GetPriceGroups() => _targetStorePlatform.GetPriceGroups();

        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids,
            bool include_descriptions, bool include_images, int store_id)
            => _targetStorePlatform.GetProductsCommand(product_ids, variant_ids, include_descriptions, include_images,
                store_id);

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
            => _targetStorePlatform.GetProductsListCommand(store_id, skip_variable_main_products);

        public override string GetProductUrl(long product_id, bool is_variant)
            => _targetStorePlatform.GetProductUrl(product_id, is_variant);

        public override string GetReturnOrderUrl(RemoteOrSubId orderReturnId, System.DateTime? orderReturnDateTime = default(System.DateTime?))
            => _targetStorePlatform.GetReturnOrderUrl(orderReturnId, orderReturnDateTime);

        public override Scope GetScope() => _targetStorePlatform.GetScope();

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
            => _targetStorePlatform.GetShippingMethodsCommand();

        public override Dictionary<string, string> GetSkuFields() => _targetStorePlatform.GetSkuFields();

        public override GetStoresCommandResult GetStoresCommand() => _targetStorePlatform.GetStoresCommand();

        public override GetStoresCommandResult GetWarehousesCommand() => _targetStorePlatform.GetWarehousesCommand();

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
            => _targetStorePlatform.SetCustomersDiscountCommand(CustomerDiscounts);

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
            => _targetStorePlatform.SetCustomersStatusCommand(Statuses);

        public override CommandResults SetOrderReturnFieldsCommand(Dictionary<RemoteOrSubId, string> returnIdVsCorrectionDocumentName)
            => _targetStorePlatform.SetOrderReturnFieldsCommand(returnIdVsCorrectionDocumentName);

        public override CommandResults SetOrderReturnStatusCommand(RemoteOrSubId[] orderReturnsIds, long newStateId)
            => _targetStorePlatform.SetOrderReturnStatusCommand(orderReturnsIds, newStateId);

        public override TestCommandResult TestCommand() => _targetStorePlatform.TestCommand();
        public override CommandResults UpdateFinalVariantDataCommand() => _targetStorePlatform.UpdateFinalVariantDataCommand();

        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties,
            List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price,
            bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url,
            bool update_status, bool update_attributes, bool update_short_desc, bool update_ean,
            bool update_manufacturer, List<int> store_ids)
            => _targetStorePlatform.UpdateProductsCommand(Products, ExtendedProperties, IndividualPrices, update_name,
                update_desc, update_price, update_quantity, update_images, update_categories, update_weight, update_url,
                update_status, update_attributes, update_short_desc, update_ean, update_manufacturer, store_ids);

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
            => _targetStorePlatform.UpgradeBrokerCommand(Files);

        /// <summary>
        /// Uploading an order still reaches the target, so orders are really fetched into the
        /// system in debug mode; only the status write-backs below are skipped.
        /// </summary>
        public override long UploadOrder(Order order) => _targetStorePlatform.UploadOrder(order);
        /// <summary>
        /// Returns a fresh, empty result without calling the target, so the shop order keeps its
        /// previous invoice number. Callers receive whatever a default CommandResult reports.
        /// </summary>
        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            return new CommandResult();
        }

        /// <summary>
        /// Skips sending invoice files to the shop; the empty CommandResults holds whatever its
        /// default constructor sets, and none of the supplied invoices are processed.
        /// </summary>
        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            return new CommandResults();
        }

        /// <summary>
        /// Deliberately empty, so an import failure is never recorded on the shop side and the same
        /// order can come up again on the next fetch.
        /// </summary>
        public override void MarkFailedOrder(long remote_id, string sub_id, string status_id, OrderImportError reason,
            string details)
        {
        }

        /// <summary>
        /// Leaves shop orders unflagged as imported by returning an empty result; together with
        /// UploadOrder still forwarding, repeated runs can fetch the same orders again.
        /// </summary>
        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            return new CommandResults();
        }

        /// <summary>
        /// Tracking numbers and the carrier name are dropped here and never reach the target
        /// platform.
        /// </summary>
        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            return new CommandResult();
        }

        /// <summary>
        /// Order status changes are not pushed to the shop; the caller gets a default
        /// CommandResults regardless of how many flags were passed, including an empty or null
        /// list.
        /// </summary>
        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            return new CommandResults();
        }
    }
}
