/*
 * Connects the broker's platform contract to a remote store through one PowerHubClient built over
 * a Context, and converts data in both directions. Context settings decide which product field is
 * the symbol (SKU or EAN), which price is read, the default language and the VAT rate for shipping
 * lines. Products are read in two steps: GetProductsListCommand turns remote string ids into
 * numeric ids and records each pair in a static cache, and GetProductsCommand can only fetch ids
 * already in that cache. Orders are listed, then fetched by their string sub_id and rebuilt by
 * CollectOrder into broker orders with product, shipping and balancing positions. Status changes,
 * product creation and updates, and invoice uploads are sent item by item, with one result or
 * error per input.
 */
using Broker.BrokerTypes;
using PowerHub;
using PowerHub.Client.Types.Orders;
using System;
using System.Collections.Generic;
using System.Linq;
using static PowerHub.Client.Types.Orders.Get_Response;
using Order = Broker.BrokerTypes.Order;

namespace Broker.Platforms
{
    /// <summary>
    /// Every numeric order or product id handed to the broker is a hash of the remote string id,
    /// and the string itself travels as sub_id or through the product cache.
    /// </summary>
    public class PowerHub : BrokerProxy
    {

        /// <summary>
        /// Shared settings read by most commands: symbol field, price field, default language,
        /// shipping tax mode, payment-method sample size and URL building.
        /// </summary>
        private global::PowerHub.Context context;
        private global::PowerHub.Client.PowerHubClient _client;
        /// <summary>
        /// Static, so it is shared by every instance and lasts as long as the process. Keys are
        /// MakeProductId hashes and values are remote product ids. Only GetProductsListCommand
        /// writes it and only GetProductsCommand reads it, so a listing must come first.
        /// </summary>
        private static Dictionary<long, string> product_ids_cache = new Dictionary<long, string>();

        public PowerHub(StorePlatform storePlatform)
            : base(storePlatform)
        {

            this.storePlatform = storePlatform;

            // The client below is built from this context, so the context must exist first.
            context = new global::PowerHub.Context(true);

            _client = new global::PowerHub.Client.PowerHubClient(context);
        }

        /// <summary>
        /// Each command goes through this accessor, which returns the one client created in the
        /// constructor.
        /// </summary>
        private global::PowerHub.Client.PowerHubClient GetClient()
        {
            return _client;
        }


        public PowerHub(ConfigPage configPage) : base(configPage)
        {
           // The page must be a ConnectionSettings, the type GetConfigPage returns; any other
           // ConfigPage makes this cast throw InvalidCastException.
           var  conn = (global::PowerHub.Config.ConnectionSettings)configPage;
           context = conn.GetBrokerContext();

            _client = new global::PowerHub.Client.PowerHubClient(context);
        }


        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedPowerHub();
        }

        /// <summary>
        /// Yields one result per input product, in input order, keyed by local_id. local_id is read
        /// before the try, so a product without it throws and ends the whole command instead of
        /// producing a failed result.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            CommandResults ret = new CommandResults();
            foreach (var prod in Products)
            {
                var result = new CommandResult();
                result.id = prod.local_id.Value;
                result.success = true;
                try
                {                 
                    // Images are sent only after the product was created and its remote id is
                    // known.
                    var product_id = GetClient().CreateProduct(prod);

                    if (prod.images?.Any() == true)
                    {
                        GetClient().AddProductImages(product_id, prod, false);
                    }

                    // On success the message carries the new remote product id.
                    result.message = product_id;
                }
                catch (Exception e)
                {
                    result.success = false;
                    result.message = e.Message;
                }
                finally
                {
                    // Runs on success and failure alike, so Results always has one entry per
                    // product.
                    ret.Results.Add(result);
                }
            }


