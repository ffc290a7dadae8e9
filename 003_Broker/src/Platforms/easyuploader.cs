/*
 * Adapts one store platform to the broker's shared command interface by forwarding each handled
 * command to a single EasyUploaderClient built over a Context. Either constructor creates that
 * context, from a store platform value or from a settings page, and then wraps it in the client.
 * Commands that carry extra filters or options pass on only the arguments the client accepts.
 * GetScope, GetSkuFields and GetOrderMarkerStorage return fixed answers without calling the
 * client. NotImplementedEasyUploader gives callers a platform-specific message for commands or
 * update options this adapter rejects.
 */
using System.Collections.Generic;
using CommandResult = Broker.BrokerTypes.CommandResult;
using CommandResults = Broker.BrokerTypes.CommandResults;
using ConfigPage = Broker.BrokerTypes.ConfigPage;
using Customer = Broker.BrokerTypes.Customer;
using CustomerDiscount = Broker.BrokerTypes.CustomerDiscount;
using EasyUploaderClient = EasyUploader.Client.EasyUploaderClient;
using GetCategoriesCommandResult = Broker.BrokerTypes.GetCategoriesCommandResult;
using GetCustomerGroupsCommandResult = Broker.BrokerTypes.GetCustomerGroupsCommandResult;
using GetCustomersCommandResult = Broker.BrokerTypes.GetCustomersCommandResult;
using GetEnvitonmentStatusResult = Broker.BrokerTypes.GetEnvitonmentStatusResult;
using GetLanguagesCommandResult = Broker.BrokerTypes.GetLanguagesCommandResult;
using GetOrderListCommandResult = Broker.BrokerTypes.GetOrderListCommandResult;
using GetOrderStatusesCommandResult = Broker.BrokerTypes.GetOrderStatusesCommandResult;
using GetOrdersCommandResult = Broker.BrokerTypes.GetOrdersCommandResult;
using GetPaymentMethodsCommandResult = Broker.BrokerTypes.GetPaymentMethodsCommandResult;
using GetProductListCommandResult = Broker.BrokerTypes.GetProductsListCommandResult;
using GetProductsCommandResult = Broker.BrokerTypes.GetProductsCommandResult;
using GetShippingMethodsCommandResult = Broker.BrokerTypes.GetShippingMethodsCommandResult;
using GetStoresCommandResult = Broker.BrokerTypes.GetStoresCommandResult;
using IndividualPrice = Broker.BrokerTypes.IndividualPrice;
using NotImplementedException = System.NotImplementedException;
using Order = Broker.BrokerTypes.Order;
using OrderImportFlag = Broker.BrokerTypes.OrderImportFlag;
using OrderInvoice = Broker.BrokerTypes.OrderInvoice;
using OrderMarkerStorage = Broker.BrokerTypes.OrderMarkerStorage;
using OrderStatusFlag = Broker.BrokerTypes.OrderStatusFlag;
using Product = Broker.BrokerTypes.Product;
using ProductPack = Broker.BrokerTypes.ProductPack;
using ProductSymbolAssignment = Broker.BrokerTypes.ProductSymbolAssignment;
using Scope = Broker.BrokerTypes.Scope;
using SetCustomerStatusItem = Broker.BrokerTypes.SetCustomerStatusItem;
using TestCommandResult = Broker.BrokerTypes.TestCommandResult;
using UpgradeBrokerCommandItem = Broker.BrokerTypes.UpgradeBrokerCommandItem;
using VariableProduct = Broker.BrokerTypes.VariableProduct;
using ConnectionSettings = EasyUploader.Config.ConnectionSettings;
using Context = EasyUploader.Context;

namespace Broker.Platforms
{
    class EasyUploader : BrokerProxy
    {
        /// <summary>
        /// Built once in a constructor and shared with the client, so platform and connection state
        /// live here rather than in the adapter.
        /// </summary>
        private Context context;
        /// <summary>
        /// Every forwarding method goes through this client, which is created from the same context
        /// in both constructors.
        /// </summary>
        private EasyUploaderClient client;

        /// <summary>
        /// The context is built straight from the platform value; the second argument is passed as
        /// true.
        /// </summary>
        public EasyUploader(global::StorePlatform storePlatform) : base(storePlatform)
        {
            this.context = new Context(storePlatform, true);
            this.client = new EasyUploaderClient(this.context);
        }

        /// <summary>
        /// Rebuilds the context from connection settings a user filled in. This constructor pairs
        /// with GetConfigPage, which hands out the ConnectionSettings instance that normally comes
        /// back here.
        /// </summary>
        public EasyUploader(ConfigPage configPage) : base(configPage)
        {
            // Casting through object makes this a run-time check, so a config page that is not
            // ConnectionSettings raises InvalidCastException before any context or client is
            // created.
            ConnectionSettings settings = (ConnectionSettings)(object)configPage;
            this.context = settings.GetBrokerContext();
            this.client = new EasyUploaderClient(this.context);
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            // The assignment list goes to the client unchanged, and the client's results are
            // returned as they are.
            return this.client.AssignProductSymbol(assignments);
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedEasyUploader();
        }
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            // Only the products and their extended properties are handed to the client for
            // creation.
            return this.client.CreateProducts(Products, ExtendedProperties);
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedEasyUploader();
        }

