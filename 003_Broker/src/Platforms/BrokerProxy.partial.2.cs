/*
 * Adapts the broker's common command set to the Valrilix platform through a SOAP client. Either
 * constructor builds a context, from the platform value or from a saved configuration page, and
 * the SOAP client is created from that context the first time a command needs it. Supported
 * commands pass straight through to the client. Most of the rest throw
 * NotImplementedValrilixException, which adds a user-facing message; a few at the end throw a
 * plain NotImplementedException instead. GetScope lists the capabilities the adapter reports to
 * the broker.
 */
using Broker.BrokerTypes;
using ElmeRio;
using ElmeRio.Config;
using System;
using System.Collections.Generic;
using System.Net;
namespace Broker.Platforms
{
    /// <summary>
    /// Adapter for the Valrilix platform over SOAP. Unsupported operations throw
    /// NotImplementedValrilixException, which carries a user-facing message.
    /// </summary>
    public class Valrilix : BrokerProxy
    {
        /// <summary>
        /// Holds the connection context. Both constructors set it before returning, and the lazy
        /// client reads it on its first access.
        /// </summary>
        public ElmeRio.Context context;

        ElmeRio.ValrilixSOAPClient _client;
        /// <summary>
        /// Creates the SOAP client on first access from whatever context is assigned at that
        /// moment, then returns that same instance on every later call.
        /// </summary>
        ElmeRio.ValrilixSOAPClient client
        {
            get
            {
                if (_client == null)
                {
                    _client = new ElmeRio.ValrilixSOAPClient(this.context);
                }

                return _client;
            }
        }

        /// <summary>
        /// Builds an adapter for a platform value. Any value other than Valrilix is rejected, so an
        /// instance made this way always targets Valrilix.
        /// </summary>
        public Valrilix(StorePlatform storePlatform)
            : base(storePlatform)
        {
            // Both enum values are compared as integers; on a mismatch the exception message names
            // both platforms through the "F" (name) format.
            if ((int)storePlatform != (int)StorePlatform.Valrilix)
                throw new Exception(String.Format("Próba użyca platformy {0:F} z {1:F}", storePlatform, StorePlatform.Valrilix));

            // SecurityProtocol is static, so this applies to every connection the process opens
            // afterwards, not only to this adapter's.
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            this.context = new ElmeRio.Context(storePlatform, true);
        }

        public Valrilix(ConfigPage configPage)
            : base(configPage)
        {
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // The explicit cast throws InvalidCastException if the page is not a
            // ConnectionSettings; the context then comes from the saved settings rather than from
            // a platform value.
            var connectionSettings = (ConnectionSettings)configPage;

            this.context = connectionSettings.GetBrokerContext();
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedValrilixException();
        }

        /// <summary>
        /// Only the product list reaches the client; ExtendedProperties, IndividualPrices and
        /// store_id are not used.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            return client.CreateProducts(Products);
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedValrilixException();
        }

        public override void Dispose() { }

