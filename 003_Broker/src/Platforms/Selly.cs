/*
 * Adapts the broker proxy commands to a Selly store by passing supported ones to a SellyClient and
 * throwing NotImplementedSelly for the rest. Either constructor builds a Selly context and one
 * client over it, and keeps the context so the payment and shipping method queries can read their
 * limits from it. Product reads and writes, categories, order lists, order details and order
 * status changes go through the client. Fetched orders are then changed in place so that country
 * values longer than two characters become ISO codes through CountryNamesTranslations. Product
 * updates reject images, attributes, URLs and manufacturers before the client is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Broker.BrokerHelpers;
using Broker.BrokerTypes;
using Selly.Client;
using Selly.Config;

namespace Broker.Platforms
{
    public class Selly : BrokerProxy
    {
        /// <summary>
        /// Context shared with the client and read again later for the payment and shipping method
        /// limits.
        /// </summary>
        private global::Selly.Context context;
        /// <summary>
        /// Created in each constructor and returned by GetClient, so every delegated command uses
        /// this same client instance.
        /// </summary>
        private SellyClient _client;

        public Selly(StorePlatform storePlatform) : base(storePlatform)
        {
            this.storePlatform = storePlatform;
            // Built with a literal true argument instead of settings from a config page; the
            // client on the next line wraps this context.
            context = new global::Selly.Context(true);
            _client = new global::Selly.Client.SellyClient(context);
        }

        private SellyClient GetClient()
        {
            return _client;
        }

        public Selly(ConfigPage configPage) : base(configPage)
        {
            // Expects the ConnectionSettings page produced by GetConfigPage; any other ConfigPage
            // type makes this cast fail.
            var settings = (global::Selly.Config.ConnectionSettings)configPage;
            // The context comes from the saved connection settings, and a new client is then built
            // around it.
            this.context = settings.GetBrokerContext();
            _client = new global::Selly.Client.SellyClient(context);
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip,bool overwrite)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            // Only the product list reaches the client; ExtendedProperties, IndividualPrices and
            // store_id are not passed on.
            return GetClient().CreateProducts(Products);
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedSelly();
        }

        public override void Dispose()
        {
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedSelly();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            // The client call takes no store argument, so store_id does not narrow the categories.
            return GetClient().GetCategories();
        }

        public override ConfigPage GetConfigPage()
        {
            return new global::Selly.Config.ConnectionSettings();
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedSelly();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedSelly();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedSelly();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedSelly();
        }

        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            // A null or empty status filter returns an empty result without contacting the client;
            // store_ids play no part in the filtering.
            if (order_statuses == null || !order_statuses.Any()) return new GetOrderListCommandResult();
            return GetClient().GetOrderList(order_statuses, limit);
        }
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            // Reports that order markers cannot be stored on this platform.
            return OrderMarkerStorage.NotSupported;
        }
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            // vat_id_field is not forwarded; the client returns orders whose addresses are then
            // normalized in place.
            GetOrdersCommandResult GetOrdersCommandResult = GetClient().GetOrders(order_ids);

            foreach (var order in GetOrdersCommandResult.Orders)
            {
                // A country value longer than two characters, such as the full name Germany, is
                // translated by GetIsoCode. A two-letter code like DE is left unchanged, and so is
                // a missing address or code, because null makes the comparison false.
                if (order.CustomerShipping?.country_iso_code?.Length > 2)
                {
                    order.CustomerShipping.country_iso_code = CountryNamesTranslations.GetIsoCode(order.CustomerShipping.country_iso_code);
                }
                // The payment address gets the same check on its own, separately from the shipping
                // address.
                if (order.CustomerPayment?.country_iso_code?.Length > 2)
                {
                    order.CustomerPayment.country_iso_code = CountryNamesTranslations.GetIsoCode(order.CustomerPayment.country_iso_code);
                }
            }
            
            return GetOrdersCommandResult;
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            return GetClient().GetOrderStatuses();
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            // The limit is read from the constructor's context each time this is called.
            return GetClient().GetPaymentMethods(context.get_payment_methods_limit);
        }

        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            // All filters and flags are forwarded unchanged to the client.
            return GetClient().GetProducts(product_ids, variant_ids, include_descriptions, include_images, store_id);
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            // The client call takes no arguments, so store_id and skip_variable_main_products have
            // no effect here.
            return GetClient().GetProductList();
        }

        /// <summary>
        /// Advertises only availability, price and name, matching what UpdateProductsCommand
        /// accepts.
        /// </summary>
        public override Scope GetScope()
        {
            // The flags are combined with bitwise OR into one Scope value.
            return Scope.Produkty_Dostępność
                | Scope.Produkty_Cena
                | Scope.Produkty_Nazwa;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            // The context's shipping limit is passed, just as the payment method query passes its
            // own limit.
            return GetClient().GetShippingMethods(context.get_shipping_methods_limit);
        }

        public override Dictionary<string, string> GetSkuFields()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            // Each name in the ProductIdFields enum becomes both key and value; for example, a
            // member named X gives the entry X -> X. Enum names are distinct, so Add never meets a
            // duplicate key.
            var fields = Enum.GetNames(typeof(global::Selly.Context.ProductIdFields)).ToList();
            fields.ForEach(field => ret.Add(field, field));
            return ret;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedSelly();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            // The whole list of status flags goes to the client in one call.
            return GetClient().SetOrderStatuses(OrderStatusFlags);
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // Unsupported update kinds are checked in this order before any data is sent, and the
            // first flag that is set decides which feature name the exception carries.
            if (update_images) throw new NotImplementedSelly("Zdjęcia");
            if (update_attributes) throw new NotImplementedSelly("Atrybuty");
            if (update_url) throw new NotImplementedSelly("Adresy URL");
            if (update_manufacturer) throw new NotImplementedSelly("Producenci");
            // The remaining flags are forwarded; ExtendedProperties, IndividualPrices and
            // store_ids are not used by this call.
            return GetClient().UpdateProducts(Products, update_name, update_desc, update_price, update_quantity, update_weight, update_status, update_short_desc, update_ean, update_categories);
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedSelly();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedSelly();
        }

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            // Three advanced settings are declared, each with a key, a Polish label and the same
            // value type.
            return new[]
            {
                new AdvancedConfigItem("SellyGetShippingMethodsLimit", "Limit zamówień do przeszukania pod kątem metod dostawy", (AdvancedConfigItem.ValueType)16),
                new AdvancedConfigItem("SellyGetPaymentMethodsLimit", "Limit zamówień do przeszukania pod kątem metod płatności", (AdvancedConfigItem.ValueType)16),
                new AdvancedConfigItem("SellyDefaultUnitId", "Identyfikator domyślnej jednostki miary", (AdvancedConfigItem.ValueType)16),
            };
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            // Errors from the sub-id lookups are collected here first, so they come before any
            // errors from the order fetch.
            var ret = new GetOrdersCommandResult();
            var order_ids = new List<long>();
            // Sub-ids are resolved one at a time; a null list makes this foreach throw.
            foreach (var sub_id in sub_ids)
            {
                try
                {
                    order_ids.Add(GetClient().GetOrderId(sub_id));
                }
                catch (Exception e)
                {
                    // A failed lookup is recorded under the hash from Order.ComputeSubIdHashCode,
                    // with the exception kept, and the loop moves on. For example, three sub-ids
                    // with one failure give one LineError and two ids to fetch.
                    ret.Errors.Add(new LineError() { id = Order.ComputeSubIdHashCode(sub_id), error = e.Message, inner_exception = e });
                    continue;
                }
            }

            // The fetch runs with whatever ids were resolved, including an empty list when every
            // lookup failed.
            GetOrdersCommandResult result = GetClient().GetOrders(order_ids);
            // Orders come only from the fetch result, and the country normalization below matches
            // GetOrdersCommand.
            ret.Orders = result.Orders;
            foreach (var order in ret.Orders)
            {
                if (order.CustomerShipping?.country_iso_code?.Length > 2)
                {
                    order.CustomerShipping.country_iso_code = CountryNamesTranslations.GetIsoCode(order.CustomerShipping.country_iso_code);
                }
                if (order.CustomerPayment?.country_iso_code?.Length > 2)
                {
                    order.CustomerPayment.country_iso_code = CountryNamesTranslations.GetIsoCode(order.CustomerPayment.country_iso_code);
                }
            }
            // Errors reported by the fetch are kept alongside the lookup errors in the returned
            // result.
            ret.Errors.AddRange(result.Errors);

            return ret;
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            return GetClient().GetProductUrl(product_id, is_variant);
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            // Only order_id identifies the order; sub_id is not passed to the client.
            return GetClient().GetOrderUrl(order_id);
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedSelly();
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedSelly();
        }

        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            // No tags are offered; the result is an empty array, not null.
            return new IdNamePair[0];
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedSelly();
        }
    }
}
