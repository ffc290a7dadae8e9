/*
 * Adapts the Skyshop store platform to the broker's common BrokerProxy interface. Each constructor
 * builds a SkyshopClient.Context, either from the store platform or from a ConnectionSettings
 * config page. The SkyshopClient is created only on first use through the client property, and
 * Dispose releases it. Order and product reads, order status changes, payment methods, the
 * connection test and price or quantity updates are forwarded to that client. Most other commands
 * throw NotImplementedSkyshopException, so callers get a readable message instead of a result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Broker;
using Broker.BrokerTypes;
using System.Net.Cache;
using System.Windows.Forms;
using Broker.Helpers;
using SkyshopClient.Config;

namespace Broker.Platforms
{
    /// <summary>
    /// Answers the platform-neutral broker commands for Skyshop. It either delegates to a lazily
    /// created SkyshopClient or rejects the command with NotImplementedSkyshopException.
    /// </summary>
    public class Skyshop : BrokerProxy
    {
        /// <summary>
        /// Backing field for the client property. It is null until the first command needs the
        /// client, and null again after Dispose.
        /// </summary>
        SkyshopClient.SkyshopClient _client;
        /// <summary>
        /// Builds the client on first access from the context set by the constructor. Commands that
        /// only throw or return local data never open a client.
        /// </summary>
        SkyshopClient.SkyshopClient client
        {
            get
            {
                if (_client == null)
                {
                    _client = new SkyshopClient.SkyshopClient(context);
                }
                return _client;
            }
        }
        /// <summary>
        /// Connection context shared by every client instance this proxy creates. It is assigned
        /// once in whichever constructor runs.
        /// </summary>
        SkyshopClient.Context context;
        /// <summary>
        /// Builds the context directly from the platform value.
        /// </summary>
        public Skyshop(StorePlatform storePlatform)
            : base(storePlatform)
        {
            this.context = new SkyshopClient.Context(storePlatform, true);
            // SecurityProtocol is a process-wide ServicePointManager setting. Setting it here,
            // before any client exists, makes all later connections in the process use TLS 1.2,
            // not only Skyshop ones.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.storePlatform = storePlatform;
        }
        /// <summary>
        /// Expects the ConnectionSettings page that GetConfigPage returns. Any other ConfigPage
        /// subtype makes the cast below throw InvalidCastException.
        /// </summary>
        public Skyshop(ConfigPage configPage)
            : base(configPage)
        {
            // The context comes from the settings page itself, so the connection details are
            // whatever the user entered there.
            SkyshopClient.Config.ConnectionSettings cp = (SkyshopClient.Config.ConnectionSettings)configPage;
            context = cp.GetBrokerContext();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }


        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedSkyshopException();
        }

        /// <summary>
        /// Safe to call more than once because the field is cleared after disposal. A command run
        /// after Dispose reads the client property again and gets a new client built from the same
        /// context.
        /// </summary>
        public override void Dispose()
        {
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
        }

        /// <summary>
        /// Declares three integer settings that can be tuned for this platform. The first line of
        /// each is the key and the second is its display label.
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new AdvancedConfigItem[]{
                new AdvancedConfigItem("SkyshopMaxOrderPages", "Skyshop - maksymalna ilość stron zamówień do pobrania", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("SkyshopMaxProductPages", "Skyshop - maksymalna ilość stron produktów do pobrania", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("SkyshopRequestRate", "Skyshop - maksymalna ilość zapytań na sekundę", AdvancedConfigItem.ValueType.INTEGER)
            };
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedSkyshopException();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedSkyshopException();
        }

        /// <summary>
        /// Returns a settings page preset to the Skyshop platform. Passing it back to the
        /// ConfigPage constructor yields a working proxy.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            return new SkyshopClient.Config.ConnectionSettings { storePlatform = StorePlatform.Skyshop };
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedSkyshopException();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedSkyshopException();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedSkyshopException();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedSkyshopException();
        }

        /// <summary>
        /// Only the status filter and the limit reach the client.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            return client.GetOrderList(
                    order_statuses,
                    limit
                );
        }

        /// <summary>
        /// Uses the broker's default storage for order markers.
        /// </summary>
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.DEFAULT;
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedSkyshopException();
        }

        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            // The client looks orders up by their numeric ids.
            return client.GetOrdersById(order_ids);
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            return client.GetOrderStatuses();
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            return client.GetPaymentMethods();
        }

        /// <summary>
        /// Descriptions and images are fetched only when the matching flag asks for them.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            return client.GetProducts(
                product_ids,
                variant_ids,
                include_descriptions,
                include_images);
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            return client.GetProductList();
        }

        /// <summary>
        /// Combines two Scope flags: the standard editable features and orders.
        /// </summary>
        public override Scope GetScope()
        {
            return Scope.StandardEditable | Scope.Orders;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            throw new NotImplementedSkyshopException();
        }

        /// <summary>
        /// Offers each member of the context's ProductIdentification enum as a selectable SKU
        /// field. Each member's name is used as both key and label.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            // Enum.GetValues returns every declared value, aliases included.
            Array arr = Enum.GetValues(typeof(SkyshopClient.Context.ProductIdentification));
            Dictionary<string, string> ret = new Dictionary<string, string>();

            foreach (SkyshopClient.Context.ProductIdentification item in arr)
            {
                // Format "F" gives the member name, so a member named Code maps "Code" to "Code".
                // The indexer overwrites rather than throws, so an aliased value that formats to
                // an existing name does not fail.
                ret[item.ToString("F")] = item.ToString("F");
            }
            return ret;
        }
        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedSkyshopException();
        }
        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            return client.SetOrderStatuses(OrderStatusFlags);
        }

        public override TestCommandResult TestCommand()
        {
            return client.Test();
        }

        /// <summary>
        /// Returns an empty result set without contacting the store.
        /// </summary>
        public override CommandResults UpdateFinalVariantDataCommand()
        {
            return new CommandResults();
        }

        /// <summary>
        /// Only price and quantity can be written to Skyshop. Each other update flag is checked in
        /// turn, and the first one set throws with a label naming that field before the client is
        /// touched.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // Example: with update_name and update_price both true, this check throws and no
            // prices are sent.
            if (update_name)
            {
                throw new NotImplementedSkyshopException("nazwy");
            }
            if (update_desc)
            {
                throw new NotImplementedSkyshopException("opisy");
            }
            if (update_images)
            {
                throw new NotImplementedSkyshopException("zdjęcia");
            }
            if (update_categories)
            {
                throw new NotImplementedSkyshopException("kategorie");
            }
            if (update_url)
            {
                throw new NotImplementedSkyshopException("SEO URL");
            }
            if (update_status)
            {
                throw new NotImplementedSkyshopException("statusy");
            }
            if (update_attributes)
            {
                throw new NotImplementedSkyshopException("atrybuty");
            }
            if (update_short_desc)
            {
                throw new NotImplementedSkyshopException("krótkie opisy");
            }
            if (update_ean)
            {
                throw new NotImplementedSkyshopException("kody kreskowe");
            }
            if (update_manufacturer)
            {
                throw new NotImplementedSkyshopException("producenci");
            }
            if (update_weight)
            {
                throw new NotImplementedSkyshopException("wagi");
            }
            // With every unsupported flag false, at least one of price or quantity must still be
            // requested. Otherwise there is nothing to send, and a plain Exception is thrown.
            if (!update_price && !update_quantity)
                throw new Exception("Nic do zaktualizowania");

            // The client takes quantity before price, the reverse of this method's parameter
            // order. For example, update_quantity=true with update_price=false calls
            // UpdateProducts(Products, true, false).
            return client.UpdateProducts(Products, update_quantity, update_price);
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedSkyshopException();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedSkyshopException();
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedSkyshopException();
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            throw new NotImplementedSkyshopException();
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedSkyshopException();
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedSkyshopException();
        }

        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            throw new NotImplementedSkyshopException();
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedSkyshopException();
        }

        /// <summary>
        /// Thrown by the unsupported commands. Its message names the Skyshop platform and points
        /// the user to a contact.
        /// </summary>
        public class NotImplementedSkyshopException : Exception
        {
            /// <summary>
            /// The parameterless form is used when a whole command is unsupported.
            /// </summary>
            public NotImplementedSkyshopException() : base(String.Format("Nie zaimplementowano dla platformy '{0}'. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z Nexora.example", StorePlatform.Skyshop))
            {
            }
            /// <summary>
            /// This form puts the label of the rejected field into the message, as used by
            /// UpdateProductsCommand for each flag it cannot honour.
            /// </summary>
            public NotImplementedSkyshopException(string function) : base(String.Format("Funkcja '{0}' nie jest zaimplementowana dla platformy '{1}'. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z Nexora.example", function, StorePlatform.Skyshop))
            {
            }

        }
    }
}