        public override void Dispose()
        {
            
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedEasyUploader();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            return this.client.GetCategories();
        }

        /// <summary>
        /// Returns a blank settings page that carries only the current storePlatform, which the
        /// base page type needs so it knows which platform it configures.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            ConnectionSettings settings = new ConnectionSettings();
            ((ConfigPage)settings).storePlatform = this.storePlatform;

            return settings;
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedEasyUploader();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedEasyUploader();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedEasyUploader();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedEasyUploader();
        }

        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            // Store ids, status names and the limit are forwarded unchanged, so any filtering
            // happens inside the client.
            return this.client.GetOrderList(store_ids, order_statuses, limit);
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            // A fixed Skipped value, returned without consulting the client or any state.
            return OrderMarkerStorage.Skipped;
        }

        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            // Only the order ids are forwarded.
            return this.client.GetOrders(order_ids);
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            return this.client.GetOrderStatuses();
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            return this.client.GetPaymentMethods();
        }

        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            // Product ids and the description and image switches are forwarded; variant ids and
            // store id are not part of the client call.
            return this.client.GetProducts(product_ids, include_descriptions, include_images);
        }

        public override GetProductListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            // The client call takes no arguments, so the listing does not depend on store_id or
            // skip_variable_main_products.
            return this.client.GetProductsList();
        }

        public override Scope GetScope()
        {
            // Combines Scope flags with bitwise OR to declare the areas this adapter handles:
            // products, orders, statuses, payments and shippings.
            return Scope.Products | Scope.Orders | Scope.Statuses | Scope.Payments | Scope.Shippings;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            return this.client.GetShippingMethods();
        }

        public override Dictionary<string, string> GetSkuFields()
        {
            // Keys are field identifiers and values are Polish display labels, meaning product
            // code for KOD and barcode for EAN. A new instance is built on each call, so callers
            // may change it freely.
            return new Dictionary<string, string>()
            {
                {"KOD", "Kod towaru" },
                {"EAN", "Kod kreskowy" }
            };
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedEasyUploader();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            // The import flags go to the client unchanged, and the client's per-order results are
            // returned.
            return this.client.SetOrdersAsImported(OrderImportFlags);
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            // The status flags are forwarded as a batch, and results come back from the client
            // unchanged.
            return this.client.SetOrderStatus(OrderStatusFlags);
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            // Returns an empty result set at once, so callers see nothing done and nothing failed.
            return new CommandResults();
        }

        /// <summary>
        /// Rejects update options the client cannot apply before any work starts. No product is
        /// sent to the client when an exception is thrown.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // Checks run in a fixed order, and the first requested unsupported option wins. For
            // example, with update_status and update_url both true, the message names status
            // updates, and the URL option is never reached.
            if(update_status)
                throw new NotImplementedEasyUploader("aktualizacja statusów");
            if (update_attributes)
                throw new NotImplementedEasyUploader("aktualizacja atrybutów");
            if (update_short_desc)
                throw new NotImplementedEasyUploader("aktualizacja krótkich opisów");
            if (update_manufacturer)
                throw new NotImplementedEasyUploader("aktualizacja producentów");
            if (update_url)
                throw new NotImplementedEasyUploader("aktualizacja adresów URL");
            // IndividualPrices and store_ids are not passed to the client.
            return this.client.UpdateProducts(Products, ExtendedProperties, update_name, update_desc, update_price, update_quantity, update_images, update_categories, update_weight, update_ean);
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedEasyUploader();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedEasyUploader();
        }

        /// <summary>
        /// Deriving from NotImplementedException lets existing handlers for that type catch these
        /// errors as well, while the message names the platform.
        /// </summary>
        public class NotImplementedEasyUploader : NotImplementedException
        {
            /// <summary>
            /// The F format specifier renders the StorePlatform.EasyUploader enum value by name, so
            /// the Polish message names the platform rather than a number.
            /// </summary>
            public NotImplementedEasyUploader() : base(string.Format("Nie zaimplementowano dla platformy {0:F}. Jeśli jesteś zainteresowany tą funkcjonalnością, skontaktuj się z support.example", global::StorePlatform.EasyUploader))
            {
                
            }
            /// <summary>
            /// The method argument is a feature description placed in quotes in the message.
            /// UpdateProducts passes Polish phrases such as updating statuses or attributes.
            /// </summary>
            public NotImplementedEasyUploader(string method) : base(string.Format("Metoda '{0}' nie zaimplementowana dla platformy {1:F}. Jeśli jesteś zainteresowany tą funkcjonalnością, skontaktuj się z support.example", method, global::StorePlatform.EasyUploader))
            {

            }
        }

        public override IEnumerable<Broker.BrokerTypes.AdvancedConfigItem> GetAdvancedConfigItems()
        {
            throw new NotImplementedException();
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedException();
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

        public override Broker.BrokerTypes.JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<global::IdNamePair> GetAvailableTags()
        {
            throw new NotImplementedException();
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedException();
        }
    }
}
