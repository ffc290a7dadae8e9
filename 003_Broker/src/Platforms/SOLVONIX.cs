/*
 * Connects the generic BrokerProxy operations to command objects. Most overrides follow one path:
 * MakeCommand creates a command and gives it this proxy's context, the method copies its arguments
 * onto the command's fields, Execute runs it, and GetResults reads the outcome back, typed as the
 * override's return type. The context is set once by whichever constructor runs: one builds it
 * from a StorePlatform value, the other takes it from a ConnectionSettings page. GetScope,
 * GetSkuFields and GetOrderMarkerStorage build their answers in code here and run no command.
 */
using Broker.BrokerCommands;
using Broker.BrokerTypes;
using Broker.Config;
using System;
using System.Collections.Generic;

namespace Broker.Platforms
{
    /// <summary>
    /// Command-backed proxy. Nothing in this class reassigns the context after construction, so all
    /// commands made by one instance receive the same context value.
    /// </summary>
    class SOLVONIX : BrokerProxy
    {
        /// <summary>
        /// Context handed to every command built through MakeCommand. It is protected, so
        /// subclasses can read or replace it.
        /// </summary>
        protected Context context;
        public SOLVONIX(StorePlatform storePlatform) : base(storePlatform)
        {
            // Builds the context directly from the platform value. The remaining two arguments are
            // fixed for this path.
            this.context = new Context(storePlatform, true, null);
        }

        public SOLVONIX(ConfigPage configPage) : base(configPage)
        {
            // An explicit cast, so a ConfigPage that is not a ConnectionSettings throws
            // InvalidCastException here, before base state is used any further.
            ConnectionSettings settings = (ConnectionSettings)configPage;
            // On this path the settings page supplies the context, rather than it being built from
            // a platform value.
            this.context = settings.GetBrokerContext();
        }

        /// <summary>
        /// Single factory for commands. The new() constraint requires a parameterless constructor
        /// on the command type. Assigning context here means callers only set the
        /// operation-specific fields.
        /// </summary>
        T MakeCommand<T>() where T : Command, new()
        {
            T command = new T();
            command.context = this.context;
            return command;
        }
        /// <summary>
        /// Copies the three option values and the customer list onto the command unchanged. No null
        /// or empty checks happen here, so handling of an empty Customers list is left to the
        /// command.
        /// </summary>
        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            var command = MakeCommand<CreateCustomersCommand>();

            command.meta_field_nip = meta_field_nip;
            command.send_password_via_email = send_password_via_email;
            command.overwrite = overwrite;

            command.Customers = Customers;

            // Execute runs only after all fields are assigned, so the command sees the caller's
            // arguments when it runs.
            command.Execute();

            // Results are read after Execute and cast to the type requested here. Asking for a
            // different type than the command produces would fail inside GetResults, not in this
            // method.
            return command.GetResults<CommandResults>();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            var command = MakeCommand<CreateProductPacksCommand>();

            command.Packs = productPacks;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        /// <summary>
        /// ExtendedProperties is typed as object and passed through untouched. A null store_id
        /// stays null on the command rather than being replaced with a default.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            var command = MakeCommand<CreateProductsCommand>();

            command.Products = Products;
            command.ExtendedProperties = ExtendedProperties;

            command.Products = Products;
            command.IndividualPrices = IndividualPrices;
            command.store_id = store_id;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            var command = MakeCommand<CreateVariableProductsCommand>();

            command.Products = products;
            command.store_id = store_id;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Unlike the create methods, store_id here is a plain int, so a store must always be
        /// given.
        /// </summary>
        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            var command = MakeCommand<GetCategoriesCommand>();

            command.store_id = store_id;

            command.Execute();

            return command.GetResults<GetCategoriesCommandResult>();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            var command = MakeCommand<GetLanguagesCommand>();

            command.Execute();

            return command.GetResults<GetLanguagesCommandResult>();
        }

        /// <summary>
        /// The limit, status filter and store list are copied as given. Whether zero or an empty
        /// list means "no limit" or "no filter" is decided by the command.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            var command = MakeCommand<GetOrderListCommand>();

            command.limit = limit;
            command.order_statuses = order_statuses;
            command.store_ids = store_ids;

            command.Execute();

