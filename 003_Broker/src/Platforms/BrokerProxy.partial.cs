/*
 * Adapts the broker's common command set to the Erpbox platform through a REST client. Each
 * constructor first builds a context, from a platform value or from a saved configuration page,
 * and then creates the REST client from it. Most supported commands pass straight through to the
 * client. Order fetching and the imported-flag command instead loop item by item, so one failure
 * does not stop the rest of the batch. Unsupported commands throw NotImplementedErpbox, which
 * carries a user-facing message.
 */
using ErpboxClient;
using Broker.BrokerTypes;
using ErpboxClient.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Broker.Platforms
{
    /// <summary>
    /// Unlike the Valrilix adapter, the platform-value constructor does not check which platform it
    /// was given.
    /// </summary>
    class Erpbox : BrokerProxy
    {
        /// <summary>
        /// Created in each constructor right after the context and never replaced afterwards.
        /// </summary>
        ErpboxRestClient restClient;
        /// <summary>
        /// Read directly by GetOrderUrl for shop_url and by SetOrdersAsImportedCommand for
        /// send_doc_number.
        /// </summary>
        Context context;

        public Erpbox(StorePlatform storePlatform)
            : base(storePlatform)
        {
            // The context must exist before the REST client, because the client is constructed
            // from it on the next line.
            this.context = new Context(storePlatform, true);
            this.restClient = new ErpboxRestClient(this.context);

            // SecurityProtocol is static, so this TLS 1.2 setting covers every connection the
            // process opens afterwards.
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        public Erpbox(ConfigPage configPage)
            : base(configPage)
        {
            // The explicit cast throws InvalidCastException if the page is not a
            // ConnectionSettings.
            var connectionSettings = (ConnectionSettings)configPage;

            this.context = connectionSettings.GetBrokerContext();

            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            this.restClient = new ErpboxRestClient(this.context);
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            return restClient.CreateProducts(Products);
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedErpbox();
        }

        /// <summary>
        /// Public helper outside the base overrides; it asks the REST client for a token refresh
        /// with the flag set to true and returns its string array unchanged.
        /// </summary>
        public string[] RefreshToken()
        {
            return restClient.RefreshToken(true);
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Declares three named settings with their display labels and types: two integers and one
        /// boolean.
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new AdvancedConfigItem[] {
                new AdvancedConfigItem("ErpboxTokenLifetimeSeconds", "Czas życia tokena dostępowego (access token)", AdvancedConfigItem.ValueType.Int),
                new AdvancedConfigItem("ErpboxShippingMethodsLimit", "Limit zamówień do przeszukania form dostawy", AdvancedConfigItem.ValueType.Int),
                new AdvancedConfigItem("ErpboxSendDocNumber", "Przesyłaj numer dokumentu do Apilo po zaimportowaniu zamówienia", AdvancedConfigItem.ValueType.Bool),
            };
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedErpbox();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            return restClient.GetCategories();
        }

        /// <summary>
        /// Copies the instance's own storePlatform into the page, since this constructor accepts
        /// any platform value.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            return new ConnectionSettings()
            {
                storePlatform = storePlatform,
            };
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedErpbox();
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedErpbox();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedErpbox();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedErpbox();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedErpbox();
        }

        /// <summary>
        /// Only the statuses and the limit reach the client; store_ids is ignored.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            return restClient.GetOrderList(order_statuses, limit);
        }

        /// <summary>
        /// Returns a fixed marker-storage value that is the same for every instance.
        /// </summary>
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.APIlo;
        }

        /// <summary>
        /// Fetches each order by its sub id in turn. A failure is recorded as a line error and the
        /// loop moves on, so the result can hold both orders and errors. An empty list yields an
        /// empty result, and a null list throws when the loop starts.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            var result = new GetOrdersCommandResult();

            foreach (var sub_id in sub_ids)
            {
                try 
                { 
                    var order = restClient.GetOrderBySubId(sub_id);
                    result.Orders.Add(order);
                }
                catch (Exception ex)
                {
                    // LineError ids come from a sub-id hash computed by
                    // Order.ComputeSubIdHashCode, so errors can still be matched to the string sub
                    // ids that were requested.
                    result.Errors.Add(new LineError
                    {
                        id = Order.ComputeSubIdHashCode(sub_id),
                        error = ErpboxRestClient.GetMessage(ex),
                        inner_exception = ex
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Takes two REST calls per id: first the order id is mapped to its sub id, then the order
        /// is fetched by that sub id. A failure in either call records an error under the original
        /// order id and the loop continues.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            var result = new GetOrdersCommandResult();

            foreach (var order_id in order_ids)
            {
                try
                {
                    var sub_id = restClient.GetOrderSubId(order_id);
                    var order = restClient.GetOrderBySubId(sub_id);
                    result.Orders.Add(order);
                }
                catch(Exception ex)
                {
                    result.Errors.Add(new LineError
                    {
                        id = order_id,
                        error = ErpboxRestClient.GetMessage(ex),
                        inner_exception = ex
                    });
                }
            }

            return result;
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            return restClient.GetOrderStatuses();
        }

        /// <summary>
        /// If shop_url is null, the ?. yields null and string concatenation treats it as empty, so
        /// the result is only the relative path "/order/order/detail/" plus sub_id. order_id is not
        /// used.
        /// </summary>
        public override string GetOrderUrl(long order_id, string sub_id)
        {
            return context.shop_url?.TrimEnd('/') + "/order/order/detail/" + sub_id;
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            return restClient.GetPaymentMethods();
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedErpbox();
        }

        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            // Product and variant ids are merged into one list; for example [1, 2] and [2, 3]
            // become 1, 2, 3 after the Distinct below. A null list in either argument throws here.
            var all_ids = new List<long>(product_ids);
            all_ids.AddRange(variant_ids);
    
            if(include_descriptions || include_images)
            {
                // The message names the content that was requested: descriptions only give
                // "opisy/krótkie opisy ", both give "opisy/krótkie opisy,  zdjęcia", and images
                // only give " zdjęcia". The exception then appends ": " and its standard text.
                throw new NotImplementedErpbox((include_descriptions ? "opisy/krótkie opisy" + (include_images ? ", " : "") : "") + " "+ (include_images ? "zdjęcia" : ""));
            }

            // Because the check above throws when either flag is set, both flags are always false
            // by the time they reach the client.
            return restClient.GetProducts(all_ids.Distinct(),  include_descriptions, include_images);
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            return restClient.GetProductsList();
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedErpbox();
        }

        /// <summary>
        /// Ten capability flags are combined with bitwise OR.
        /// </summary>
        public override Scope GetScope()
        {
            return Scope.Categories
                | Scope.Customers
                | Scope.Images
                | Scope.OrderList
                | Scope.Orders
                | Scope.OrderStatuses
                | Scope.PaymentMethods
                | Scope.OrderStatusUpdate
                | Scope.Products
                | Scope.ProductUpdate
                ;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            return restClient.GetShippingMethods();
        }

        /// <summary>
        /// Offers two product identification keys, "Symbol" and "EAN", each with a display label.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            return new Dictionary<string, string>
            {
                { "Symbol", "Symbol towaru" },
                { "EAN", "Kod kreskowy" },
            };
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedErpbox();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedErpbox();
        }

        /// <summary>
        /// Builds one result per flag, in input order. When context.send_doc_number is set, the
        /// flag's notes1 is sent as a document for its sub id. Any exception from that call is
        /// discarded, so every flag is reported as successful with an empty message.
        /// </summary>
        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            CommandResults result = new CommandResults();

            foreach (var orderImportFlag in OrderImportFlags)
            {
                try
                {
                    if (context.send_doc_number)
                    {
                        restClient.AddDocument(orderImportFlag.sub_id, orderImportFlag.notes1);
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs in finally so a result is added whether or not the document call threw,
                    // which keeps the result count equal to the input count.
                    result.Results.Add(new CommandResult
                    {
                        id = orderImportFlag.order_id,
                        message = "",
                        success = true
                    });
                }

            }

            return result;
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            return restClient.SetOrderShippingNumber(order_id, sub_id, shipping_number, provider);
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            return restClient.SetOrdersStatus(OrderStatusFlags);
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            throw new NotImplementedErpbox();
        }

        /// <summary>
        /// Manufacturer, attribute and URL updates are rejected in that order, and the first flag
        /// set decides the message. All other flags go to the client in the same order as this
        /// method's parameters.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price,
            bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status,
            bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            if (update_manufacturer)
                throw new NotImplementedErpbox("Producenci");

            if (update_attributes)
                throw new NotImplementedErpbox("Atrybuty");

            if (update_url)
                throw new NotImplementedErpbox("SEO URL");

            // The three rejected flags are still passed along, but by this point they are always
            // false. ExtendedProperties, IndividualPrices and store_ids are not forwarded.
            return restClient.UpdateProducts(Products, update_name, update_desc, update_price,
            update_quantity, update_images, update_categories, update_weight, update_url, update_status,
            update_attributes, update_short_desc, update_ean, update_manufacturer);
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedErpbox();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            // Invoices go to the REST client in one call, and its results are returned unchanged.
            return restClient.UploadInvoices(OrderInvoices);
        }

        /// <summary>
        /// Returns placeholder tags, each paired with a description. Seven of them read keys from
        /// ExtendedProperties and the last refers to pickup_point.
        /// </summary>
        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            return new IdNamePair[]{
                new IdNamePair("{ExtendedProperties[\"idExternal\"]}", "External order ID, e.g. on the sales platform"),
                new IdNamePair("{ExtendedProperties[\"platformAccountId\"]}", "Sale platform account ID"),
                new IdNamePair("{ExtendedProperties[\"platformId\"]}", "Sale platform internal element ID"),
                new IdNamePair("{ExtendedProperties[\"platformKey\"]}", "Sale platform internal element key name"),
                new IdNamePair("{ExtendedProperties[\"platformName\"]}", "Sale platform internal element name"),
                new IdNamePair("{ExtendedProperties[\"platformDescription\"]}", "Sale platform internal element description"),
                new IdNamePair("{ExtendedProperties[\"customerLogin\"]}", "Customer login"),
                new IdNamePair("{pickup_point}", "Punkt odbioru")
            };
        }

        /// <summary>
        /// Throws a plain NotImplementedException, so it lacks the message that
        /// NotImplementedErpbox adds.
        /// </summary>
        public override long UploadOrder(Order order)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Derives from NotImplementedException, so callers that catch the base type catch it too.
    /// </summary>
    [Serializable]
    class NotImplementedErpbox : NotImplementedException
    {
        /// <summary>
        /// A const, so the same text is compiled into both constructors.
        /// </summary>
        const string message = "Nie zaimplementowano dla platformy Erpbox. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z dostawca.example";

        public NotImplementedErpbox()
            : base(message)
        {
        }

        /// <summary>
        /// The parameter shadows the const, so the const is reached through the class name. For
        /// example "Atrybuty" becomes "Atrybuty: " followed by the standard text.
        /// </summary>
        public NotImplementedErpbox(string message)
            : base(message + ": " + NotImplementedErpbox.message)
        {
        }
    }
}
