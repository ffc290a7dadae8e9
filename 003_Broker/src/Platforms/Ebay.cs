/*
 * Exposes an eBay client through the BrokerProxy command interface. Only order reads, status and
 * payment-method lists, and marking orders complete reach the EbayClient; the remaining commands
 * throw NotImplementedException or return fixed values. Both constructors build a Context and then
 * an EbayClient from it, so every client call runs against the settings chosen at construction.
 * GetConfigPage and the ConfigPage constructor form a pair: the page it hands out is the type that
 * constructor casts back. Multi-item commands loop per item and record one item's failure as an
 * error or failed result instead of stopping the batch.
 */
using Broker.BrokerTypes;
using Ebay;
using Ebay.Client;
using Ebay.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Broker.Platforms
{
    class Ebay : BrokerProxy
    {
        /// <summary>
        /// Set once in a constructor and passed to the client; it is not read again afterwards.
        /// </summary>
        Context context;
        /// <summary>
        /// The only route to the platform; the order, status, payment and completion commands all
        /// go through it.
        /// </summary>
        EbayClient client;

        /// <summary>
        /// Message for the NotImplementedException thrown by most unsupported commands; some of the
        /// later overrides throw without it.
        /// </summary>
        static string not_implemented_reason = "Ta funkcja obecnie nie jest dostępna dla platformy 'Ebay'. Jeśli jesteś zainteresowany, skontaktuj się z Lantalio.pl";

        /// <summary>
        /// The Context is always built with StorePlatform.Ebay, whatever storePlatform holds; the
        /// argument reaches only the base class.
        /// </summary>
        public Ebay(StorePlatform storePlatform) : base(storePlatform)
        {
            context = new Context(StorePlatform.Ebay, true);
            client = new EbayClient(context, true);
        }

        /// <summary>
        /// The cast throws InvalidCastException unless configPage is this namespace's
        /// ConnectionSettings, such as the page GetConfigPage returns.
        /// </summary>
        public Ebay(ConfigPage configPage) : base(configPage)
        {
            var cs = (ConnectionSettings)configPage;
            context = cs.GetBrokerContext();
            client = new EbayClient(context, true);
        }

        /// <summary>
        /// Null marker storage: this proxy keeps no record of which orders were already handled.
        /// </summary>
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.Null;
        }
        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedException(not_implemented_reason);
        }
        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults CreateProductsCommand(List<Broker.BrokerTypes.Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Nothing is released here; the client and context live as long as the proxy.
        /// </summary>
        public override void Dispose()
        {
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Copies the proxy's storePlatform into a new settings page; the ConfigPage constructor
        /// above accepts this page back.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            ConnectionSettings settings = new ConnectionSettings();
            settings.storePlatform = this.storePlatform;
            return settings;
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Queries the client once per status, each capped at limit, then merges the lists.
        /// store_ids is not passed on, and an empty order_statuses yields an empty list.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            var result = new GetOrderListCommandResult();
            result.Orders = new List<OrderListItem>();
            foreach (var status in order_statuses)
            {
                var orders = client.GetOrderList(status, limit);
                // AddRange does not de-duplicate, so an order the client returns under two
                // statuses appears twice in the merged list.
                result.Orders.AddRange(orders);
            }
            // Each status may return up to limit orders, so the merge can exceed limit. Example:
            // two statuses and limit 50 can fetch 100 orders; sorting newest first and taking 50
            // keeps the 50 most recent across both.
            result.Orders = result.Orders.OrderByDescending(o => o.date).Take(limit).ToList();
            return result;
        }
        /// <summary>
        /// Fetches each id separately, so one failing order does not stop the others. Successful
        /// orders keep input order; failures go to Errors.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            var result = new GetOrdersCommandResult();
            result.Errors = new List<LineError>();
            result.Orders = new List<Order>();
            foreach (var order_id in order_ids)
            {
                try
                {
                    var eorder = client.GetOrderById(order_id);
                    result.Orders.Add(eorder);
                }
                catch (Exception e)
                {
                    // Keeps the exception object as inner_exception next to its message, so
                    // callers can inspect the full failure.
                    result.Errors.Add(new LineError { id = order_id, error = e.Message, inner_exception = e });
                }
            }
            return result;
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            var result = new GetOrderStatusesCommandResult();
            // Copies the client's sequence into a new list, so later changes to the client's
            // collection do not affect the result.
            result.Statuses = new List<IdNamePair>(client.GetOrderStatuses());
            return result;
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            var result = new GetPaymentMethodsCommandResult();
            result.Payments = new List<IdNamePair>(client.GetPaymentMethods());
            return result;
        }

        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Sends each flag to CompleteOrder on its own and builds one result per flag, keyed by
        /// order_id.
        /// </summary>
        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            var results = new CommandResults();
            foreach (var flag in OrderStatusFlags)
            {
                var result = new CommandResult();
                result.id = flag.order_id;
                try
                {
                    client.CompleteOrder(flag);

                    result.success = true;
                }
                catch (Exception e)
                {
                    // A failed call marks this order unsuccessful with the exception message, and
                    // the loop moves on to the next flag.
                    result.success = false;
                    result.message = e.Message;
                }
                finally
                {
                    // Adding in finally gives each flag exactly one result, whether or not
                    // completion succeeded. Results keep the input order.
                    results.Results.Add(result);
                }
            }

            return results;
        }
        
        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Does no work and returns an empty result set rather than throwing, unlike most
        /// unsupported commands.
        /// </summary>
        public override CommandResults UpdateFinalVariantDataCommand()
        {
            return new CommandResults();
        }

        public override CommandResults UpdateProductsCommand(List<Broker.BrokerTypes.Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedException();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedException(not_implemented_reason);
        }


        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override Broker.BrokerTypes.Scope GetScope()
        {
            // Web scope, where the FTP proxy reports Local.
            return Broker.BrokerTypes.Scope.Web;
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedException(not_implemented_reason);
        }
        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedException(not_implemented_reason);
        }
        public override Dictionary<string, string> GetSkuFields()
        {
            // A single SKU entry whose key and value are the same string.
            return new Dictionary<string, string> { { "SKU", "SKU" } };
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same per-item pattern as GetOrdersCommand, but it looks orders up by string sub_id
        /// instead of numeric id.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            var result = new GetOrdersCommandResult();
            result.Errors = new List<LineError>();
            result.Orders = new List<Order>();
            foreach (var sub_id in sub_ids)
            {
                try
                {
                    var eorder = client.GetOrderBySubId(sub_id);
                    result.Orders.Add(eorder);
                }
                catch (Exception e)
                {
                    // LineError needs a numeric id, so the sub_id's hash code stands in for it.
                    // Hash codes can collide, so the id alone may not identify the sub_id that
                    // failed.
                    result.Errors.Add(new LineError { id = sub_id.GetHashCode(), error = e.Message, inner_exception = e });
                }
            }
            return result;
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedException();
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            throw new NotImplementedException();
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedException();
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            throw new NotImplementedException();
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedException();
        }
    }
}