            return command.GetResults<GetOrderListCommandResult>();
        }

        /// <summary>
        /// Uses the same limit and status inputs as GetOrderListCommand but takes no store list,
        /// and returns the generic CommandResults type.
        /// </summary>
        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            var command = MakeCommand<GetCancelledOrdersCommand>();

            command.limit = limit;
            command.order_statuses = order_statuses;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            var command = MakeCommand<GetOrdersCommand>();

            command.order_ids = order_ids;
            command.vat_id_field = vat_id_field;

            command.Execute();

            return command.GetResults<GetOrdersCommandResult>();
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            var command = MakeCommand<GetOrderStatusesCommand>();

            command.Execute();

            return command.GetResults<GetOrderStatusesCommandResult>();
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            var command = MakeCommand<GetPaymentMethodsCommand>();

            command.Execute();

            return command.GetResults<GetPaymentMethodsCommandResult>();
        }

        /// <summary>
        /// Two id lists and two include flags let callers narrow both which products are fetched
        /// and how much of each is loaded, for one store.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            var command = MakeCommand<GetProductsCommand>();

            command.product_ids = product_ids;
            command.variant_ids = variant_ids;
            command.include_descriptions = include_descriptions;
            command.include_images = include_images;
            command.store_id = store_id;

            command.Execute();

            return command.GetResults<GetProductsCommandResult>();
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            var command = MakeCommand<GetProductsListCommand>();

            command.store_id = store_id;
            command.skip_variable_main_products = skip_variable_main_products;

            command.Execute();

            return command.GetResults<GetProductsListCommandResult>();
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            var command = MakeCommand<GetStoresCommand>();

            command.Execute();

            return command.GetResults<GetStoresCommandResult>();
        }
        /// <summary>
        /// Uses a warehouse command but reads its outcome as GetStoresCommandResult, the same
        /// result type GetStoresCommand returns.
        /// </summary>
        public override GetStoresCommandResult GetWarehousesCommand()
        {
            var command = MakeCommand<GetWarehousesCommand>();

            command.Execute();

            return command.GetResults<GetStoresCommandResult>();
        }
        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            var command = MakeCommand<SetCustomersDiscountCommand>();

            command.CustomerDiscounts = CustomerDiscounts;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            var command = MakeCommand<SetCustomersStatusCommand>();

            command.Statuses = Statuses;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            var command = MakeCommand<SetOrdersAsImportedCommand>();

            command.OrderImportFlags = OrderImportFlags;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            var command = MakeCommand<SetOrderStatusCommand>();

            command.OrderStatusFlags = OrderStatusFlags;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override TestCommandResult TestCommand()
        {
            var command = MakeCommand<TestCommand>();

            command.Execute();

            return command.GetResults<TestCommandResult>();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            var command = MakeCommand<UpdateFinalVariantDataCommand>();

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        /// <summary>
        /// Every update_ flag is copied one-to-one onto the command, so a caller chooses per call
        /// which product aspects are written. The list of store ids is passed as given.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            var command = MakeCommand<UpdateProductsCommand>();

            command.Products = Products;
            command.ExtendedProperties = ExtendedProperties;
            command.IndividualPrices = IndividualPrices;
            command.update_name = update_name;
            command.update_desc = update_desc;
            command.update_price = update_price;
            command.update_quantity = update_quantity;
            command.update_images = update_images;
            command.update_categories = update_categories;
            command.update_name = update_name;
            command.update_weight = update_weight;
            command.update_url = update_url;
            command.update_status = update_status;
            command.update_attributes = update_attributes;
            command.update_short_desc = update_short_desc;
            command.update_ean = update_ean;
            command.update_manufacturer = update_manufacturer;
            command.store_ids = store_ids;
            // Execute comes last, after the whole flag set and the store list are in place.
            command.Execute();

            return command.GetResults<CommandResults>();
        }

        /// <summary>
        /// Passes the file items through as a list. This method does not check or transform them.
        /// </summary>
        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            var command = MakeCommand<UpgradeBrokerCommand>();

            command.Files = Files;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            var command = MakeCommand<UploadInvoicesCommand>();

            command.OrderInvoices = OrderInvoices;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        public override ConfigPage GetConfigPage()
        {
            // Returns a new settings page tied to this proxy's platform. The SOLVONIX(ConfigPage)
            // constructor can cast it back.
            return new ConnectionSettings { storePlatform = storePlatform, };
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            var command = MakeCommand<AssignProductSymbolCommand>();

            command.assignments = assignments;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        /// <summary>
        /// Returns a single CommandResult instead of the CommandResults collection type used by the
        /// bulk setters above.
        /// </summary>
        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            var command = MakeCommand<SetOrderShippingNumberCommand>();

            command.order_id = order_id;
            command.shipping_number = shipping_number;
            command.provider = provider;

            command.Execute();

            return command.GetResults<CommandResult>();
        }

        /// <summary>
        /// Sets one invoice number on one order. As with the shipping number, the outcome is a
        /// single CommandResult.
        /// </summary>
        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            var command = MakeCommand<SetOrderInvoiceNumberCommand>();

            command.order_id = order_id;
            command.invoice_number = invoice_number;

            command.Execute();

            return command.GetResults<CommandResult>();
        }

        public override Scope GetScope()
        {
            // Base feature set that applies to every platform value. The checks below only add
            // flags to it, and the result is rebuilt on each call.
            Scope scope = Scope.Customers | Scope.CustomersDiscounts | Scope.Orders | Scope.OrdersStatus | Scope.OrdersHistory
                | Scope.Products | Scope.ProductsData | Scope.ProductsDescription | Scope.ProductsAttributes | Scope.ProductPrices
                | Scope.ProductQuantities | Scope.ProductVariants | Scope.ProductCategories | Scope.ProductAttachements | Scope.ProductToImage
                | Scope.ProductImage;

            // The negated AND makes this true for Baselinker or Brand, and the OR adds erpBox. For
            // example, Brand gains ProductAttributesData only. Baselinker and erpBox also qualify
            // for the next check.
            if (!(storePlatform != StorePlatform.Baselinker && storePlatform != StorePlatform.Brand) || storePlatform == StorePlatform.erpBox)
            {
                scope |= Scope.ProductAttributesData;
            }
            // Baselinker and erpBox also gain ProductsStore and ProductOptions. Combined with the
            // check above, Baselinker ends with the base set plus three flags.
            if (storePlatform == StorePlatform.Baselinker || storePlatform == StorePlatform.erpBox)
            {
                scope = scope | Scope.ProductsStore | Scope.ProductOptions;
            }
            // ERP gains Categories alone. It fails both earlier checks, so it gets no
            // ProductAttributesData, ProductsStore or ProductOptions.
            if (storePlatform == StorePlatform.ERP)
            {
                scope |= Scope.Categories;
            }
            return scope;
        }

        public override Dictionary<string, string> GetSkuFields()
        {
            // A fresh dictionary is built on each call, with one entry mapping the SKU key to the
            // same name. Callers can change it without affecting later calls.
            return new Dictionary<string, string>
            {
                { "SKU", "SKU" },
            };
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            // Always reports remote storage, with no dependence on the platform value.
            return OrderMarkerStorage.remote;
        }

        /// <summary>
        /// Takes no parameters. Any filtering or paging of the groups comes only from the command
        /// and its context.
        /// </summary>
        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            var command = MakeCommand<GetCustomerGroupsCommand>();

            command.Execute();

            return command.GetResults<GetCustomerGroupsCommandResult>();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            var command = MakeCommand<GetCustomersCommand>();

            command.Execute();

            return command.GetResults<GetCustomersCommandResult>();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            var command = MakeCommand<GetEnvitonmentStatusCommand>();

            command.Execute();

            return command.GetResults<GetEnvitonmentStatusResult>();
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            var command = MakeCommand<GetShippingMethodsCommand>();

            command.Execute();

            return command.GetResults<GetShippingMethodsCommandResult>();
        }

        /// <summary>
        /// The URL is carried in the message field of a single CommandResult. The method returns
        /// that string directly, so the caller sees whatever message the command set.
        /// </summary>
        public override string GetProductUrl(long product_id, bool is_variant)
        {
            var command = MakeCommand<GetProductUrlCommand>();

            // The is_variant flag lets the command tell a variant id apart from a main product id
            // for the same numeric value.
            command.Id = product_id;
            command.is_variant = is_variant;
            command.Execute();

            return command.GetResults<CommandResult>().message;
        }
        /// <summary>
        /// Like GetProductUrl, the order's URL comes back in the message field, and only the order
        /// id is set on the command.
        /// </summary>
        public override string GetOrderUrl(long order_id, string sub_id)
        {
            var command = MakeCommand<GetOrderUrlCommand>();

            command.Id = order_id;
            command.Execute();

            return command.GetResults<CommandResult>().message;
        }

        /// <summary>
        /// Not an override, so it is only reachable through an SOLVONIX reference. Sends raw JSON with
        /// the given method name through the relay, with no typed wrapper.
        /// </summary>
        public CommandResults UploadJSON(string json, string method)
        {
            // The json string and method name are set without parsing or validation, so a
            // malformed payload only surfaces when the command executes.
            var command = MakeCommand<UploadJSONCommand>();

            command.json = json;
            command.method = method;

            command.Execute();

            return command.GetResults<CommandResults>();
        }

        /// <summary>
        /// Returns the outcome as a JsonResult instead of a typed result, leaving interpretation of
        /// the settings to the caller.
        /// </summary>
        public override JsonResult GetContextSettingsCommand()
        {
            var command = MakeCommand<GetContextSettingsCommand>();

            command.Execute();

            return command.GetResults<JsonResult>();
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            throw new NotImplementedException();
        }

        public override GetStoresCommandResult GetPriceGroups()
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
