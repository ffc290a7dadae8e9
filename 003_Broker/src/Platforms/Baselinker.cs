/*
 * Adapts the broker proxy interface to Baselinker by passing each supported call to one
 * BaselinkerHTTP client, which is built from a BaselinkerHTTP context. The context comes from
 * stored settings when the proxy is built with a platform, or from a BaselinkerHTTP connection
 * settings page when it is built with that page. Supported members hand the client only the
 * arguments it takes and drop the rest. Unsupported members throw the nested exception before any
 * request is made. After Dispose, the next use of the client property builds a new client from the
 * same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Broker.BrokerTypes;

namespace Broker.Platforms
{
    /// <summary>
    /// Connector for Baselinker: every command goes to BaselinkerHTTP.BaselinkerClient; what the
    /// Baselinker API does not offer throws NotImplementedBaselinkerException.
    /// </summary>
    public class Baselinker : BrokerProxy
    {
        /// <summary>
        /// Backing field for the client property. It is null until first use, and null again after
        /// Dispose.
        /// </summary>
        BaselinkerHTTP.BaselinkerClient _client;
        /// <summary>
        /// Created on first use, so building the proxy only to show the config page makes no call.
        /// </summary>
        BaselinkerHTTP.BaselinkerClient client
        {
            get
            {
                // The null check means a client is created only once between disposals, and every
                // supported call shares it.
                if (_client == null)
                {
                    // The client takes the context chosen in the constructor. Because that field
                    // is only assigned there, every client this proxy builds uses the same
                    // connection values.
                    _client = new BaselinkerHTTP.BaselinkerClient(context);
                }
                return _client;
            }
        }
        /// <summary>
        /// Assigned by whichever constructor runs and then only read, when the client is first
        /// built.
        /// </summary>
        BaselinkerHTTP.Context context;
        /// <summary>
        /// Used without a config page. The context gets the same arguments as in BaselinkerHTTP's
        /// ConnectionSettings, but it is not built through that page, so no values from a page take
        /// the place of stored ones.
        /// </summary>
        public Baselinker(StorePlatform storePlatform)
            : base(storePlatform)
        {
            this.context = new BaselinkerHTTP.Context(storePlatform, true);
        }
        /// <summary>
        /// Used with a settings page. The page's values, saved or not, decide the connection
        /// instead of only the stored settings.
        /// </summary>
        public Baselinker(ConfigPage configPage)
            : base(configPage)
        {
            // The cast throws InvalidCastException for any page type other than the BaselinkerHTTP
            // one. Passing the Broker relay settings page of the same class name here would fail.
            BaselinkerHTTP.Config.ConnectionSettings cp = (BaselinkerHTTP.Config.ConnectionSettings)configPage;
            // The page builds the context itself, so the client later sees exactly what was typed
            // on the page.
            context = cp.GetBrokerContext();
        }

        /// <summary>
        /// Unsupported here. This member throws without touching the client, so no client is
        /// created and no request is sent.
        /// </summary>
        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Customer creation is not supported. The arguments are never read and the call throws
        /// straight away.
        /// </summary>
        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Throws at once; the pack list is not checked or sent.
        /// </summary>
        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Product creation throws. Only price and stock updates of existing products reach
        /// Baselinker, through UpdateProductsCommand.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Variable products cannot be created on this platform either; the call throws.
        /// </summary>
        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// The client is the only resource this proxy holds. A second Dispose finds null and does
        /// nothing.
        /// </summary>
        public override void Dispose()
        {
            if (_client != null)
            {
                _client.Dispose();
                // Clearing the field lets the client property build a fresh client if the proxy is
                // used again.
                _client = null;
            }
        }

        /// <summary>
        /// The settings BaselinkerHTTP.Context reads beside those on the config page.
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            // Each item pairs a settings key with a Polish label and the value type. For the mode
            // settings, the label lists the accepted words; for example, the invoice mode takes
            // Auto, OnlyInvoices or NoInvoices. Renaming a key here separates it from the setting
            // of that name.
            return new AdvancedConfigItem[]{
                new AdvancedConfigItem("BaselinkerShopNotes", "Baselinker - uwagi sklepu (znaczniki z listy tagów)", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("BaselinkerDaysOffset", "Baselinker - ilość dni wstecz przy pobieraniu zamówień", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("BaselinkerMaxRequestRate", "Baselinker - maksymalna ilość zapytań na minutę", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("BaselinkerInvoiceMode", "Baselinker - faktury (Auto, OnlyInvoices, NoInvoices)", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("BaselinkerShippingTaxMode", "Baselinker - VAT dostawy (Fixed, Highest, Lowest, Last)", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("BaselinkerDeliveryTaxRate", "Baselinker - stała stawka VAT dostawy", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("PayuIdToShopNotes", "Baselinker - identyfikator PayU w uwagach sklepu", AdvancedConfigItem.ValueType.BOOL),
                new AdvancedConfigItem("Baselinker_SkipShippingService", "Baselinker - pomiń pozycję dostawy", AdvancedConfigItem.ValueType.BOOL),
                new AdvancedConfigItem("Baselinker_GetUnconfirmedOrders", "Baselinker - pobieraj niepotwierdzone zamówienia", AdvancedConfigItem.ValueType.BOOL),
                new AdvancedConfigItem("Baselinker_GetDeliveryPointId", "Baselinker - pobieraj identyfikator punktu odbioru", AdvancedConfigItem.ValueType.BOOL),
                new AdvancedConfigItem("Baselinker_GetOrderPackages", "Baselinker - pobieraj numery przesyłek", AdvancedConfigItem.ValueType.BOOL),
                new AdvancedConfigItem("Baselinker_GetProductsExtraFields", "Baselinker - pobieraj dodatkowe pola produktów", AdvancedConfigItem.ValueType.BOOL),
                new AdvancedConfigItem("Baselinker_ManufacturerCodeExtraField", "Baselinker - dodatkowe pole z kodem producenta", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("Baselinker_OrderSortMode", "Baselinker - kolejność zamówień (Id, Date, StatusThenID)", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("Baselinker_ImportedMarkerLookup", "Baselinker - pole znacznika importu (All, Extra_1, Extra_2)", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("Baselinker_OrderPositionName", "Baselinker - nazwa pozycji (Name, NameAndAttribute, NameInNotes)", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("Baselinker_Lang", "Baselinker - język nazw i opisów produktów", AdvancedConfigItem.ValueType.STRING),
                new AdvancedConfigItem("Baselinker_MaxProductPages", "Baselinker - maksymalna ilość stron produktów do pobrania", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("Baselinker_DefaultOrderLimit", "Baselinker - domyślny limit zamówień", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("Baselinker_GetShippingMethodsLimit", "Baselinker - ilość zamówień przy zbieraniu metod dostawy i płatności", AdvancedConfigItem.ValueType.INTEGER)
            };
        }

        /// <summary>
        /// The shop notes placeholders the client fills in.
        /// </summary>
        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            // Each key/value pair of the client's placeholder table becomes an IdNamePair, with
            // the key as id and the value as name. Select is lazy, so the table is read only when
            // the caller enumerates the result.
            return BaselinkerHTTP.Context.available_shop_notes.Select(n => new IdNamePair(n.Key, n.Value));
        }

        /// <summary>
        /// Cancelled orders cannot be listed here; the statuses and limit are ignored because the
        /// call throws.
        /// </summary>
        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Throws; Baselinker categories are not read by this connector.
        /// </summary>
        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Returns a new page marked with the Baselinker platform. The page-taking constructor
        /// casts to exactly this type, so both must be kept in step.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            return new BaselinkerHTTP.Config.ConnectionSettings { storePlatform = StorePlatform.Baselinker };
        }

        /// <summary>
        /// Context settings are not available; the call throws before any request.
        /// </summary>
        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Customer groups are not read on this platform.
        /// </summary>
        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Customers are not read on this platform; the call throws.
        /// </summary>
        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Environment status is not offered, so this member throws.
        /// </summary>
        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Languages are not listed through the proxy. The language for product names is a setting
        /// instead (Baselinker_Lang among the advanced items).
        /// </summary>
        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// store_ids is ignored; orders of the whole account are read.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            // Only the statuses and the limit reach the client, and its result is returned
            // unchanged.
            return client.GetOrderList(order_statuses, limit);
        }

        /// <summary>
        /// The imported marker is kept in the order's extra field in Baselinker.
        /// </summary>
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            // External means the marker is not kept by the caller. It is written through
            // SetOrdersAsImportedCommand and read back with the orders.
            return OrderMarkerStorage.External;
        }

        /// <summary>
        /// Orders can only be looked up by numeric id; lookup by sub id throws.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// vat_id_field is ignored; the tax id is the order's invoice NIP.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            // The order ids pass to the client as they are. Ids the client cannot find are handled
            // there, not here.
            return client.GetOrders(order_ids);
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            // A plain pass-through. TestCommand relies on this same call.
            return client.GetOrderStatuses();
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            // Order links are not built for this platform; the call throws.
            throw new NotImplementedBaselinkerException();
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            // Payment methods come from the client; this member adds nothing.
            return client.GetPaymentMethods();
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            // Price groups come back in the same id/name result type used for stores and
            // warehouses.
            return client.GetPriceGroups();
        }

        /// <summary>
        /// variant_ids and store_id are ignored: products are read from the configured inventory
        /// by their Baselinker ids.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            // Only the ids and the two include flags are forwarded. For example, variant ids
            // passed here are dropped, and product_ids alone decide what is read.
            return client.GetProducts(product_ids, include_descriptions, include_images);
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            // Both arguments are dropped; the client decides which products to list.
            return client.GetProductsList();
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            // Product links are not built here; the call throws.
            throw new NotImplementedBaselinkerException();
        }

        public override Scope GetScope()
        {
            // The flags are combined with bitwise OR into one value, which callers test by
            // masking. Any feature served by a member above must also have its flag added here.
            return Scope.Orders | Scope.OrderStatus | Scope.OrderStatusUpdate | Scope.PaymentMethods | Scope.ShippingMethods
                | Scope.Products | Scope.ProductQuantities | Scope.ProductPrices | Scope.Stores | Scope.Warehouses | Scope.OrderSendingNumbers;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            // Shipping methods come straight from the client.
            return client.GetShippingMethods();
        }

        /// <summary>
        /// Key and value are both the member name of Context.ProductIdField, as stored in IdFieldShop.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            // Each name of the enum maps to itself. For example, a member named X yields the entry
            // X → X, so the stored choice matches the enum name exactly.
            return Enum.GetNames(typeof(BaselinkerHTTP.Context.ProductIdField)).ToDictionary(n => n, n => n);
        }

        /// <summary>
        /// The "stores" of Baselinker are its inventories (product catalogs).
        /// </summary>
        public override GetStoresCommandResult GetStoresCommand()
        {
            // The client's inventory list is returned as the stores result without change.
            return client.GetInventories();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            // The warehouse list is passed through unchanged.
            return client.GetWarehouses();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            // Customer discounts cannot be set on this platform; the call throws.
            throw new NotImplementedBaselinkerException();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            // Customer statuses cannot be set here; the call throws.
            throw new NotImplementedBaselinkerException();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            // Invoice numbers are not written to Baselinker orders; the call throws.
            throw new NotImplementedBaselinkerException();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            // The flags go to the client, which writes the marker; this proxy keeps no record of
            // its own.
            return client.SetOrdersAsImported(OrderImportFlags);
        }

        /// <summary>
        /// sub_id is not needed: the order id alone names a Baselinker order.
        /// </summary>
        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            // Shipping number and provider are forwarded with the order id; the client builds the
            // request.
            return client.SetOrderShippingNumber(order_id, shipping_number, provider);
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            // The whole flag list goes to the client in one call, and its per-order results are
            // returned.
            return client.SetOrderStatus(OrderStatusFlags);
        }

        /// <summary>
        /// The API has no test call; reading the status list checks the address and the token.
        /// </summary>
        public override TestCommandResult TestCommand()
        {
            // The result is thrown away; only whether the call throws matters. A bad token or
            // address surfaces as the client's exception, and a returned result means success.
            client.GetOrderStatuses();
            return new TestCommandResult();
        }

        /// <summary>
        /// Nothing to finish for variants on this platform, so an empty result reports success.
        /// </summary>
        public override CommandResults UpdateFinalVariantDataCommand()
        {
            // Makes no client call, so it succeeds even before the client has been built.
            return new CommandResults();
        }

        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // Only prices and stock are written; any other field asked for throws before a request.
            if (update_name || update_desc || update_images || update_categories || update_weight || update_url
                || update_status || update_attributes || update_short_desc || update_ean || update_manufacturer)
            {
                // The named variant of the exception tells the user which part of the update is
                // missing. ExtendedProperties, IndividualPrices and store_ids are never read.
                throw new NotImplementedBaselinkerException("aktualizacja pól innych niż cena i stan");
            }
            // Reached only when no other field was asked for. For example, with update_price and
            // update_quantity both false, the call throws here instead of sending an empty update.
            if (!update_price && !update_quantity)
                throw new Exception("Nic do zaktualizowania");

            // Passes both flags so the client writes only the parts asked for. With price true and
            // quantity false, stock is left alone.
            return client.UpdateProducts(Products, update_price, update_quantity);
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            // Broker upgrades do not apply to this connector; the file list is ignored.
            throw new NotImplementedBaselinkerException();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            // Invoice files cannot be uploaded; the call throws.
            throw new NotImplementedBaselinkerException();
        }

        public override long UploadOrder(Order order)
        {
            // Orders cannot be created on Baselinker through this proxy; the call throws and
            // returns no id.
            throw new NotImplementedBaselinkerException();
        }

        /// <summary>
        /// Nested so that callers can catch unsupported features apart from request failures. Both
        /// messages put the platform name into the text, formatted from StorePlatform.Baselinker.
        /// </summary>
        public class NotImplementedBaselinkerException : Exception
        {
            /// <summary>
            /// Used by the members that are wholly unsupported; the message names only the
            /// platform.
            /// </summary>
            public NotImplementedBaselinkerException() : base(String.Format("Nie zaimplementowano dla platformy '{0}'. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z Nexora.example", StorePlatform.Baselinker))
            {
            }
            /// <summary>
            /// Used where part of a call is supported. The text names the missing function, as in
            /// the field check of UpdateProductsCommand.
            /// </summary>
            public NotImplementedBaselinkerException(string function) : base(String.Format("Funkcja '{0}' nie jest zaimplementowana dla platformy '{1}'. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z Nexora.example", function, StorePlatform.Baselinker))
            {
            }
        }
    }
}
