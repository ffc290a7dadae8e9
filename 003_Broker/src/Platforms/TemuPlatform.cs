/*
 * Maps the broker's command interface onto a marketplace client. Each supported override passes
 * its arguments to _client and wraps the returned data in the broker's result type. Every other
 * override throws NotImplementedTemu. Both constructors build the shared _context and then the
 * _client that receives it, and both set the process-wide TLS protocol setting, so every command
 * relies on a fully constructed instance. Product updates go through a chain of flag checks first,
 * so a request for any unsupported field fails before stock or price calls reach the client. Order
 * lookups by sub id record each failure as a line error instead of aborting the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Broker.BrokerTypes;
using Broker.Helpers;

namespace Broker.Platforms
{
    internal class TemuPlatform : BrokerProxy
    {
        /// <summary>
        /// Every supported command reaches the platform through this client. Both constructors
        /// create it with new after _context is set, so it is not null once construction succeeds.
        /// </summary>
        private readonly Temu.Client.TemuClient _client;
        /// <summary>
        /// Shared with _client, which takes it as its constructor argument; it must therefore be
        /// assigned before the client is created.
        /// </summary>
        private readonly Temu.Config.Context _context;

        /// <summary>
        /// Builds the context directly from the store platform value and the literal true, then
        /// builds the client from that context.
        /// </summary>
        public TemuPlatform(StorePlatform storePlatform)
            : base(storePlatform)
        {
            _context = new Temu.Config.Context(storePlatform, true);
            _client = new Temu.Client.TemuClient(_context);

            // ServicePointManager.SecurityProtocol is static, so this assignment changes the
            // protocol set for every connection the ServicePointManager governs in the process,
            // not just this client's. If the runtime rejects the numeric value with
            // NotSupportedException, the catch falls back to TLS 1.2 alone.
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType)15360;
            }
            catch (NotSupportedException)
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            }
        }

        /// <summary>
        /// The base constructor runs first. The cast then requires configPage to be a
        /// ConnectionSettings, the type GetConfigPage produces; any other ConfigPage throws
        /// InvalidCastException before either field is set.
        /// </summary>
        public TemuPlatform(ConfigPage configPage)
            : base(configPage)
        {
            var csettings = (Temu.Config.ConnectionSettings)(ConfigPage)configPage;
            _context = csettings.GetBrokerContext();

            try
            {
                System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType)15360;
            }
            catch (NotSupportedException)
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            }

            // Created only after _context has been taken from the settings, because the client is
            // built from that context.
            _client = new Temu.Client.TemuClient(_context);
        }

        /// <summary>
        /// Thrown by each command this adapter does not support. The string constructor puts msg in
        /// quotes in front of the fixed text, or uses the plain text when msg is null, empty or
        /// whitespace. This lets UpdateProductsCommand name the flag it refused.
        /// </summary>
        public class NotImplementedTemu : Exception
        {
            public NotImplementedTemu(string msg) : base(string.IsNullOrWhiteSpace(msg) ? $"Nie zaimplementowano dla platformy {StorePlatform.Temu:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z vendor.example." : $"'{msg}' nie zaimplementowano dla platformy {StorePlatform.Temu:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z vendor.example.") { }
            public NotImplementedTemu() : base($"Nie zaimplementowano dla platformy {StorePlatform.Temu:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z vendor.example.") { }
        }

        public override CommandResults AddErpOrderReturnPdfToShopCommand(RemoteOrSubId orderReturnId, RemoteOrSubId orderId, byte[] pdfFileData, string documentName)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            // Only the product list is forwarded. ExtendedProperties, IndividualPrices and
            // store_id are not passed on, and the client's results are returned unchanged.
            return _client.CreateProducts(Products);
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedTemu();
        }

        public override void Dispose()
        {
        }

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            throw new NotImplementedTemu();
        }

        public override IEnumerable<global::IdNamePair> GetAvailableTags()
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedTemu();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            // store_id is not passed to the client, so every store id yields the same category
            // data.
            var data = _client.GetCategories();
            return new GetCategoriesCommandResult() { Categories = data };
        }

        /// <summary>
        /// Returns a new ConnectionSettings that carries this adapter's storePlatform. The
        /// ConfigPage constructor later casts this object back to ConnectionSettings.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            var config_page = new Temu.Config.ConnectionSettings();
            config_page.storePlatform = this.storePlatform;
            return config_page;
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedTemu();
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedTemu();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedTemu();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedTemu();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedTemu();
        }

        public override IEnumerable<OrderEvent> GetOrderEvents(long? event_id_from, DateTime? date_from = null, OrderEvent.EventType? eventTypes = null, long? order_id = null, string order_sub_id = null)
        {
            throw new NotImplementedTemu();
        }

        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            // store_ids is not used; only the statuses and the limit reach the client.
            var data = _client.GetOrderList(order_statuses, limit);
            return new GetOrderListCommandResult(data);
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.Default;
        }

        public override GetOrderReturnExtraFieldsCommandResult GetOrderReturnExtraFieldsCommand()
        {
            throw new NotImplementedTemu();
        }

        public override GetOrderReturnListCommandResult GetOrderReturnListCommand(List<int> store_ids, List<string> order_statuses, int limit, RemoteOrSubId startFetchingOrderReturnsFromId = null, int? offset = null)
        {
            throw new NotImplementedTemu();
        }

        public override GetOrderReturnPositionDetailsCommandResult GetOrderReturnPositionDetailsCommand(RemoteOrSubId orderReturnId)
        {
            throw new NotImplementedTemu();
        }

        public override GetOrderStatusesCommandResult GetOrderReturnStatusesCommand()
        {
            throw new NotImplementedTemu();
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            var result = new GetOrdersCommandResult();
            // Orders are fetched one sub id at a time, so one failing lookup does not stop the
            // rest. For sub ids A, B and C where B fails, Orders holds A and C and Errors holds
            // one entry for B. A null sub_ids list throws at the foreach, and an empty list
            // returns the result with nothing added. vat_id_field is not used.
            foreach (var sub_id in sub_ids)
            {
                try
                {
                    var order = _client.GetOrderBySubId(sub_id);
                    result.Orders.Add(order);
                }
                catch (Exception e)
                {
                    // The error is keyed by Order.ComputeSubIdHashCode(sub_id), so callers can
                    // match it to the requested sub id. Its text comes from GetMessage, which
                    // carries both the message and the stack trace, and the exception itself is
                    // kept as inner_exception.
                    result.Errors.Add(new LineError()
                    {
                        id = Order.ComputeSubIdHashCode(sub_id),
                        error = e.GetMessage(),
                        inner_exception = e
                    });
                }
            }

            return result;
        }

        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            throw new NotImplementedTemu();
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            var data = _client.GetOrderStatuses();
            return new GetOrderStatusesCommandResult() { Statuses = data };
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            // Only sub_id reaches the client; order_id plays no part in the URL.
            return _client.GetOrderUrl(sub_id);
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            throw new NotImplementedTemu();
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedTemu();
        }

        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            // Union merges the two id lists and drops duplicates. For example, product_ids [1, 2]
            // and variant_ids [2, 3] give [1, 2, 3]. The client then receives products and
            // variants in one list with nothing to tell them apart. A null list makes Union throw
            // ArgumentNullException. store_id is not used.
            var all_ids = product_ids.Union(variant_ids).ToList();
            return _client.GetProducts(all_ids, include_descriptions, include_images);
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            // Neither store_id nor skip_variable_main_products is passed on; the client returns
            // its full list.
            var data = _client.GetProductListItems();
            return new GetProductsListCommandResult(data);
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedTemu();
        }

        public override string GetReturnOrderUrl(RemoteOrSubId orderReturnId, DateTime? dateTime)
        {
            throw new NotImplementedTemu();
        }

        /// <summary>
        /// This is the set of capabilities the broker reports for this platform: only what its
        /// commands carry out (order returns, shipping numbers, order status changes and
        /// packaging labels are not implemented).
        /// </summary>
        public override Scope GetScope()
        {
            // The quantity and price scopes correspond to the two branches that
            // UpdateProductsCommand carries out.
            var scopes =
                Scope.Categories |
                Scope.OrderStatuses |
                Scope.ProductList |
                Scope.ProductQuantity |
                Scope.ProductPrices |
                Scope.Products
                ;
            return scopes;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            throw new NotImplementedTemu();
        }

        public override Dictionary<string, string> GetSkuFields()
        {
            // Offers one identifier field, keyed by the name of the sku_id enum member and paired
            // with its display label.
            var ivs = new Dictionary<string, string>()
            {
                { Temu.Enum.ProductIdField.sku_id.ToString(), "Kod Sku produktu" }
            };

            return ivs;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedTemu();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults SetOrderReturnFieldsCommand(Dictionary<RemoteOrSubId, string> returnIdVsCorrectionDocumentName)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults SetOrderReturnStatusCommand(RemoteOrSubId[] orderReturnsIds, long newStateId)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            throw new NotImplementedTemu();
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults UpdateProductsCommand(List<Product> products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // All unsupported flags are checked before any client call. A request for quantity and
            // images therefore throws on update_images and sends nothing, rather than updating
            // stock first. The checks run in this order, so the first set flag in the sequence is
            // the one named in the exception.
            if (update_categories)
                throw new NotImplementedTemu(nameof(update_categories));

            if (update_images)
                throw new NotImplementedTemu(nameof(update_images));

            if (update_weight)
                throw new NotImplementedTemu(nameof(update_weight));

            if (update_url)
                throw new NotImplementedTemu(nameof(update_url));

            if (update_status)
                throw new NotImplementedTemu(nameof(update_status));

            if (update_attributes)
                throw new NotImplementedTemu(nameof(update_attributes));

            if (update_short_desc)
                throw new NotImplementedTemu(nameof(update_short_desc));

            if (update_ean)
                throw new NotImplementedTemu(nameof(update_ean));

            if (update_manufacturer)
                throw new NotImplementedTemu(nameof(update_manufacturer));

            // update_name and update_desc are not checked and are not used, so they cause no error
            // and no change. When neither quantity nor price is set, an empty result comes back.
            var res = new CommandResults();
            
            // Each call receives the full product list. Stock runs before prices, so Results holds
            // the stock results followed by the price results.
            if (update_quantity)
            {
                var list = _client.UpdateProductStocks(products);
                res.Results.AddRange(list);
            }
            
            if (update_price)
            {
                var list = _client.UpdateProductPrices(products);
                res.Results.AddRange(list);
            }

            return res;
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedTemu();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedTemu();
        }

        /// <summary>
        /// The method throws before reading order, so no order is uploaded through this adapter.
        /// </summary>
        public override long UploadOrder(Order order)
        {
            throw new NotImplementedTemu();
        }
    }
}