            return ret;
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedPowerHub();
        }

        public override void Dispose()
        {

        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedPowerHub();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            var ret = new GetCategoriesCommandResult();

            var resp = GetClient().GetCategories();

            // Each remote category becomes a broker category with its _id and name.
            ret.Categories.AddRange(resp.Select(c => new Category() { id = c._id, name = c.name }));

            return ret;
        }

        public override ConfigPage GetConfigPage()
        {
            return new global::PowerHub.Config.ConnectionSettings();
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedPowerHub();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedPowerHub();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedPowerHub();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedPowerHub();
        }

        /// <summary>
        /// Builds light order entries. Status comes from the last flag on the order, or from
        /// statusId when no flag has a definition id.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            GetOrderListCommandResult ret = new GetOrderListCommandResult();
            var orders = GetClient().GetOrderList(order_statuses, limit);
            
            foreach (var order in orders)
            {
                var listItem = new OrderListItem();
                // The numeric id is a hash of the remote string id; sub_id keeps the string, which
                // GetOrdersBySubIdsCommand and SetOrderStatusCommand later need.
                listItem.id = MakeOrderId(order.id);
                listItem.sub_id = order.id;
                listItem.notes = order.description;
                listItem.date = order.orderedAt;
                // An order without a currency code is reported in PLN.
                listItem.currency = string.IsNullOrEmpty(order.currencyCode)? "PLN": order.currencyCode;
                // With no first and last name this gives " ", which counts as blank, so the
                // company name is used. With company "Co" and identifier "X1" the result is "Co
                // (X1)"; with no name at all it is just "X1".
                listItem.customer_name = order.buyerFirstName + " " + order.buyerLastName;
                if(string.IsNullOrWhiteSpace(listItem.customer_name))
                {
                    listItem.customer_name = order.buyerCompanyName;
                }

                if (!string.IsNullOrWhiteSpace(order.buyerIdentifier))
                {
                    if (!string.IsNullOrWhiteSpace(listItem.customer_name))
                    {
                        listItem.customer_name = listItem.customer_name + " (" + order.buyerIdentifier  + ")";
                    }
                    else
                    {
                        listItem.customer_name =  order.buyerIdentifier;
                    }
                }

                // A missing amount to pay gives a total of 0.
                listItem.total = order.toPay.GetValueOrDefault();

                // The id and "group > name" label built here match those returned by
                // GetOrderStatusesCommand.
                var lastFlag = order.flags?.LastOrDefault();
                if(!string.IsNullOrEmpty(lastFlag?.flagDefinitionId))
                {
                    listItem.Status = new IdNamePair(lastFlag.flagDefinitionId, lastFlag.groupName  + " > " + lastFlag.name);
                }
                else if(!string.IsNullOrEmpty(order.statusId))
                {
                    // A status id that is not among the flags is kept with an empty name.
                    var statusVal = GetClient().flags.Value.FirstOrDefault(f => string.Compare(f.id, order.statusId, true) == 0);
                    listItem.Status = new IdNamePair(statusVal?.id ?? order.statusId, statusVal?.name ?? "");
                }

                ret.Orders.Add(listItem);
            }

            return ret;
        }

        /// <summary>
        /// Product ids use the same hash, so equal strings give equal numbers whether they name an
        /// order or a product.
        /// </summary>
        private long MakeOrderId(string guid)
        {
            return Order.ComputeSubIdHashCode(guid);
        }

        private long MakeProductId(string guid)
        {
            return Order.ComputeSubIdHashCode(guid);
        }

        /// <summary>
        /// No marker storage is declared for this platform.
        /// </summary>
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.None;
        }

        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            throw new NotImplementedPowerHub();
        }

        /// <summary>
        /// Flattens every flag group into its definitions. Each id is the definition id and each
        /// name is "group &gt; definition", for example group "Shipping" with definition "Sent"
        /// gives "Shipping &gt; Sent".
        /// </summary>
        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            GetOrderStatusesCommandResult ret = new GetOrderStatusesCommandResult();

            var resp = GetClient().GetOrderFlags();

            ret.Statuses = new List<IdNamePair>(resp.SelectMany(f => f.flagDefintions.Select(fe => new IdNamePair(fe.id, f.name + " > " + fe.name))));

            return ret;
        }

        /// <summary>
        /// Methods are found by sampling up to get_payment_methods_limit orders of any status, so a
        /// method not used in that sample is not offered. Id and name are both the method string.
        /// </summary>
        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            GetPaymentMethodsCommandResult ret = new GetPaymentMethodsCommandResult();

            var orders = GetClient().GetOrderList(null, context.get_payment_methods_limit);

            var pmethods = orders.Select(o => o.paymentMethod).Distinct().ToList();

            ret.Payments = new List<IdNamePair>(pmethods.Select(m => new IdNamePair(m, m)));

            return ret;
        }

        /// <summary>
        /// Each requested id is handled in its own try, so one failing product adds a line error
        /// and the rest still load.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            var ret = new GetProductsCommandResult();

            

            foreach (var id in product_ids)
            {

                try
                {
                   
                    // Ids never seen by GetProductsListCommand in this process fail here with an
                    // error for that id.
                    if (!product_ids_cache.ContainsKey(id))
                    {
                        throw new Exception("Brak powiązania product_id <=> product.id");
                    }

                    var guid = product_ids_cache[id];

                    var product = GetClient().GetProduct(guid);

                    var brokerProduct = new Product();
                    // The same SKU/EAN choice is used in the product list and in order positions,
                    // so symbols agree across commands.
                    brokerProduct.symbol = context.product_id_field == global::PowerHub.Context.ProductIdFields.SKU ? product.SKU: product.EAN;
                    var localiazedInfo = product.info;
                    brokerProduct.name = localiazedInfo?.name;
                    if (include_descriptions)
                    {
                        brokerProduct.description = localiazedInfo?.description;
                    }
                    // The requested numeric id is returned unchanged, so the caller can match the
                    // product to its request.
                    brokerProduct.id = id;
                    brokerProduct.ean = product.EAN;
                    brokerProduct.enabled = true;
                    brokerProduct.weight = product.weight;
                    brokerProduct.manufacturer = product.manufacturer;
                    brokerProduct.Price = new Price();
                    // Chooses standard, wholesale or discount price per the context, and any other
                    // setting reads the default price. A missing prices object or missing value
                    // gives 0.
                    brokerProduct.Price.price_gross = context.price_field == global::PowerHub.Context.PriceFields.STANDARD_PRICE ? product.prices?.standard ?? 0 :
                                                           context.price_field == global::PowerHub.Context.PriceFields.WHOLESALE_PRICE ? product.prices?.wholesale ?? 0 :
                                                           context.price_field == global::PowerHub.Context.PriceFields.DISCOUNT_PRICE ? product.prices?.discount ?? 0 :
                                                           product.prices?.@default ?? 0;
                                                           
                    // A missing price gives VAT rate 0, as it gives gross price 0 above.
                    brokerProduct.Price.vat_rate = product.prices?.vatType ?? 0;
                    // Called only after both gross price and VAT rate are set; CollectOrder keeps
                    // the same order.
                    brokerProduct.Price.FromGrossToNet(2);


                    if (product.attributes?.Any() == true)
                    {
                        // The attribute name becomes the pair's id and its value the pair's name.
                        brokerProduct.attributes = new List<IdNamePair>(product.attributes.Select(i => new IdNamePair(i.name, i.value)));
                    }


                    if (include_images)
                    {
                        // When images are requested the list is never null, only empty; repeated
                        // URLs are kept once.
                        brokerProduct.image_urls = new List<string>();

                        if (product.images?.Any() == true)
                        {
                            brokerProduct.image_urls = new List<string>(product.images.Select(i => i.url).Distinct());
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(product.categoryId))
                    {
                        // The remote category string is turned into an integer with the same
                        // MakeId the category types use, and the product gets that single
                        // category.
                        int categoryId = Client.Types.Categories.GetList_Response.MakeId(product.categoryId);
                        brokerProduct.categories = new List<int>();
                        brokerProduct.categories.Add(categoryId);
                    }

                    ret.Products.Add(brokerProduct);
                }
                catch (Exception e)
                {
                    // The error keeps the requested id and the whole exception.
                    ret.Errors.Add(new LineError() { id = id, error = e.Message, inner_exception = e});
                }
            }

            return ret;
        }

        /// <summary>
        /// Lists every remote product whose symbol is not blank and records its id in the static
        /// cache for later GetProductsCommand calls.
        /// </summary>
        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            var ret = new GetProductsListCommandResult();

            var products = GetClient().GetProductList();

            foreach (var product in products)
            {
                var brokerProduct = new ProductListItem();
                brokerProduct.symbol = context.product_id_field == global::PowerHub.Context.ProductIdFields.SKU ? product.SKU : product.EAN;
                if (string.IsNullOrWhiteSpace(brokerProduct.symbol))
                {
                    // Skipped products are not cached either, so they cannot be fetched by id
                    // later.
                    continue;
                }

                brokerProduct.id = MakeProductId(product.id);

                // Picks the info entry whose language matches default_lang, ignoring case; the
                // name is null when none matches.
                brokerProduct.name = product.info?.Where(i => string.Compare(i.lang, context.default_lang, true) == 0).FirstOrDefault()?.name;

                // The indexer overwrites, so a later listing refreshes entries; if two remote ids
                // hash to one number, the later one wins.
                product_ids_cache[brokerProduct.id] = product.id;

                ret.ProductListItem.Add(brokerProduct);
            }

            return ret;
        }

        public override Scope GetScope()
        {
            // The capabilities declared for this platform, combined as flags.
            return Scope.ProductSyncSource |
                   Scope.StaticProductsDestination |
                   Scope.OrderSource |
                   Scope.OrderMarkerControl |
                   Scope.InvoiceDestination |
                   Scope.OrderStatusSource |
                   Scope.OrderStatusModification;
        }

        /// <summary>
        /// Offers each delivery method by name, with id and name both the method name, then adds
        /// the default shipping name used by CollectOrder when an order has no imported delivery
        /// id.
        /// </summary>
        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {

            var ret = new GetShippingMethodsCommandResult();

            ret.ShippingMethods = new List<IdNamePair>(GetClient().delivery_methods.Value.Select(m => new IdNamePair(m.name, m.name)));

            ret.ShippingMethods.Add(new IdNamePair(global::PowerHub.Context.default_shipping_name, global::PowerHub.Context.default_shipping_name));

            return ret;
        }

        /// <summary>
        /// Every ProductIdFields enum name is offered, with key and value the same, for example SKU
        /// mapped to SKU.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            var ret = new Dictionary<string, string>();

            var vals = Enum.GetNames(typeof(global::PowerHub.Context.ProductIdFields)).ToList();
            vals.ForEach(field => ret.Add(field, field));

            return ret;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedPowerHub();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedPowerHub();
        }

        /// <summary>
        /// For each status change, checks the requested status against the known flags (ignoring
        /// case) before sending it. The result is keyed by order_id while the remote call uses
        /// sub_id; on success the message is the flag name.
        /// </summary>
        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            var ret = new CommandResults();

            using (var it = OrderStatusFlags.GetEnumerator())
            {
                while (it.MoveNext())
                {
                    var result = new CommandResult();
                    result.id = it.Current.order_id;
                    result.success = true;
                    try
                    {
                        var flag = GetClient().flags.Value.Where(f => string.Compare(f.id, it.Current.status, true) == 0).FirstOrDefault();
                        if (flag == null)
                        { 
                            // An unknown status fails only this item; the remote update is not
                            // attempted.
                            throw new Exception("Nieprawidłowy ID flagi: '" + it.Current.status + "'");
                        }
                        result.message = flag.name;

                        // The status string is sent as given, not the casing stored in the flag
                        // list.
                        GetClient().SetOrderStatus(it.Current.sub_id, it.Current.status);

                    }
                    catch (Exception e)
                    {
                        result.success = false;
                        result.message = e.Message;
                    }
                    finally
                    {
                        ret.Results.Add(result);
                    }

                }
            }


            return ret;
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedPowerHub();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            // Nothing is done here; the result list is always empty.
            return new CommandResults();
        }

        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            CommandResults ret = new CommandResults();

            // These two options throw at once, before any product is handled, so the whole command
            // fails instead of giving per-product results.
            if (update_url) throw new NotImplementedPowerHub("Adresy URL");
            if (update_status) throw new NotImplementedPowerHub("Statusy produktów");
           
            foreach (var prod in Products)
            {
                var result = new CommandResult();
                result.id = prod.local_id.Value;
                result.success = true;
                try
                {
                    // Products are matched by symbol, so an empty symbol fails this item before
                    // any remote call.
                    if (string.IsNullOrEmpty(prod.symbol))
                    {
                        throw new Exception("Pusty symbol produktu");
                    }

                    // One symbol can match several remote products; each distinct remote id is
                    // updated in turn.
                    var finalProds = GetClient().GetProducts(prod.symbol);

                    var symbols = finalProds.Select(p => p.id).Distinct();

                    int ok = 0;

                    if (!symbols.Any())
                    {
                        throw new Exception("W sklepie nie istnieje produkt o takim symbolu");
                    }

                    // If an update throws midway, earlier updates stay applied and the item is
                    // reported as failed with that error.
                    foreach (var final_prod in symbols)
                    {
                        GetClient().UpdateProduct(final_prod, prod, update_name, update_desc, update_price, update_quantity, update_weight, update_ean, update_manufacturer, update_attributes, update_categories);

                        if (update_images)
                        {
                            // Images here pass true, while creation passes false.
                            GetClient().AddProductImages(final_prod, prod, true);
                        }
                        ok++;
                    }

                    // The message is the count of updated remote products, for example "2" when
                    // two products share the symbol.
                    result.message = ok.ToString();
                }
                catch (Exception e)
                {
                    result.success = false;
                    result.message = e.Message;
                }
                finally
                {
                    ret.Results.Add(result);
                }

            }

            return ret;
        }


      
        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedPowerHub();
        }

        /// <summary>
        /// Sends each invoice to the order named by sub_id; the result is keyed by order_id and
        /// carries a message only on failure.
        /// </summary>
        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            CommandResults ret = new CommandResults();

            foreach (var inv_order in OrderInvoices)
            {
                var result = new CommandResult();
                result.id = inv_order.order_id;
                result.success = true;
                try
                {                   
                    GetClient().UploadInvoiceForOrder(inv_order.sub_id, inv_order.local_invoice_number, inv_order.pdfInvoce);
                }
                catch (Exception e)
                {
                    result.success = false;
                    result.message = e.Message;
                }
                finally
                {
                    ret.Results.Add(result);
                }
            }

            return ret;
        }

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            // Two advanced setting keys, each with its label.
            return new AdvancedConfigItem[] { new AdvancedConfigItem("PowerHubGetPaymentMethodsLimit", "Limit zamówień do przeszukania pod kątem metod płatności"),
                                              new AdvancedConfigItem("PowerHubDefaultUnitId", "ID domyślnej jednostki miary towarów")
            };
        }

        /// <summary>
        /// Fetches each order by its string id and rebuilds it; errors are keyed by the same hash
        /// used as the order id in GetOrderListCommand.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            GetOrdersCommandResult ret = new GetOrdersCommandResult();

            foreach (var sub_id in sub_ids)
            {
                // A failure while fetching or collecting an order is recorded for that order.
                try
                {
                    var orderGet = GetClient().GetOrder(sub_id);
                    var order = CollectOrder(orderGet);
           
                    ret.Orders.Add(order);
                }
                catch (Exception e)
                {
                    ret.Errors.Add(new LineError() { id = MakeOrderId(sub_id), error = e.Message, inner_exception = e });
                }
            }
         
            return ret;
        }

        /// <summary>
        /// Turns one full remote order into a broker order: totals and discount, status, payer and
        /// receiver, then product, shipping and balancing positions. An unknown flag or an unknown
        /// imported delivery id throws, so the caller records the whole order as an error.
        /// </summary>
        private BrokerTypes.Order CollectOrder(Client.Types.Orders.Get_Response item)
        {           
            var order = new BrokerTypes.Order();
            order.id = MakeOrderId(item.Id);
            order.sub_id = item.Id;

            order.date = item.CreatedAt;
            order.want_invoice = item.Payment.IsInvoiceExpected;
            // The total is the price before discount when known, and the difference is the
            // discount. Example: 120 before discount and 100 to pay give total 120 and discount
            // 20. With no pre-discount price the total equals the amount to pay and no discount is
            // set.
            order.total = item.Payment.PriceWithoutDiscount ?? item.Payment.PriceToPay;
            if(item.Payment.PriceToPay < order.total)
            {
                order.total_discount = order.total - item.Payment.PriceToPay;
            }
            
            order.payment_amount = item.Payment.Paid;
            order.payment_date = item.Payment.PaymentDate;
            order.payment_method = item.Payment.PaymentMethod;
            order.pickup_point = item.Receiver?.PickUpPointId;
            order.notes = item.Description ?? "";
            order.COD = item.Payment.COD;
            // The currency is upper-cased, and an empty one becomes PLN.
            order.currency = item.Payment.CurrencyCode?.ToUpper();
            if(String.IsNullOrEmpty(order.currency))
            {
                order.currency = "PLN";
            }
            order.order_source = item.ImportInfo.Source;

            // The first flag is used here, while the order list uses the last one; the status name
            // is the flag name alone, without a group.
            var flag_id = item.Flags?.FirstOrDefault()?.FlagDefinitionId;

            if (!string.IsNullOrEmpty(flag_id))
            {
                var flag = GetClient().flags.Value.Where(f => string.Compare(f.id, flag_id, true) == 0).FirstOrDefault();
                if(flag == null)
                {
                    throw new Exception("Zamówienie posiada odłączoną flagę " + flag_id);
                }

                order.Status = new IdNamePair(flag.id, flag.name);
            }
            else if(!string.IsNullOrEmpty(item.statusId))
            {
                var statusVal = GetClient().flags.Value.FirstOrDefault(f => string.Compare(f.id, item.statusId, true) == 0);
                order.Status = new IdNamePair(statusVal?.id ?? item.statusId, statusVal?.name ?? "");
            }

            order.CustomerPayment = new Customer();
            order.CustomerPayment.id = item.Payer.ExternalId;
            order.CustomerPayment.first_name = item.Payer.FirstName ?? "";
            order.CustomerPayment.last_name = item.Payer.LastName ?? "";
            order.CustomerPayment.name = item.Payer.CompanyName ?? "";
            order.CustomerPayment.vat_id = item.Payer.TaxIdentifier ?? "";
            // Joins street, house number and "/local" when a local number exists, then collapses
            // double spaces and trims. Street "Main", number "5", local "3" gives "Main 5 /3";
            // without a local number, "Main 5 " trims to "Main 5".
            order.CustomerPayment.address = item.Payer.Street + " " + item.Payer.HouseNumber + " " + (string.IsNullOrWhiteSpace(item.Payer.LocalNumber) ? "" : "/" + item.Payer.LocalNumber);
            order.CustomerPayment.address = order.CustomerPayment.address.Replace("  ", " ").Trim();
            order.CustomerPayment.city = item.Payer.City ?? "";
            order.CustomerPayment.postcode = item.Payer.PostalCode ?? "";
            // The payer country defaults to PL, while the receiver country below defaults to
            // empty.
            order.CustomerPayment.country_iso_code = item.Payer.CountryCode ?? "PL";
            // Contact details fall back to the buyer data from the import info, then to empty.
            order.CustomerPayment.phone = item.Payer.PhoneNumber ?? item.ImportInfo.BuyerPhone ?? "";
            order.CustomerPayment.email = item.Payer.Email ?? item.ImportInfo.BuyerEmail ?? "";

            order.CustomerShipping = new Customer();
            // The receiver may be null; its fields then become empty, and phone and email are
            // taken from the payer.
            order.CustomerShipping.id = item.Receiver?.ExternalId;
            order.CustomerShipping.first_name = item.Receiver?.FirstName ?? "";
            order.CustomerShipping.last_name = item.Receiver?.LastName ?? "";
            order.CustomerShipping.name = item.Receiver?.CompanyName ?? "";
            // With a null receiver the parts join to "  ", which the next line reduces to an empty
            // string.
            order.CustomerShipping.address = item.Receiver?.Street + " " + item.Receiver?.HouseNumber + " " + (string.IsNullOrWhiteSpace(item.Receiver?.LocalNumber) ? "" : "/" + item.Receiver?.LocalNumber);
            order.CustomerShipping.address = order.CustomerShipping.address.Replace("  ", " ").Trim();
            order.CustomerShipping.city = item.Receiver?.City ?? "";
            order.CustomerShipping.postcode = item.Receiver?.PostalCode ?? "";
            order.CustomerShipping.country_iso_code = item.Receiver?.CountryCode ?? "";
            order.CustomerShipping.phone = item.Receiver?.PhoneNumber ?? order.CustomerPayment.phone;
            order.CustomerShipping.email = item.Receiver?.Email ?? order.CustomerPayment.email;

            order.Positions = new List<OrderPosition>();

            // Sums the gross value of every position added, to compare with order.total below.
            decimal total = 0;
            decimal? maxVat = null;
            decimal? minVat = null;
            // productsVat takes the rate of the first item. minVat and maxVat stay null until the
            // first item is seen.
            decimal productsVat = 0;

            foreach (var product in item.Items)
            {
                var pos = new OrderPosition();
                pos.type = OrderPosition.PositionType.PRODUCT;
                pos.symbol = context.product_id_field == global::PowerHub.Context.ProductIdFields.SKU ? product.Sku : product.Ean;
                pos.name = product.Name;
                // The hash matches the ids from GetProductsListCommand, so positions can be looked
                // up in the product cache.
                pos.remote_id = MakeProductId(product.Id);
                pos.quantity = product.Quantity;
                pos.Price = new Price();
                pos.Price.price_gross = product.Price;
                pos.Price.vat_rate = product.VAT;
                pos.Price.FromGrossToNet(2);
                order.Positions.Add(pos);
                // Example: two items at 10 each plus one at 5 add 25.
                total += pos.Price.price_gross * pos.quantity;
                if (order.Positions.Count == 1) productsVat = pos.Price.vat_rate;
                if (!minVat.HasValue || pos.Price.vat_rate < minVat)
                {
                    minVat = pos.Price.vat_rate;
                }
                if (!maxVat.HasValue || pos.Price.vat_rate > maxVat)
                {
                    maxVat = pos.Price.vat_rate;
                }
            }

            // The tax mode decides the VAT rate used for the delivery line and the additional cost
            // line. With no items, the biggest and smallest modes give 0 and the first-product
            // mode gives 0. The first-product mode uses productsVat, the rate of the first item.
            decimal shptax = 0;
            if(context.shipping_tax_mode == Context.ShippingTaxMode.BIGGEST_PRODUCT_TAX)
            {
                shptax = maxVat.GetValueOrDefault();
            }

            if (context.shipping_tax_mode == Context.ShippingTaxMode.SMALLEST_PRODUCT_TAX)
            {
                shptax = minVat.GetValueOrDefault();
            }

            if (context.shipping_tax_mode == Context.ShippingTaxMode.FIRST_PRODUCT_TAX)
            {
                shptax = productsVat;
            }

            // NO_VAT uses the context default rate; any mode not checked here leaves the rate at
            // 0.
            if (context.shipping_tax_mode == Context.ShippingTaxMode.NO_VAT)
            {
                shptax = global::PowerHub.Context.default_vat_rate;
            }

            // Only a positive delivery cost adds a shipping line; a missing cost compares false
            // and adds nothing.
            if (item.Payment.DeliveryCost > 0)
            {
                var pos = new OrderPosition();
                pos.type = OrderPosition.PositionType.SHIPPING;

                // The imported delivery id must match some delivery method's externalId, ignoring
                // case, or the whole order fails.
                if (!string.IsNullOrEmpty(item.ImportInfo.ImportedDeliveryId))
                {
                    var dm = GetClient().delivery_methods.Value.Where(d => string.Compare(d.externalId, item.ImportInfo.ImportedDeliveryId, true) == 0).FirstOrDefault();
                    if (dm == null)
                    { 
                        throw new Exception("Nie istnieje metoda dostawy o ID '" + item.ImportInfo.ImportedDeliveryId + "'");
                    }

                    pos.name = dm.name;
                    pos.symbol = dm.name;
                }
                else
                {
                    // The default name matches the extra entry offered by
                    // GetShippingMethodsCommand.
                    pos.name = global::PowerHub.Context.default_shipping_name;
                    pos.symbol = global::PowerHub.Context.default_shipping_name;
                }
                
                pos.quantity = 1;
                pos.Price = new Price();
                pos.Price.price_gross = item.Payment.DeliveryCost.Value;
                pos.Price.vat_rate = shptax;
                pos.Price.FromGrossToNet(2);

                order.Positions.Add(pos);
                total += pos.Price.price_gross * pos.quantity;
            }


            // Whatever the total still holds beyond products and shipping becomes an extra cost
            // line at the shipping rate. Example: total 130, items 100, delivery 20 gives a line
            // of 10. Gaps of 0.01 or less, and negative gaps, add no line.
            var additional_cost_gross = order.total - total;
            if(additional_cost_gross > 0.01m)
            {
                var pos = new OrderPosition();
                pos.type = OrderPosition.PositionType.ADDITIONAL_COSTS_OR_DISCOUNT;
                pos.name = "Koszt dodatkowy";                
                pos.quantity = 1;
                pos.Price = new Price();
                pos.Price.price_gross = additional_cost_gross;
                pos.Price.vat_rate = shptax;
                pos.Price.FromGrossToNet(2);

                order.Positions.Add(pos);
                total += pos.Price.price_gross * pos.quantity;
            }

            return order;
        }    
    
        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedPowerHub();
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            // The order page address is built by the context from the string sub_id.
            return context.MakeURL("OrderDetails.aspx?orderid=" + sub_id);
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedPowerHub();
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedPowerHub();
        }

        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            // No tags are offered; the list is always empty.
            return new IdNamePair[] { };
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedPowerHub();
        }
    }
}
