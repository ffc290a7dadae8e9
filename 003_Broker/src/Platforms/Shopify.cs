/*
 * Adapts broker commands to a Shopify store by passing them to a ShopifyClient that is built from
 * a Shopify Context. Each command that reaches the store gets the client through GetClient, which
 * opens it whenever it is not already open; the constructors only create it. The context's
 * order_status_range chooses the status list, and GetOrderListCommand checks requested statuses
 * against that list before it queries the client. Product create and update report one outcome per
 * product instead of failing the whole batch. Many commands are not supported and throw
 * NotImplementedException.
 */
using Broker.BrokerTypes;
using Newtonsoft.Json.Linq;
using Shopify;
using Shopify.Config;
using Shopify.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Broker.Platforms
{
    public class Shopify : BrokerProxy
    {
        /// <summary>
        /// Opens the client lazily. It checks is_opened and calls Open only when that is false, so
        /// later commands reuse the same client. Every command that talks to the store goes through
        /// here rather than reading _client directly.
        /// </summary>
        private ShopifyClient GetClient()
        {
            if (!this._client.is_opened)
                _client.Open();
            return this._client;
        }

        /// <summary>
        /// Holds the store settings that several commands read, such as order_status_range and
        /// get_shipping_methods_limit.
        /// </summary>
        global::Shopify.Context context;
        /// <summary>
        /// Each constructor creates this client from context, but only GetClient opens it.
        /// </summary>
        ShopifyClient _client; 

        /// <summary>
        /// Sets the inherited storePlatform member after the base constructor has run, then builds
        /// the context from the platform value.
        /// </summary>
        public Shopify(StorePlatform storePlatform) : base(storePlatform)
        {
            this.storePlatform = storePlatform;
            this.context = new Context(storePlatform, true);
            this._client = new ShopifyClient(context);
        }

        /// <summary>
        /// configPage must really be a ConnectionSettings; any other ConfigPage makes the cast
        /// throw InvalidCastException. This constructor takes its context from the settings and
        /// does not assign storePlatform itself.
        /// </summary>
        public Shopify(ConfigPage configPage) : base(configPage)
        {
            var settings = (ConnectionSettings) configPage;
            this.context = settings.GetBrokerContext();
            this._client = new ShopifyClient(context);
        }

        /// <summary>
        /// This override and the other overrides whose body is only throw new
        /// NotImplementedException() are unsupported on Shopify. Callers get that exception, not an
        /// empty result.
        /// </summary>
        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedException();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedException();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates products one at a time so that one failure does not stop the rest. Each result
        /// id is the product's local_id. On success the message is the id that CreateProduct
        /// returns; on failure it is the error message plus the stack trace. A product whose
        /// local_id is null makes .Value throw outside the try, and that ends the whole command.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            var results = new CommandResults();
            foreach (var product in Products)
            {
                var result = new CommandResult();
                result.id = product.local_id.Value;
                result.success = true;
                // The finally block adds the result whether or not the inner catch ran. That gives
                // exactly one entry per product that reaches the try, in input order.
                try
                {
                    try
                    {
                        var id = GetClient().CreateProduct(product);
                        result.message = id.ToString();
                    }
                    catch (Exception ex)
                    {
                        result.success = false;
                        result.message = ex.Message + "\r\n" + ex.StackTrace;
                    }
                }
                finally
                {
                    results.Results.Add(result);
                }
            }
            return results;
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedException();
        }

        public override void Dispose()
        {
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedException();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a new ConnectionSettings, the same type that the ConfigPage constructor casts
        /// its argument to.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            return new ConnectionSettings();
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedException();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedException();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedException();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// First rejects any requested status id that is not in the list for the current range. It
        /// then fetches orders with the requested statuses and limit, and replaces each order's
        /// status name with the Polish label from that list.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            var known_statuses = GetOrderStatusesCommand().Statuses;
            // Except leaves the ids that are unknown in this range. For example, with the
            // Fulfillment range, a request for "open" and "paid" keeps both, and the exception
            // lists 'open', 'paid'.
            if (order_statuses.Except(known_statuses.Select(s => s.id)).Any())
            {
                // Picks the adjective for the message. Accounting and Fulfillment each get a word;
                // Communication gets an empty string.
                var statustype = this.context.order_status_range == global::Shopify.Context.OrderStatusesRange.Accounting ? "finansowym" : this.context.order_status_range == global::Shopify.Context.OrderStatusesRange.Fulfillment ? "realizacji" : "";
            
                throw new Exception("'" + string.Join("', '", order_statuses.Except(known_statuses.Select(s => s.id))) + "' nie jest prawidłowym statusem " + statustype + " zamówienia. Sprawdź konfigurację programu.");
            }

            // The status ids go to the client unchanged, so they must be the ids listed by
            // GetOrderStatusesCommand.
            var orders = GetClient().GetOrderList(order_statuses, limit);

            // When an order's status id matches no known entry, the name the client returned is
            // kept.
            foreach (var order in orders.Orders)
                order.Status.name = known_statuses.Where(s => s.id == order.Status.id).FirstOrDefault()?.name ?? order.Status.name;

            return orders;
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.Off;
        }

        /// <summary>
        /// Hands the ids straight to the client, and its result is returned as is.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            return GetClient().GetOrdersById(order_ids);
        }

        /// <summary>
        /// Chooses the status list by context.order_status_range. Communication and Fulfillment
        /// each have their own list; every other value, including Accounting, gets the financial
        /// list at the end. "any" is in all three lists, so it always passes the check in
        /// GetOrderListCommand.
        /// </summary>
        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            // Lists order lifecycle states. The second value of each pair is the Polish label that
            // GetOrderListCommand copies onto the orders.
            if (context.order_status_range == global::Shopify.Context.OrderStatusesRange.Communication)
            {
                return new GetOrderStatusesCommandResult()
                {
                    Statuses = new List<IdNamePair>(new[] {
                        new IdNamePair("any", "Wszystkie"),
                        new IdNamePair("open", "Otwarte"),
                        new IdNamePair("closed", "Zarchiwizowane"),
                        new IdNamePair("cancelled", "Anulowane")
                    })
                };
            }
            // Lists fulfillment states. The same ids are used by GetOrderListCommand, both to
            // validate the request and to map the labels.
            if (context.order_status_range == global::Shopify.Context.OrderStatusesRange.Fulfillment)
            {
                return new GetOrderStatusesCommandResult()
                {
                    Statuses = new List<IdNamePair>(new[] {
                        new IdNamePair("any", "Wszystkie"),
                        new IdNamePair("fulfilled", "Zrealizowane"),
                        new IdNamePair("unfulfilled", "Niezrealizowane"),
                        new IdNamePair("unshipped", "Niewysłane"),
                        new IdNamePair("partial", "Częściowo zrealizowane"),
                        new IdNamePair("scheduled", "Zaplanowano"),
                        new IdNamePair("on_hold", "Wstrzymano"),
                        new IdNamePair("request_declined", "Żądanie odrzucone")
                    })
                };
            }
            // This is the default branch and holds financial (payment) states.
            return new GetOrderStatusesCommandResult()
            {
                Statuses = new List<IdNamePair>(new[] {
                    new IdNamePair("any", "Wszystkie"),
                    new IdNamePair("authorized", "Autoryzowane"),
                    new IdNamePair("expired", "Wygasłe"),
                    new IdNamePair("overdue", "Zaległe"),
                    new IdNamePair("paid", "Zapłacone"),
                    new IdNamePair("partially_paid", "Częściowo zapłacone"),
                    new IdNamePair("partially_refunded", "Koszty częściowo zwrócone"),
                    new IdNamePair("pending", "W oczekiwaniu"),
                    new IdNamePair("refunded", "Koszty zwrócone"),
                    new IdNamePair("unpaid", "Niezapłacone"),
                    new IdNamePair("voided", "Unieważnione")
                })
            };
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            return GetClient().GetPaymentMethods();
        }

        /// <summary>
        /// Merges product and variant ids, removes duplicates and looks each one up with
        /// GetProductByVariantId, so a product id is looked up the same way as a variant id. For
        /// example, product_ids [5] and variant_ids [5, 7] produce lookups for 5 and 7 only. A null
        /// list makes AddRange throw before any lookup.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            var results = new GetProductsCommandResult();

            var pids = new List<long>();
            pids.AddRange(product_ids);
            pids.AddRange(variant_ids);

            foreach(var id in pids.Distinct())
            {
                try
                {
                    // A failure on one id becomes a LineError holding the exception, and the loop
                    // goes on with the remaining ids.
                    var product = GetClient().GetProductByVariantId(id);

                    // Images and descriptions that were not requested are removed from the
                    // returned product object after it has been fetched.
                    if (!include_images)
                        product.image_urls = null;

                    if (!include_descriptions)
                        product.description = null;
                
                    results.Products.Add(product);
                }
                catch(Exception ex)
                {
                    results.Errors.Add(new LineError()
                    {
                        id = id,
                        error = ex.Message,
                        inner_exception = ex
                    });
                }
            }
            return results;
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            return GetClient().GetProductList();
        }

        /// <summary>
        /// Combines the flags with bitwise OR, so the platform reports support for orders,
        /// products, stock and multistores, and for nothing else.
        /// </summary>
        public override Scope GetScope()
        {
            return Scope.ScopeOrders |
                Scope.ScopeProducts |
                Scope.ScopeStock |
                Scope.ScopeMultistores;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            // Passes the limit from the context; the client does the actual search.
            return GetClient().GetShippingMethods(context.get_shipping_methods_limit);
        }

        /// <summary>
        /// Offers a single SKU source, keyed and labelled "SKU".
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            return new Dictionary<string, string>
            {
                { "SKU", "SKU" }
            };
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedException();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedException();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedException();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedException();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Makes no client call. Each flag comes back as a success carrying its order_id, with
        /// notes1 as the message, so marking orders as imported always reports success.
        /// </summary>
        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            var _results = new CommandResults();
            _results.Results = new List<CommandResult>(
                OrderImportFlags.Select(f => new CommandResult()
                {
                    id = f.order_id,
                    success = true,
                    message = f.notes1
                })
            );
            return _results;
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedException();
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            throw new NotImplementedException();
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedException();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unsupported field updates throw NotImplementedShopify before any product is touched, so
        /// such a call changes nothing. Only update_quantity, update_price and update_ean reach
        /// UpdateProduct. For example, update_weight and update_price both set throws with "Wagi",
        /// even though a price-only update would go through.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // The flags are checked in this order, so the first true flag decides the text in the
            // exception.
            if (update_name) throw new NotImplementedShopify("Nazwy");
            if (update_desc) throw new NotImplementedShopify("Opisy");
            if (update_images) throw new NotImplementedShopify("Zdjęcia");
            if (update_categories) throw new NotImplementedShopify("Kategorie");
            if (update_weight) throw new NotImplementedShopify("Wagi");
            if (update_url) throw new NotImplementedShopify("URL");
            if (update_status) throw new NotImplementedShopify("Statusy");
            if (update_attributes) throw new NotImplementedShopify("Atrybuty");
            if (update_short_desc) throw new NotImplementedShopify("Krótkie opisy");
            if (update_manufacturer) throw new NotImplementedShopify("Producenci");

            // Follows the same per-product pattern as CreateProductsCommand, including the
            // local_id.Value requirement. Here the message is the value that UpdateProduct
            // returns.
            var results = new CommandResults();
            foreach (var product in Products)
            {
                var result = new CommandResult();
                result.id = product.local_id.Value;
                result.success = true;
                try
                {
                    try
                    {
                        var id = GetClient().UpdateProduct(product, update_quantity, update_price, update_ean);
                        result.message = id;
                    }
                    catch (Exception ex)
                    {
                        result.success = false;
                        result.message = ex.Message + "\r\n" + ex.StackTrace;
                    }
                }
                finally
                {
                    results.Results.Add(result);
                }
            }
            return results;
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedException();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists the advanced setting keys shown for this platform. Each has a Polish label and a
        /// value type (String, Int or Bool), which decides what kind of value the setting accepts.
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new AdvancedConfigItem[] {
                new AdvancedConfigItem("ShopifyPriceMode", "Shopify - tryb cen (netto/brutto, domyślnie netto)", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyVatRateEntityName", "Shopify - nazwa encji zawierającej stawkę VAT na pozycji zamówienia", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyRequestRate", "Shopify - limit zapytań (N/sec)", AdvancedConfigItem.ValueType.Int),
                new AdvancedConfigItem("ShopifyWantInvoiceEntityName", "Shopify - nazwa encji zawierającej żądanie faktury VAT", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyCountryEntityName", "Shopify - nazwa encji zawierającej nazwę państwa", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyCompanyEntityName", "Shopify - nazwa encji zawierającej nazwę firmy", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyAddressEntityName", "Shopify - nazwa encji zawierającej adres", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyPostcodeEntityName", "Shopify - nazwa encji zawierającej kod pocztowy", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyCityEntityName", "Shopify - nazwa encji zawierającej miasto", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyPhoneEntityName", "Shopify - nazwa encji zawierającej telefon", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyComparePrice", "Shopify - nazwa cennika \"Cena do porównania\"", AdvancedConfigItem.ValueType.String),
                new AdvancedConfigItem("ShopifyUsePresentmentMoney", "Shopify - użyj cennika prezentacyjnego do importu zamówień", AdvancedConfigItem.ValueType.Bool),
                new AdvancedConfigItem("ShopifyGetShippingMethodsLimit", "Shopify - limit stron zamówień do przeszukania pod kątem metod dostawy", AdvancedConfigItem.ValueType.Int)
            };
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

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Tags a user can insert. Each id is the literal tag text and points to an
        /// ExtendedProperties key for the order's financial or fulfillment status; the second value
        /// is its Polish label.
        /// </summary>
        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            return new[]
            {
                new IdNamePair("{ExtendedProperties[\"financial_status\"]}", "Status finansowy zamówienia"),
                new IdNamePair("{ExtendedProperties[\"fulfillment_status\"]}", "Status wydania zamówienia")
            };
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedException();
        }
    }
}