        /// <summary>
        /// Returns an empty array, so this platform offers no advanced settings.
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new AdvancedConfigItem[] { };
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedValrilixException();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedValrilixException();
        }

        public override ConfigPage GetConfigPage()
        {
            // The platform is fixed to Valrilix instead of copied from the instance, since the
            // constructor accepts no other platform.
            return new ElmeRio.Config.ConnectionSettings()
            {
                storePlatform = StorePlatform.Valrilix,
            };
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedValrilixException();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedValrilixException();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedValrilixException();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedValrilixException();
        }

        /// <summary>
        /// The client receives only the statuses and the limit; store_ids is ignored.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            return client.GetOrderList(order_statuses, limit);
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.PostPackage_field1;
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedValrilixException();
        }

        /// <summary>
        /// Only the ids are forwarded; vat_id_field is ignored.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            return client.GetOrders(order_ids);
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            return client.GetOrderStatuses();
        }

        /// <summary>
        /// Trailing slashes are trimmed so the join has exactly one. For example, a service_url
        /// ending in "/" with order_id 42 yields the same base followed by
        /// "/_admin/Orders/OrderDetails.aspx?id=42". sub_id is unused.
        /// </summary>
        public override string GetOrderUrl(long order_id, string sub_id)
        {
            return context.service_url.TrimEnd('/') + $"/_admin/Orders/OrderDetails.aspx?id={order_id}";
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            return client.GetPaymentMethods();
        }

        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            throw new NotImplementedValrilixException();
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            throw new NotImplementedValrilixException();
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedValrilixException();
        }

        /// <summary>
        /// Eight flags are combined with bitwise OR; categories, customers and images are not among
        /// them.
        /// </summary>
        public override Scope GetScope()
        {
            return
                Scope.OrderList |
                Scope.Orders |
                Scope.OrderStatuses |
                Scope.OrderStatusUpdate |
                Scope.PaymentMethods |
                Scope.ShippingMethods |
                Scope.Products |
                Scope.ProductUpdate;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            return client.GetShippingMethods();
        }

        /// <summary>
        /// Keys are the Context.ProductIdentification enum names produced by the "F" format, here
        /// "SKU" and "EAN"; the values are display labels.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            var r = new Dictionary<string, string>();

            r[Context.ProductIdentification.SKU.ToString("F")] = "SKU (nr katalogowy)";
            r[Context.ProductIdentification.EAN.ToString("F")] = "EAN";

            return r;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedValrilixException();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            return client.SetOrderStatus(OrderStatusFlags);
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            throw new NotImplementedValrilixException();
        }

        /// <summary>
        /// Each flag for an unsupported field throws at once, tested in the order images,
        /// categories, URL, status, attributes, EAN, so a call that sets several reports only the
        /// first. The exception names that field in Polish.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            if (update_images)
            {
                throw new NotImplementedValrilixException("Zdjęcia");
            }

            if (update_categories)
            {
                throw new NotImplementedValrilixException("Kategorie");
            }

            if (update_url)
            {
                throw new NotImplementedValrilixException("Adresy URL");
            }

            if (update_status)
            {
                throw new NotImplementedValrilixException("Statusy");
            }

            if (update_attributes)
            {
                throw new NotImplementedValrilixException("Atrybuty");
            }

            if (update_ean)
            {
                throw new NotImplementedValrilixException("Kody kreskowe");
            }

            // The client takes the remaining flags in a different order from this method's
            // parameters (price, quantity, name, desc, short desc, weight, manufacturer), so check
            // positions when changing either signature. ExtendedProperties, IndividualPrices and
            // store_ids are not passed.
            return client.UpdateProductsCommand(Products, update_price, update_quantity, update_name, update_desc, update_short_desc, update_weight, update_manufacturer);
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedValrilixException();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedValrilixException();
        }

        /// <summary>
        /// Nested exception for Valrilix commands that are not supported. It derives from
        /// NotImplementedException, so callers that catch the base type catch it too.
        /// </summary>
        public class NotImplementedValrilixException : NotImplementedException
        {
            /// <summary>
            /// Static, so the text is built once when the type is first used, with the platform
            /// name formatted through "F".
            /// </summary>
            static string message = String.Format("Nie zaimplementowano dla platformy {0:F}. Jeśli jesteś zainteresowany tą funkcjonalnością, skontaktuj się z dostawca.example.", StorePlatform.Valrilix);

            public NotImplementedValrilixException()
                : base(message)
            {
            }

            /// <summary>
            /// Puts the feature name in single quotes ahead of the shared message; for example
            /// "Kategorie" gives "'Kategorie': " followed by the message.
            /// </summary>
            public NotImplementedValrilixException(string f)
                : base(String.Format("'{0}': ", f) + message)
            {
            }
        }

        /// <summary>
        /// This method and the three after it throw a plain NotImplementedException, which lacks
        /// the user-facing message of the nested exception.
        /// </summary>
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
