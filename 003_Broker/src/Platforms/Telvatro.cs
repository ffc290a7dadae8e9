/*
 * Adapts a shop's remote API client to the broker's generic commands. Reads turn the shop's order
 * lists, orders with payments, customers and positions, categories, statuses, payment types,
 * products and product options into broker types. Writes create and update products and options,
 * change order status, and stamp an import marker with a document number into an order's merchant
 * notes. That marker is later read back to mark listed orders as imported. GetProductsListCommand
 * fills a static option-to-parent map that GetProductsCommand needs to resolve variant ids, so the
 * list must be fetched first in the same process. Operations the shop does not support throw the
 * nested exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Broker.BrokerHelpers;
using Broker.BrokerTypes;
using Newtonsoft.Json;
using MeldaRo.Config;
using MeldaRo.MeldaRo;
using MeldaRo.stCategory;
using MeldaRo.stOrder;
using MeldaRo.stPaymentType;
using MeldaRo.stProduct;
using MeldaRo.stUser;
using MeldaRo.Types;

namespace Broker.Platforms
{
    /// <summary>
    /// Variant ids exchanged with the broker are option ids with their sign flipped, while products
    /// keep their positive shop ids; Math.Abs recovers the option id wherever a variant id comes
    /// back in.
    /// </summary>
    class Telvatro : BrokerProxy
    {
        /// <summary>
        /// Maps an option id (positive) to its parent product id. It is static, so entries outlive
        /// the instance that created them. Only GetProductsListCommand writes it;
        /// GetProductsCommand reads it, and a variant id absent from it ends up as a LineError for
        /// that variant.
        /// </summary>
        static Dictionary<long, long> parent_product_mapping = new Dictionary<long, long>();

        /// <summary>
        /// Settings for the connection; this class reads discount_info_in_notes,
        /// get_order_delivery_inpost and service_url from it.
        /// </summary>
        MeldaRo.Context context;
        /// <summary>
        /// Every remote call goes through this client, which also exposes the cached order_statuses
        /// list and a cache cleared by UpdateFinalVariantDataCommand.
        /// </summary>
        MeldaRo.MeldaRo.MeldaRo client;



        /// <summary>
        /// Znacznik w notatkach i uwagach sprzedawcy informujący, że zamówienie zostało wcześniej zaimportowane do EBOX
        /// </summary>
        const string import_flag = "[SubSync] Zamówienie zaimportowane";

        public Telvatro(StorePlatform storePlatform)
            : base(storePlatform)
        {
            // ServicePointManager.SecurityProtocol is process-wide, so this setting applies to
            // every HTTP connection in the process, not just this client, and must be set before
            // the client makes its first call.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            this.context = new MeldaRo.Context(storePlatform, true);
            this.client = new MeldaRo.MeldaRo.MeldaRo(this.context);
        }


        public Telvatro(ConfigPage configPage)
            : base(configPage)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // The cast throws InvalidCastException unless the page is the ConnectionSettings
            // returned by GetConfigPage.
            var page = (MeldaRo.Config.ConnectionSettings)configPage;

            context = page.GetBrokerContext();
            client = new MeldaRo.MeldaRo.MeldaRo(context);
        }


        public override Broker.BrokerTypes.OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.EXTENDED_PROPERTIES;
        }


        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedTelvatro();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedTelvatro();
        }

        /// <summary>
        /// Creates each product separately, so one failure does not stop the rest. Every product
        /// yields exactly one result: the finally block adds it whether the call succeeded or not.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            CommandResults results = new CommandResults();
            foreach (var product in Products)
            {
                CommandResult result = new CommandResult();
                // local_id is read outside the try, so each product must carry a local_id; a null
                // one throws out of the whole command instead of becoming a failed result.
                result.id = product.local_id.Value;
                result.success = true;

                try
                {
                    var product_id = client.CreateProduct(product);
                    // On success the message carries the id the shop assigned to the new product.
                    result.message = product_id.ToString();
                }
                catch (Exception exc)
                {
                    result.success = false;
                    // The failure message keeps the stack trace after a line break for diagnosis
                    // on the broker side.
                    result.message = exc.Message + "\r\n" + exc.StackTrace;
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
            throw new NotImplementedTelvatro();
        }


        public override void Dispose()
        { }


        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            GetCategoriesCommandResult result = new GetCategoriesCommandResult();

            var categories = client.GetCategories();

            foreach (var category in categories)
            {
                // Shop ids arrive as strings and are parsed to Int32; a missing or empty parent_id
                // is stored as 0, e.g. parent_id "" gives parent 0, "12" gives 12.
                result.Categories.Add(new BrokerTypes.Category()
                {
                    id = Convert.ToInt32(category.id),
                    name = category.name,
                    parent_id = Convert.ToInt32(String.IsNullOrEmpty(category.parent_id) ? "0" : category.parent_id)
                });
            }

            return result;
        }


        public override ConfigPage GetConfigPage()
        {
            var page = new ConnectionSettings();
            // The platform is handed to the page so the constructor taking a ConfigPage can later
            // build its context from it.
            page.storePlatform = this.storePlatform;
            return page;
        }


        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedTelvatro();
        }


        /// <summary>
        /// Builds summary rows for the orders the client returns for the given statuses and limit.
        /// The statuses arrive as strings and each must parse as an integer; a non-numeric one
        /// throws before any order is read.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            GetOrderListCommandResult result = new GetOrderListCommandResult();


            var notForLaterOrders = client.GetOrdersList(limit, order_statuses.Select(os => Convert.ToInt32(os)));

            foreach (var order in notForLaterOrders)
            {
                OrderListItem orderListItem = new OrderListItem();
                orderListItem.id = Convert.ToInt32(order.id);

                // sub_id is filled only when the shop's order number differs from its id, e.g. id
                // "125" with number "125" leaves it empty, number "A-125" sets it.
                if (order.number != order.id) orderListItem.sub_id = order.number;

                orderListItem.total = Convert.ToDecimal(order.total_amount);
                // Company and full name are joined with a space and trimmed, so an order without a
                // company yields just the person's name.
                orderListItem.customer_name = (order.order_user_data_billing_company + " " + order.order_user_data_billing_full_name).Trim();
                orderListItem.currency = order.order_currency_shortcut;
                orderListItem.date = order.created_at;
                // First throws if the order's status id is missing from the client's status list,
                // and that exception is not caught here.
                var orderStatus = client.order_statuses.Where(s => s.id == order.order_status_id).First();
                orderListItem.Status = new IdNamePair(orderStatus.id, orderStatus.opt_name);
                orderListItem.notes = order.description;
                // An order counts as imported when its merchant notes contain the marker; null
                // notes count as not imported.
                orderListItem.imported = order.merchant_notes?.Contains(import_flag) ?? false;
                // The document number is whatever SetOrdersAsImportedCommand put in brackets after
                // the marker, or "" if there is none.
                orderListItem.document = ParseDocumentNumber(order.merchant_notes);
                result.Orders.Add(orderListItem);
            }

            return result;
        }

        /// <summary>
        /// Returns the text in the first bracket pair after the last import marker in the notes.
        /// Example: notes "Call first\r\n" + marker + " [FV 12/1]" leave " [FV 12/1]" after the
        /// marker; '[' is at 1 and ']' at 9, so "FV 12/1" is returned. Null or empty notes, notes
        /// with no marker, missing brackets, or ']' before '[' all return "".
        /// </summary>
        private string ParseDocumentNumber(string merchant_notes)
        {
            if (!string.IsNullOrEmpty(merchant_notes))
            {
                if (merchant_notes.Contains(import_flag))
                {
                    // LastIndexOf makes the newest marker win if the notes hold several.
                    string analizeString = merchant_notes.Substring(merchant_notes.LastIndexOf(import_flag) + import_flag.Length);
                    int start_index = analizeString.IndexOf('[');
                    int end_index = analizeString.IndexOf(']');

                    if (start_index > -1 && end_index > -1 && start_index < end_index)
                    {
                        // The length end - start - 1 drops both brackets; "[]" gives "".
                        return analizeString.Substring(start_index + 1, end_index - start_index - 1);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Assembles each requested order from several remote calls (order, payments, optional
        /// user, positions) and then balances its positions against the order total. Any exception
        /// for one order becomes a LineError keyed by the requested id, and the loop moves on to
        /// the next order.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            GetOrdersCommandResult result = new GetOrdersCommandResult();

            foreach (var order_id in order_ids)
            {
                try
                {
                    Order order = new Order();
                    var telvatro_order = client.GetOrder(order_id);
                    var telvatro_payments = client.GetOrderPayment(order_id);
                    order.id = Convert.ToInt32(telvatro_order.id);
                    // Same sub_id rule as the order list: set only when number and id differ.
                    if (telvatro_order.number != telvatro_order.id) order.sub_id = telvatro_order.number;
                    order.notes = telvatro_order.description;
                    order.date = telvatro_order.created_at;
                    order.currency = telvatro_order.order_currency_shortcut;
                    order.total = Convert.ToDecimal(telvatro_order.total_amount);
                    var orderStatus = client.order_statuses.Where(s => s.id == telvatro_order.order_status_id).First();
                    order.Status = new IdNamePair(orderStatus.id, orderStatus.opt_name);
                    // Starts empty, so orders without payments still get a non-null payment
                    // method.
                    order.payment_method = "";
                    order.shop_notes = telvatro_order.merchant_notes;

                    // Method and payment date come from the first payment record. The amount sums
                    // only payments with cancel "0" and status "1"; e.g. 100 with status "1" plus
                    // a cancelled 50 gives 100. The payment date is written both to the
                    // ExtendedProperties dictionary, which must already be a Dictionary<string,
                    // object>, and to payment_date.
                    if (telvatro_payments != null && telvatro_payments.Any())
                    {
                        order.payment_method = telvatro_payments.FirstOrDefault().payment_opt_name;
                        order.payment_amount = telvatro_payments.Where(p => p.cancel == "0" && p.status == "1").Sum(p => Convert.ToDecimal(p.amount));
                        ((Dictionary<string, object>)order.ExtendedProperties)["payment_date"] = telvatro_payments.FirstOrDefault().payed_at;
                        order.payment_date = telvatro_payments.FirstOrDefault().payed_at;
                    }

                    // Billing customer: the shop user id serves as both id and symbol, and the
                    // email is filled in further down.
                    order.CustomerPayment = new Customer();
                    order.CustomerPayment.id = telvatro_order.sf_guard_user_id;
                    order.CustomerPayment.first_name = telvatro_order.order_user_data_billing_name;
                    order.CustomerPayment.last_name = telvatro_order.order_user_data_billing_surname;
                    order.CustomerPayment.name = telvatro_order.order_user_data_billing_company;
                    order.CustomerPayment.vat_id = telvatro_order.order_user_data_billing_vat_number;
                    order.CustomerPayment.symbol = telvatro_order.sf_guard_user_id;
                    // The two address lines are joined with a space; one pass of Replace turns a
                    // double space into one and Trim strips the ends, e.g. "Main 1 " + " " + "apt
                    // 2" gives "Main 1 apt 2", and "Main 1" with an empty second line gives "Main
                    // 1".
                    order.CustomerPayment.address = (telvatro_order.order_user_data_billing_address + " " + telvatro_order.order_user_data_billing_address_more).Replace("  ", " ").Trim();
                    order.CustomerPayment.city = telvatro_order.order_user_data_billing_town;
                    order.CustomerPayment.postcode = telvatro_order.order_user_data_billing_code;
                    // The shop stores a country name, which CountryNamesTranslations converts to
                    // an ISO code.
                    order.CustomerPayment.country_iso_code = CountryNamesTranslations.GetIsoCode(telvatro_order.order_user_data_billing_country);
                    order.CustomerPayment.phone = telvatro_order.order_user_data_billing_phone;
                    order.CustomerPayment.email = "";

                    order.CustomerShipping = new Customer();
                    order.CustomerShipping.id = telvatro_order.sf_guard_user_id;
                    order.CustomerShipping.first_name = telvatro_order.order_user_data_delivery_name;
                    order.CustomerShipping.last_name = telvatro_order.order_user_data_delivery_surname;
                    order.CustomerShipping.name = telvatro_order.order_user_data_delivery_company;
                    // The shipping customer reuses the billing VAT number, because the order
                    // carries only a billing one.
                    order.CustomerShipping.vat_id = telvatro_order.order_user_data_billing_vat_number;
                    order.CustomerShipping.symbol = telvatro_order.sf_guard_user_id;
                    order.CustomerShipping.address = (telvatro_order.order_user_data_delivery_address + " " + telvatro_order.order_user_data_delivery_address_more).Replace("  ", " ").Trim();
                    order.CustomerShipping.city = telvatro_order.order_user_data_delivery_town;
                    order.CustomerShipping.postcode = telvatro_order.order_user_data_delivery_code;
                    order.CustomerShipping.country_iso_code = CountryNamesTranslations.GetIsoCode(telvatro_order.order_user_data_delivery_country);
                    order.CustomerShipping.phone = telvatro_order.order_user_data_delivery_phone;
                    order.CustomerShipping.email = "";

                    // Orders placed by a registered user (id neither empty nor "0") take the email
                    // from that account's username, at the cost of one more remote call; guest
                    // orders use the email stored on the order. Both customers get the same
                    // address.
                    if (telvatro_order.sf_guard_user_id != "0" && !String.IsNullOrEmpty(telvatro_order.sf_guard_user_id))
                    {
                        var user = client.GetUser(telvatro_order.sf_guard_user_id);
                        order.CustomerPayment.email = user.username;
                        order.CustomerShipping.email = user.username;
                    }
                    else
                    {
                        order.CustomerPayment.email = telvatro_order.client_email;
                        order.CustomerShipping.email = telvatro_order.client_email;
                    }

                    order.Positions = new List<OrderPosition>();

                    // Positions are fetched with the id already converted to int, so ids beyond
                    // the Int32 range fail at the conversion above.
                    var telvatro_order_position = client.GetOrderPositions(order.id);
                    // Running gross sum of every position added below (products, shipping, extra
                    // cost), compared later with the order total.
                    decimal sum_positions_gross = 0;

                    foreach (var telvatro_order_product in telvatro_order_position)
                    {
                        OrderPosition position = new OrderPosition();
                        position.type = OrderPosition.PositionType.NORMAL;
                        position.name = telvatro_order_product.name;
                        position.remote_id = Convert.ToInt64(telvatro_order_product.product_id);
                        position.remote_line_id = Convert.ToInt64(telvatro_order_product.id);
                        position.symbol = telvatro_order_product.code;
                       position.quantity = Convert.ToDecimal(telvatro_order_product.quantity);
                        position.Price = new Price();
                        // Net, gross and VAT rate are taken from the shop as they are, with
                        // nothing recalculated.
                        position.Price.price_net = Convert.ToDecimal(telvatro_order_product.price);
                        position.Price.price_gross = Convert.ToDecimal(telvatro_order_product.price_brutto);
                        position.Price.vat_rate = Convert.ToDecimal(telvatro_order_product.vat);

                        // The discount note is written only when the setting is on and the shop
                        // reports a positive percent, e.g. 15 gives "Rabat 15%".
                        if (context.discount_info_in_notes)
                        {
                            if (telvatro_order_product.discount_in_percentSpecified && telvatro_order_product.discount_in_percent > 0)
                            {
                                position.notes = $"Rabat {telvatro_order_product.discount_in_percent}%";
                            }
                        }
                        order.Positions.Add(position);
                        sum_positions_gross += (position.quantity * position.Price.price_gross);
                    }

                    // Declared outside the shipping block so the extra-cost line below can reuse
                    // the shipping VAT rate; it stays 0 when there is no shipping line.
                    decimal delivery_vat_rate = 0;
                    // A shipping line is added for any cost of 0 or more, so free delivery still
                    // shows up as a zero-priced line.
                    if (telvatro_order.order_delivery_cost >= 0)
                    {
                        OrderPosition position = new OrderPosition();
                        position.type = OrderPosition.PositionType.SHIPPING;
                        position.name = telvatro_order.order_delivery_name;
                       position.quantity = Convert.ToDecimal(1);
                        position.Price = new Price();
                        position.Price.price_gross = Convert.ToDecimal(telvatro_order.order_delivery_cost);
                        delivery_vat_rate = Convert.ToDecimal(telvatro_order.order_delivery_tax);
                        position.Price.vat_rate = delivery_vat_rate;
                        // Only gross and VAT rate are set before FromGrossToNet(2). Unlike product
                        // lines, no net price comes from the shop.
                        position.Price.FromGrossToNet(2);
                        order.Positions.Add(position);
                        sum_positions_gross += (position.quantity * position.Price.price_gross);
                    }

                    // Doliczanie kosztów ukrytych, ew. korekta rabatu i sumy zamówienia
                    var out_of_the_box = Convert.ToDecimal(telvatro_order.total_amount) - sum_positions_gross;
                    if (out_of_the_box > 0.01M)
                    {
                        OrderPosition position = new OrderPosition();
                        position.type = OrderPosition.PositionType.ADDITIONAL_COST;
                        position.name = "Koszt dodatkowy";
                        position.quantity = Convert.ToDecimal(1);
                        position.Price = new Price();
                        position.Price.price_gross = out_of_the_box;
                        position.Price.vat_rate = delivery_vat_rate;
                        position.Price.FromGrossToNet(2);
                        order.Positions.Add(position);
                        sum_positions_gross += (position.quantity * position.Price.price_gross);
                    }
                    else if (out_of_the_box < -0.01M)
                    {
                        // The discount must be computed before the total is overwritten, or it
                        // would always be 0.
                        order.total_discount = sum_positions_gross - order.total;
                        order.total = sum_positions_gross;
                    }

                    order.want_invoice = telvatro_order.client_request_invoice;

                    // The pickup point is stored as JSON {"paczkomat": ...} only when the order
                    // has one and the setting is enabled. This assignment replaces whatever
                    // ExtendedProperties_Json held.
                    if (!String.IsNullOrEmpty(telvatro_order.order_delivery_inpost) && context.get_order_delivery_inpost)
                    {
                        order.ExtendedProperties_Json = Newtonsoft.Json.JsonConvert.SerializeObject(
                                                                    new { paczkomat = telvatro_order.order_delivery_inpost }
                                                        );
                    }


                    result.Orders.Add(order);
                }
                catch (Exception exc)
                {
                    result.Errors.Add(new LineError()
                    {
                        id = order_id,
                        error = exc.Message,
                        inner_exception = exc
                    });
                }
            }

            return result;
        }


        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            GetOrderStatusesCommandResult result = new GetOrderStatusesCommandResult();

            // Served from the client's status list, the same list that order reads look statuses
            // up in.
            var statuses = client.order_statuses;
            result.Statuses = statuses.Select(s => new IdNamePair(s.id, s.opt_name)).ToList();

            return result;
        }


        /// <summary>
        /// The shop's payment type name is used as both id and name.
        /// </summary>
        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            var payments = client.GetPaymentTypes();
            return new GetPaymentMethodsCommandResult()
            {
                Payments = new List<IdNamePair>(payments.Select(p => new IdNamePair(p.name, p.name)))
            };
        }


        /// <summary>
        /// Two passes. First, plain products are read by id. Second, variant ids (negative option
        /// ids) are resolved to their parent through parent_product_mapping. The per-call
        /// dictionaries keep option lists, product responses and image lists, so a parent is
        /// fetched at most once however many of its variants are requested. Each failing id becomes
        /// a LineError without stopping the others.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {

            GetProductsCommandResult result = new GetProductsCommandResult();
            Dictionary<long, BrokerTypes.Product> BrokerProducts = new Dictionary<long, BrokerTypes.Product>();
            Dictionary<long, IEnumerable<GetProductOptionsListResponse>> ProductOptions = new Dictionary<long, IEnumerable<GetProductOptionsListResponse>>();
            Dictionary<long, IEnumerable<GetProductImageListResponse>> ProudctImages = new Dictionary<long, IEnumerable<GetProductImageListResponse>>();
            Dictionary<long, GetProductResponse> ProductResponses = new Dictionary<long, GetProductResponse>();


            foreach (var product_id in product_ids)
            {
                try
                {
                    GetProductResponse product = client.GetProductById(product_id);

                    BrokerTypes.Product p = new BrokerTypes.Product();
                    // id is the shop's own id from the response; local_id echoes the id that was
                    // requested.
                    p.id = Convert.ToInt64(product.id);
                    p.local_id = product_id;
                    p.symbol = product.code;
                    p.name = product.name;
                    if (include_descriptions)
                    {
                        p.description = product.description;
                        p.short_description = product.short_description;
                    }
                    p.Price = new Price();
                    p.Price.price_net = Convert.ToDecimal(product.price);
                    p.Price.price_gross = Convert.ToDecimal(product.price_brutto);
                    p.Price.vat_rate = Convert.ToDecimal(product.vat);

                    p.quantity = Convert.ToDecimal(product.stock);

                    p.url = product.link;
                    // The EAN comes from the shop's man_code field.
                    p.ean = product.man_code;
                    // Only the value "1" means active; anything else yields a disabled product.
                    p.enabled = product.active == "1";

                    if (include_images)
                    {
                        // The image list is kept for reuse by this product's variants in the
                        // second pass.
                        var images = client.GetProductImages(Convert.ToInt32(product.id));
                        ProudctImages[product_id] = images;

                        // Default images are ordered first. Each image arrives as base64 and is
                        // decoded to bytes; an invalid string throws, turning the whole product
                        // into an error.
                        p.images = images.OrderByDescending(i => i.is_default)
                                         .Select(i => Convert.FromBase64String(i.image))
                                         .ToList();
                    }

                    result.Products.Add(p);

                    BrokerProducts[product_id] = p;
                    // Saved so variants of this product skip a second GetProductById call.
                    ProductResponses[product_id] = product;
                }
                catch (Exception exc)
                {
                    result.Errors.Add(new LineError()
                    {
                        id = product_id,
                        error = exc.Message,
                        inner_exception = exc
                    });
                }
            }

            foreach (var variant_id in variant_ids)
            {
                try
                {

                    // Math.Abs turns the variant id back into the option id. An option that was
                    // not listed earlier throws KeyNotFoundException, which is recorded as a
                    // LineError.
                    long product_id = parent_product_mapping[Math.Abs(variant_id)];
                    if (!ProductOptions.ContainsKey(product_id))
                    {
                        // All options of the parent are fetched once and filtered locally for
                        // every variant of that parent.
                        ProductOptions[product_id] = client.GetProductOptionsList(null, product_id);
                    }
                    // Single throws if no option or more than one option has this id.
                    var option = ProductOptions[product_id].Where(o => Convert.ToInt64(o.id) == Math.Abs(variant_id)).Single();



                    if (!ProductResponses.ContainsKey(product_id))
                    {
                        ProductResponses[product_id] = client.GetProductById(product_id);
                    }
                    var main_product = ProductResponses[product_id];

                    var product = new BrokerTypes.Product();
                    // The variant keeps the negative id it was requested with, so it matches the
                    // id in the product list.
                    product.id = variant_id;

                    product.parent_id = Convert.ToInt64(main_product.id);
                    product.symbol = option.code;

                    if (!String.IsNullOrWhiteSpace(option.name) && !String.IsNullOrWhiteSpace(option.value))
                    {
                        // The option's name and value are added only when both are present, e.g.
                        // "Shirt (Size: M)"; otherwise the parent's name is used alone.
                        product.name = main_product.name + " (" + option.name + ": " + option.value + ")";
                    }
                    else
                    {
                        product.name = main_product.name;
                    }

                    if (include_descriptions)
                    {
                        product.description = main_product.description;
                        product.short_description = main_product.short_description;
                    }
                    product.Price = new Price();
                    // The variant price starts from the parent's gross price and is then adjusted
                    // by the option's price text.
                    product.Price.price_gross = Convert.ToDecimal(main_product.price_brutto);
                    product.Price.vat_rate = Convert.ToDecimal(main_product.vat);

                    // The option price is text. "+10%" and "-10%" scale the parent gross, "+5" and
                    // "-5" shift it by an amount, and anything else replaces it. With a parent at
                    // 100: "+10%" gives 110, "-5" gives 95, "80" gives 80. Text that does not
                    // parse once its sign and '%' are trimmed throws and becomes a LineError.
                    if (option.price.StartsWith("+"))
                    {
                        if (option.price.EndsWith("%"))
                        {
                            product.Price.price_gross += product.Price.price_gross * (Convert.ToDecimal(option.price.Trim('+', '%')) / 100);
                        }
                        else
                        {
                            product.Price.price_gross += Convert.ToDecimal(option.price.Trim('+'));
                        }

                    }
                    else if (option.price.StartsWith("-"))
                    {
                        if (option.price.EndsWith("%"))
                        {
                            product.Price.price_gross -= product.Price.price_gross * (Convert.ToDecimal(option.price.Trim('-', '%')) / 100);
                        }
                        else
                        {
                            product.Price.price_gross -= Convert.ToDecimal(option.price.Trim('-'));
                        }
                    }
                    else
                    {
                        product.Price.price_gross = Convert.ToDecimal(option.price);
                    }

                    // Rounded to 2 decimals before the net price is derived, e.g. 100 with
                    // "+33.333%" gives 133.333, stored as 133.33.
                    product.Price.price_gross = Math.Round(product.Price.price_gross, 2);
                    product.Price.FromGrossToNet(2);

                    product.url = main_product.url;

                    product.ean = option.man_code;
                    product.enabled = main_product.active == "1";

                    if (include_images)
                    {
                        if (!ProudctImages.ContainsKey(product_id))
                        {
                            // Images are fetched by parent id, because options have none of their
                            // own.
                            ProudctImages[product_id] = client.GetProductImages(product_id);
                        }
                        var images = ProudctImages[product_id];

                        // Only the parent image whose id matches the option's image_id is kept, so
                        // the list may be empty.
                        product.images = images.Where(i => i.id == option.image_id).Select(i => Convert.FromBase64String(i.image)).ToList();

                    }
                    result.Products.Add(product);
                }
                catch (Exception exc)
                {
                    result.Errors.Add(new LineError()
                    {
                        id = variant_id,
                        error = exc.Message,
                        inner_exception = exc
                    });
                }
            }

            return result;
        }


        /// <summary>
        /// Lists products and options as one flat list and records each option's parent in
        /// parent_product_mapping for GetProductsCommand. Products and options without a code are
        /// skipped, as are options whose parent is not in the product list. Example: product 7 with
        /// options 31 and 32 yields items 7, -31 and -32, all with parent 7 at first. The stable
        /// sort keeps each product directly before its options, and then product 7's parent_id is
        /// reset to 0.
        /// </summary>
        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            GetProductsListCommandResult result = new GetProductsListCommandResult();

            var products = client.GetProductList();
            var options = client.GetProductOptionsList(null, null);

            foreach (var product in products)
            {
                BrokerTypes.ProductListItem product_item = new BrokerTypes.ProductListItem();
                if (String.IsNullOrEmpty(product.code)) continue;
                product_item.id = Convert.ToInt32(product.id);
                // Temporarily pointing a product at itself lets the sort below group it with its
                // options.
                product_item.parent_id = product_item.id;
                product_item.name = product.name;
                product_item.symbol = product.code;
                result.ProductListItem.Add(product_item);
            }

            foreach (var option in options)
            {
                BrokerTypes.ProductListItem option_item = new BrokerTypes.ProductListItem();
                var product = products.Where(p => p.id == option.product_id).FirstOrDefault();
                if (String.IsNullOrEmpty(option.code) || product == null) continue;
                // The negated option id keeps variant ids from colliding with product ids in the
                // same list.
                option_item.id = 0 - Convert.ToInt64(option.id);
                option_item.parent_id = Convert.ToInt64(option.product_id);

                if (!String.IsNullOrWhiteSpace(option.name) && !String.IsNullOrWhiteSpace(option.value))
                {
                    option_item.name = product.name + " (" + option.name + ": " + option.value + ")";
                }
                else
                {
                    option_item.name = product.name;
                }

                option_item.symbol = option.code;

                option_item.is_variant = true;
                result.ProductListItem.Add(option_item);

                // Keyed by the positive option id; a later listing overwrites older entries for
                // the same option.
                parent_product_mapping[Math.Abs(option_item.id)] = Convert.ToInt64(option.product_id);
            }

            result.ProductListItem = result.ProductListItem.OrderBy(pi => pi.parent_id).ToList();
            // After sorting, plain products are marked as top-level with parent 0, while variants
            // keep their real parent.
            result.ProductListItem.ForEach(pi => { if (!pi.is_variant) pi.parent_id = 0; });

            return result;
        }


        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedTelvatro();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedTelvatro();
        }


        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedTelvatro();
        }


        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedTelvatro();
        }


        /// <summary>
        /// Rewrites an order's merchant notes so they end with exactly one marker holding the new
        /// document number. Example: "Call first\r\n" + marker + " [FV 1]" with notes1 "FV 2": "
        /// [FV 1]" is removed, then the marker, and trimming leaves "Call first"; appending gives
        /// "Call first\r\n" + marker + " [FV 2]". Each order gets one result, failed or not.
        /// </summary>
        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            CommandResults results = new CommandResults();
            foreach (var flag in OrderImportFlags)
            {
                CommandResult result = new CommandResult();
                result.id = flag.order_id;
                result.success = true;

                try
                {
                    var telvatro_order = client.GetOrder(flag.order_id);
                    var merchant_notes = telvatro_order.merchant_notes ?? "";

                    var document_number = ParseDocumentNumber(merchant_notes);

                    if (!String.IsNullOrWhiteSpace(document_number))
                    {
                        // The old bracketed number is removed before the marker, because it sits
                        // right after the marker; Replace removes every occurrence of " [number]"
                        // in the notes.
                        merchant_notes = merchant_notes.Replace(" [" + document_number + "]", "");
                    }

                    merchant_notes = merchant_notes.Replace(import_flag, "").Trim();

                    merchant_notes = merchant_notes + $"\r\n{import_flag} [{flag.notes1}]";
                    // The final Trim drops the leading line break when the notes were empty,
                    // leaving only the marker line.
                    merchant_notes = merchant_notes.Trim();

                    client.UpdateOrderNotes(flag.order_id, merchant_notes);
                }
                catch (Exception exc)
                {
                    result.success = false;
                    result.message = exc.Message + "\r\n" + exc.StackTrace;
                }
                finally
                {
                    results.Results.Add(result);
                }
            }

            return results;
        }


        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            CommandResults results = new CommandResults();
            foreach (var flag in OrderStatusFlags)
            {
                CommandResult result = new CommandResult();
                result.id = flag.order_id;
                result.success = true;

                try
                {
                    // The status arrives as a string that must parse as an integer; a bad value
                    // fails only this order. The message carries the description the client
                    // returns.
                    var status_description = client.SetOrderStatus(flag.order_id, Convert.ToInt32(flag.status));
                    result.message = status_description;
                }
                catch (Exception exc)
                {
                    result.success = false;
                    result.message = exc.Message + "\r\n" + exc.StackTrace;
                }
                finally
                {
                    results.Results.Add(result);
                }
            }

            return results;
        }


        public override Dictionary<string, string> GetSkuFields()
        {
            return new Dictionary<string, string>() { { "SKU", "SKU" } };
        }


        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedTelvatro();
        }


        public override CommandResults UpdateFinalVariantDataCommand()
        {
            // Clears the client's cached data so later reads fetch fresh data from the shop; it
            // reports no results.
            this.client.ClearCache();
            return new CommandResults();
        }


        public override CommandResults UpdateProductsCommand(List<Product> Products,
                                                                object ExtendedProperties,
                                                                List<IndividualPrice> IndividualPrices,
                                                                bool update_name,
                                                                bool update_desc,
                                                                bool update_price,
                                                                bool update_quantity,
                                                                bool update_images,
                                                                bool update_categories,
                                                                bool update_weight,
                                                                bool update_url,
                                                                bool update_status,
                                                                bool update_attributes,
                                                                bool update_short_desc,
                                                                bool update_ean,
                                                                bool update_manufacturer,
                                                                List<int> store_ids)
        {
            // Requesting attributes rejects the whole call before any product is touched.
            if (update_attributes)
                throw new NotImplementedTelvatro("Atrybuty");

            CommandResults results = new CommandResults();

            var variantsToUpdate = new List<ProductOrOption>(); // wyszukana para products   in telvatro

            foreach (var product in Products)
            {
                try
                {
                    // A symbol may match a product, one or more options, or both; every match is
                    // queued and updated in the phases below. A symbol with no match gets a failed
                    // result right away.
                    var pOrO = client.GetProductOrOptions(product.symbol);

                    if (!pOrO.Any())
                    {
                        throw new Exception($"W sklepie nie istnieje produkt ani opcja o symbolu '{product.symbol}'");
                    }

                    variantsToUpdate.AddRange(pOrO);
                }
                catch (Exception exc)
                {
                    {
                        var result = new CommandResult();
                        result.id = product.local_id.Value;
                        result.success = false;
                        result.message = exc.Message + "\r\n" + exc.StackTrace;
                        results.Results.Add(result);
                    }
                }
            }

            // Products are updated before options. Each match yields its own result, so one input
            // product can produce several results.
            foreach (var item in variantsToUpdate.Where(o => o.is_option == false))
            {
                // Symbols must be unique among the input products. Single runs outside the try, so
                // a duplicate symbol throws out of the whole command.
                var product = Products.Single(p => p.symbol == item.symbol);
                var result = new CommandResult();
                result.id = product.local_id.Value;
                result.success = true;

                try
                {
                    // item.id is the shop id of the matched product, and the message returns it on
                    // success.
                    client.UpdateProduct(product,
                                            update_name,
                                            update_desc,
                                            update_price,
                                            update_quantity,
                                            update_images,
                                            update_weight,
                                            update_url,
                                            update_status,
                                            update_short_desc,
                                            update_manufacturer,
                                            update_categories,
                                            update_ean,
                                            item.id);
                    result.message = item.id.ToString();
                }
                catch (Exception exc)
                {
                    result.message = exc.Message + "\r\n" + exc.StackTrace;
                    result.success = false;
                }
                finally
                {
                    results.Results.Add(result);
                }

            }

            // Options receive only the price, quantity, EAN and status flags; the other update
            // flags do not apply to them.
            foreach (var item in variantsToUpdate.Where(o => o.is_option == true))
            {
                var result = new CommandResult();
                var product = Products.Single(p => p.symbol == item.symbol);
                result.id = product.local_id.Value;
                result.success = true;

                try
                {
                    client.UpdateOption(item.id, item.parent_id, product, update_price, update_quantity, update_ean, update_status);
                    // On success the message has the form "parent id / option id".
                    result.message = $"{item.parent_id} / {item.id}";
                }
                catch (Exception exc)
                {
                    result.message = exc.Message + "\r\n" + exc.StackTrace;
                    result.success = false;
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
            throw new NotImplementedTelvatro();
        }


        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedTelvatro();
        }


        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedTelvatro();
        }


        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedTelvatro();
        }


        public override Broker.BrokerTypes.Scope GetScope()
        {
            return (Scope)18207;
        }


        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedTelvatro();
        }


        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedTelvatro();
        }


        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedTelvatro();
        }


        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedTelvatro();
        }


        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedTelvatro();
        }


        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            // Shipping methods are built entirely by the client and passed through unchanged.
            return client.GetShippingMethods();
        }


        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            // Ten settings: four STRING (three wholesale price lists and the currency price
            // lists), one INT (maximum order age in days) and five BOOL switches.
            return new[] { new AdvancedConfigItem("TelvatroWholesaleA", "SOTE Shop - cennik hurtowy A", AdvancedConfigItem.ValueType.STRING),
            new AdvancedConfigItem("TelvatroWholesaleB", "SOTE Shop - cennik hurtowy B", AdvancedConfigItem.ValueType.STRING),
            new AdvancedConfigItem("TelvatroWholesaleC", "SOTE Shop - cennik hurtowy C", AdvancedConfigItem.ValueType.STRING),
            new AdvancedConfigItem("TelvatroActivityByStock", "SOTE Shop - wyłącz produkt, jeśli jego stan magazynowy jest = 0", AdvancedConfigItem.ValueType.BOOL),
            new AdvancedConfigItem("TelvatroCurrencyPrices", "SOTE Shop - cenniki walutowe (nazwy oddzielone średnikami)", AdvancedConfigItem.ValueType.STRING),
            new AdvancedConfigItem("TelvatroMaxDateOffset", "SOTE Shop - pobieraj zamówienia nie starsze niż N dni", AdvancedConfigItem.ValueType.INT),
            new AdvancedConfigItem("TelvatroNetPriceRecalculation", "SOTE Shop - przeliczanie cen netto wg cen brutto", AdvancedConfigItem.ValueType.BOOL),
            new AdvancedConfigItem("TelvatroGetOrderDeliveryInpost", "SOTE Shop - pobieranie informacji o punkcie odbioru", AdvancedConfigItem.ValueType.BOOL),
            new AdvancedConfigItem("TelvatroLog_UpdateProductByCode", "SOTE Shop - rozszerzone logowanie informacji o towarach", AdvancedConfigItem.ValueType.BOOL),
            new AdvancedConfigItem("TelvatroDiscountInfoInNotes", "SOTE Shop - umieść informację o procencie rabatu w notatkach pozycji", AdvancedConfigItem.ValueType.BOOL)
            };
        }


        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedException();
        }

        public override string GetProductUrl(long product_id, bool is_variant = false)
        {
            // Trailing slashes are trimmed from service_url first, so the path always follows
            // exactly one slash.
            return context.service_url.TrimEnd('/') + $@"/backend.php/product/edit/id/{product_id}";
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            // Same pattern as the product link, pointing to the order edit page.
            return context.service_url.TrimEnd('/') + $@"/backend.php/order/edit/id/{order_id}";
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

        /// <summary>
        /// Thrown by the operations this platform does not provide. Because it derives from
        /// NotImplementedException, callers that catch that type also catch it.
        /// </summary>
        public class NotImplementedTelvatro : System.NotImplementedException
        {
            public NotImplementedTelvatro() : base("Ta funkcja obecnie nie jest dostępna dla platformy 'Telvatro'. Jeśli jesteś zainteresowany, skontaktuj się z Veltrano.example")
            {

            }

            /// <summary>
            /// Names the missing feature in the message, as UpdateProductsCommand does for
            /// "Atrybuty".
            /// </summary>
            public NotImplementedTelvatro(string text)
                : base("'" + text + "' obecnie nie jest dostępny dla platformy 'Telvatro'. Jeśli jesteś zainteresowany, skontaktuj się z Veltrano.example")
            {
            }
        }
    }
}
