/*
 * Connects the broker's generic product, category, payment and order commands to a shop reached
 * through CodariusClient. Products are written by building two dynamic payloads, one for the
 * product and one for its single variant, whose prices are tied to the shop's tax rates; those
 * rates are fetched once and cached per instance. Orders are listed by state and then fetched one
 * by one, and mapped into broker orders whose positions cover items, one shipping fee and one
 * merged line for the other adjustments. GetProductsCommand resolves ids through a static
 * id-to-code map that only GetProductsListCommand fills, so the list must be read earlier in the
 * same process. Commands the platform does not support throw NotImplementedException.
 */
using Broker.BrokerTypes;
using Codarius;
using Codarius.Client.Types;
using Codarius.Config;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Broker.Platforms
{
    class Codarius : BrokerProxy
    {
        /// <summary>
        /// Connection context handed to the client; it comes either from the store platform or from
        /// saved connection settings.
        /// </summary>
        private Context context;
        private global::Codarius.Client.CodariusClient client;

        /// <summary>
        /// Builds a context for StorePlatform.CODARIUS with the flag set to true, then builds the
        /// client on that same context.
        /// </summary>
        public Codarius(StorePlatform storePlatform) : base(storePlatform)
        {
            this.context = new Context(StorePlatform.CODARIUS, true);
            this.client = new global::Codarius.Client.CodariusClient(this.context);
        }

        /// <summary>
        /// The page must really be a ConnectionSettings; any other ConfigPage subtype makes the
        /// cast throw InvalidCastException before a client exists.
        /// </summary>
        public Codarius(BrokerTypes.ConfigPage configPage) : base(configPage)
        {
            var _configPage = ((ConnectionSettings)configPage);            
            this.context = _configPage.GetBrokerContext();
            this.client = new global::Codarius.Client.CodariusClient(this.context);
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.INTERNAL;
        }        

        /// <summary>
        /// Static, so every instance in the process shares one map; it is created lazily by
        /// whichever of the two helpers below runs first.
        /// </summary>
        private static Dictionary<long, string> product_id_code_mapping;

        /// <summary>
        /// Returns null for an id no product list has recorded yet; GetProductsCommand turns that
        /// null into a per-product error.
        /// </summary>
        private string GetProductCodeByID(long id)
        {
            if (product_id_code_mapping == null)
            {
                product_id_code_mapping = new Dictionary<long, string>();
            }
            if (product_id_code_mapping.ContainsKey(id))
            {
                return product_id_code_mapping[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Indexer assignment replaces the code of an id already present instead of throwing as
        /// Dictionary.Add would, so re-reading the product list refreshes entries.
        /// </summary>
        private void AddProductIdCodeMapping(long id, string code)
        {
            if (product_id_code_mapping == null)
            {
                product_id_code_mapping = new Dictionary<long, string>();
            }

            product_id_code_mapping[id] = code;
        }

        /// <summary>
        /// Throws with the shared not_implemented_reason message, as do most unsupported commands
        /// below; a few further down throw NotImplementedException without a message.
        /// </summary>
        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedException(not_implemented_reason);
        }
        /// <summary>
        /// Backing field for the lazily loaded tax rates; it stays null until the first read of
        /// taxRates.
        /// </summary>
        private IEnumerable<GetTaxRatesResult.Item> _taxRates;
        /// <summary>
        /// Fetches the shop's tax rates on first access and reuses them for the life of this
        /// instance, so rates changed in the shop afterwards are not seen. If the client returns
        /// null, the field stays null and the next access asks again.
        /// </summary>
        private IEnumerable<GetTaxRatesResult.Item> taxRates
        {
            get
            {
                if (_taxRates == null)
                {
                    _taxRates = client.GetTaxRates();
                }
                return _taxRates;
            }
        }

        /// <summary>
        /// Creates each product with one variant carrying the same code. Every product yields one
        /// CommandResult keyed by local_id, which must have a value: it is read before the try, so
        /// a missing one ends the whole call instead of failing one result.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            var result = new CommandResults();

            foreach (var product in Products)
            {
                var command_result = new CommandResult();
                command_result.id = product.local_id.Value;
                command_result.success = true;

                try
                {
                    // Product-level fields (code, translations, state, attributes, taxons) go into
                    // product_data, and stock, price and tax fields go into variant_data; both go
                    // to the client in one CreateProduct call.
                    dynamic product_data = new ExpandoObject();
                    dynamic variant_data = new ExpandoObject();

                    product_data.code = product.symbol;
                    product_data.translations = new ExpandoObject();
                    product_data.translations.pl_PL = new ExpandoObject();
                    product_data.translations.pl_PL.name = product.name;
                    product_data.translations.pl_PL.description = product.description;
                    product_data.translations.pl_PL.shortDescription = product.short_description;
                    // The slug is derived from the name, so two products with names that differ
                    // only in accents or punctuation get the same slug.
                    product_data.translations.pl_PL.slug = CreateSlug(product.name);
                    product_data.enabled = product.enabled;

                    if (product.attributes != null)
                    {
                        // Each attribute id is sent twice: slugged as the code and raw as the
                        // type. Its name is wrapped as the value of a select-type attribute in the
                        // pl_PL locale.
                        product_data.attributes = product.attributes.Select(a => new
                        {
                            code = CreateSlug(a.id),
                            type = a.id,
                            locale_code = "pl_PL",
                            value_type = "select",
                            value = new {
                                name = a.name
                            }
                        }).ToArray();
                    }

                    variant_data.code = product.symbol;
                    variant_data.tracked = true;
                    variant_data.shippingRequired = true;
                    // The broker holds VAT as a percentage and the shop holds it as a fraction, so
                    // 23 / 100 = 0.23 must equal a rate's amount exactly. A rate of 22.99 would
                    // match nothing, and the first matching rate wins.
                    var tax_rate = this.taxRates.Where(tr => tr.amount == product.Price.vat_rate / 100).FirstOrDefault();
                    // No matching rate throws inside the try, so only this product is marked
                    // failed, with the rate in the message.
                    if (tax_rate == null)
                    {
                        throw new Exception(string.Format("W sklepie nie istnieje żadna stawka podatkowa o wartości {0}%", product.Price.vat_rate));
                    }

                    variant_data.channelPricings = new ExpandoObject();
                    variant_data.channelPricings.PL_WEB = new ExpandoObject();
                    // The price sent matches the basis of the chosen rate: gross when tax is
                    // included in the price, net otherwise. With a 100 net and 123 gross product,
                    // an included rate sends 123.
                    if (tax_rate.includedInPrice)
                    {
                        variant_data.channelPricings.PL_WEB.price = product.Price.price_gross;
                    }
                    else
                    {
                        variant_data.channelPricings.PL_WEB.price = product.Price.price_net;
                    }                    

                    // The variant's tax category is the matched rate's code, which is how
                    // GetProductsCommand later finds the rate again.
                    variant_data.taxCategory = tax_rate.code;
                    
                    variant_data.onHand = product.quantity;
                    variant_data.weight = product.weight;
                    variant_data.barcode = product.ean;

                    // Taxons are added only for a non-null, non-empty category list; otherwise the
                    // field is absent from the payload.
                    if (product.categories != null)
                    {
                        if (product.categories.Any())
                        {
                            product_data.productTaxons = new ExpandoObject();
                            product_data.productTaxons.taxon = product.categories.Select(c => new
                            {
                                code = c // w codarius id kategorii to code
                            }).ToArray();
                        }
                    }

                    // On success the id returned by the shop is kept as the result message, and
                    // success stays true.
                    int result_id = client.CreateProduct(product.symbol, product_data, variant_data);
                       
                    command_result.message = result_id.ToString();
                }
                catch (Exception e)
                {
                    command_result.success = false;
                    command_result.message = e.Message;
                }
                finally
                {
                    result.Results.Add(command_result);
                }
            }
            return result;
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override void Dispose()
        {
            
        }

        /// <summary>
        /// Maps every taxon to a broker category; a taxon without a parent gets parent_id 0, which
        /// marks it as top level.
        /// </summary>
        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            var result = new GetCategoriesCommandResult();
            var taxons = client.GetCategories();
            foreach (var taxon in taxons)
            {
                var category = new Broker.BrokerTypes.Category();
                category.id = taxon.id;
                category.parent_id = taxon.parent?.id ?? 0;
                category.name = taxon.name;

                result.Categories.Add(category);
            }
            return result;
        }

        /// <summary>
        /// Returns an empty settings page tagged with this proxy's store platform.
        /// </summary>
        public override ConfigPage GetConfigPage()
        {
            var config = new ConnectionSettings();
            config.storePlatform = storePlatform;
            return config;
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// A null or empty status list returns an empty result without calling the shop.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit = 500)
        {
            var result = new GetOrderListCommandResult();

            if (order_statuses == null || !order_statuses.Any()) {
                return result;
            }

            // There is no per-order catch here, unlike GetOrdersCommand, so an exception while
            // mapping any order ends the whole call.
            var orders = client.GetOrdersList(order_statuses, limit);
            foreach (var order in orders)
            {
                var item = new OrderListItem();
                item.id = order.id;
                item.sub_id = order.number;
                item.total = order._itemsTotal;
                item.currency = order.currencyCode;
                item.date = order.checkoutCompletedAt;
                // The shop's state string serves as both the status id and its display name,
                // matching the ids in GetOrderStatusesCommand.
                item.Status = new IdNamePair(order.state, order.state);
                // Built as "first last (email)" from the shipping address and customer, so both
                // must be present on every listed order.
                item.customer_name = $"{order.shippingAddress.firstName} {order.shippingAddress.lastName} ({order.customer.email})";
                result.Orders.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Each id is fetched separately; a failure on one id is recorded in Errors with that id
        /// and message, and the loop goes on with the next.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            var output = new GetOrdersCommandResult();
            output.Orders = new List<Order>();
            output.Errors = new List<LineError>();

            foreach (var _id in order_ids)
            {
                try
                {
                    var order = client.GetOrder(_id);
                    
                    var item = new Broker.BrokerTypes.Order();
                    item.currency = order.currencyCode;
                    item.date = order.checkoutCompletedAt;
                    item.id = order.id;
                    item.sub_id = order.number;
                    item.notes = order.notes;
                    // Takes the code of the first payment's method; an order with no payments
                    // leaves payment_method null.
                    item.payment_method = order.payments?.FirstOrDefault()?.method.code;
                    item.total = order._itemsTotal;
                    item.CustomerShipping = new Broker.BrokerTypes.Customer();
                    item.CustomerShipping.id = order.customer.id.ToString(); // by było jako string
                    item.CustomerShipping.first_name = order.shippingAddress.firstName;
                    item.CustomerShipping.last_name = order.shippingAddress.lastName;
                    item.CustomerShipping.name = order.shippingAddress.company;
                    item.CustomerShipping.phone = order.shippingAddress.phoneNumber;
                    item.CustomerShipping.email = order.customer.email;
                    item.CustomerShipping.address = order.shippingAddress.street;
                    item.CustomerShipping.postcode = order.shippingAddress.postcode;
                    item.CustomerShipping.city = order.shippingAddress.city;
                    item.CustomerShipping.country_iso_code = order.shippingAddress.countryCode;
                    item.CustomerShipping.vat_id = order.shippingAddress.taxIdentificationNumber;

                    // The payment customer shares id and email with the shipping one. The billing
                    // address may be missing, in which case the null-conditional reads leave its
                    // fields null, whereas a missing shipping address throws above.
                    item.CustomerPayment = new Broker.BrokerTypes.Customer();
                    item.CustomerPayment.id = order.customer.id.ToString(); // by było jako string
                    item.CustomerPayment.first_name = order.billingAddress?.firstName;
                    item.CustomerPayment.last_name = order.billingAddress?.lastName;
                    item.CustomerPayment.name = order.billingAddress?.company;
                    item.CustomerPayment.phone = order.billingAddress?.phoneNumber;
                    item.CustomerPayment.email = order.customer.email;
                    item.CustomerPayment.address = order.billingAddress?.street;
                    item.CustomerPayment.postcode = order.billingAddress?.postcode;
                    item.CustomerPayment.city = order.billingAddress?.city;
                    item.CustomerPayment.country_iso_code = order.billingAddress?.countryCode;
                    item.CustomerPayment.vat_id = order.billingAddress?.taxIdentificationNumber;

                    // An invoice is requested exactly when the order uses a billing address
                    // different from the shipping one.
                    item.want_invoice = order.differentBillingAddress;

                    item.Positions = new List<OrderPosition>();

                    // items
                    foreach (var order_item in order.items)
                    {
                        var position = new OrderPosition();
                        position.remote_line_id = (long?)order_item.id;
                        position.name = order_item.variant.productName;
                        position.quantity = order_item.quantity;
                        position.remote_id = (long?)order_item.variant.id;
                        position.symbol = order_item.variant.code;
                        position.type = OrderPosition.PositionType.ORDER_POSITION;
                        position.Price = new BrokerTypes.Price();
                        // Unit gross price is the line total divided by quantity, rounded to 2
                        // places: a total of 100.00 for 3 pieces gives 33.33, so 3 × 33.33 can
                        // differ from the total by a cent.
                        position.Price.price_gross = Math.Round(order_item._total / position.quantity, 2);
                        // VAT is fixed at 23 for every position, whatever tax category the variant
                        // has; FromGrossToNet then fills the net price from gross and this rate.
                        position.Price.vat_rate = (decimal)(23);
                        position.Price.FromGrossToNet(2);
                        // The catalogue price becomes OriginalPrice only when the variant has a
                        // PL_WEB price, and it uses the same 23 rate as the position.
                        if (order_item.variant.channelPricings?.PL_WEB?.price != null)
                        {
                            position.OriginalPrice = new Price();
                            position.OriginalPrice.price_gross = order_item.variant.channelPricings.PL_WEB._price;
                            position.OriginalPrice.vat_rate = position.Price.vat_rate;
                            position.OriginalPrice.FromGrossToNet(2);
                        }
                        item.Positions.Add(position);
                    }
                    // shippingFee
                    var shippingFee = order.adjustments.Where(a => a.type == "shipping").FirstOrDefault();
                    if (shippingFee != null)
                    {
                        var shippingPrice = new OrderPosition();
                        shippingPrice.name = shippingFee.label;
                        shippingPrice.notes = shippingFee.label;
                        shippingPrice.remote_id = (long?)shippingFee.id;
                        shippingPrice.type = OrderPosition.PositionType.SHIPPING;
                        shippingPrice.quantity = 1;
                        shippingPrice.Price = new BrokerTypes.Price();
                        shippingPrice.Price.price_gross = shippingFee._amount;
                        shippingPrice.Price.vat_rate = (decimal)(23);
                        shippingPrice.Price.FromGrossToNet(2);
                        item.Positions.Add(shippingPrice);
                    }
                    // nie typ "shipping"
                    var adjustments = order.adjustments.Where(a => a.type != "shipping");
                    if (adjustments.Any())
                    {
                        var adjustmentPrice = new OrderPosition();
                        adjustmentPrice.name=string.Join(", ", adjustments.Select(oc => oc.label));
                        adjustmentPrice.notes = adjustmentPrice.name;
                        adjustmentPrice.type = OrderPosition.PositionType.DISCOUNT;
                        adjustmentPrice.quantity = 1;
                        adjustmentPrice.Price = new BrokerTypes.Price();
                        adjustmentPrice.Price.price_gross = adjustments.Sum(oc => oc._amount);
                        adjustmentPrice.Price.vat_rate = (decimal)(23);
                        adjustmentPrice.Price.FromGrossToNet(2);
                        item.Positions.Add(adjustmentPrice);
                    }

                    output.Orders.Add(item);
                }
                catch (Exception e)
                {
                    output.Errors.Add(new LineError() { id = _id, error = e.Message });
                }
            }

            return output;
        }

        /// <summary>
        /// Returns a fixed list of three states without asking the shop; ids and names are the same
        /// strings.
        /// </summary>
        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            var result = new GetOrderStatusesCommandResult();
            result.Statuses = new List<IdNamePair>();
            result.Statuses.Add(new IdNamePair("new", "new"));
            result.Statuses.Add(new IdNamePair("fulfilled", "fulfilled"));
            result.Statuses.Add(new IdNamePair("cancelled", "cancelled"));
            return result;
        }

        /// <summary>
        /// Each method's code becomes the id and its pl_PL translation name the display name, so a
        /// method without that translation throws.
        /// </summary>
        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            var result = new GetPaymentMethodsCommandResult();
            result.Payments = new List<IdNamePair>();

            var method = this.client.GetPaymentMethods();
            foreach (var item in method)
            {
                var payment_method = new IdNamePair(item.code, item.translations.pl_PL.name);
                result.Payments.Add(payment_method);
            }
            return result;
        }

        /// <summary>
        /// Needs the static id-to-code map filled by GetProductsListCommand; ids not seen in a
        /// listing fail with an error. The variant is looked up with the product code for both
        /// arguments, which matches CreateProductsCommand giving the variant the product's code.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            var result = new GetProductsCommandResult();

            foreach (var p_id in product_ids)
            {
                try
                {
                    var productCode = GetProductCodeByID(p_id);

                    if (string.IsNullOrEmpty(productCode))
                    {
                        throw new Exception($"Nie znalazłem symbolu produktu o ID = '{p_id}'");
                    }

                    var product = client.GetProduct(productCode);
                    var variant = client.GetVariant(productCode, productCode);

                    var item = new Broker.BrokerTypes.Product();
                    item.id = product.id;                    
                    item.name = product.name;
                    item.symbol = product.code;

                    if (include_descriptions)
                    {
                        // Descriptions come only from the pl_PL translation and stay null when it
                        // is missing.
                        item.description = product.translations.pl_PL?.description;
                        item.short_description = product.translations.pl_PL?.shortDescription;
                    }
                    if (include_images)
                    {
                        item.image_urls = new List<string>();
                        // Image URLs are the image paths as the shop returns them.
                        item.image_urls.AddRange(product.images.Select(i => i.path));
                    }

                    item.Price = new Price();
                    string tax_code = variant.taxCategory?.code;
                    // The rate is found by the variant's tax category code, and its fraction is
                    // turned back into a percentage: 0.23 × 100 gives 23.
                    var tax_rate = this.taxRates.Where(tr => tr.code == tax_code).FirstOrDefault();
                    if (tax_rate == null)
                    {
                        throw new Exception("tax_rate == null");
                    }

                    item.Price.vat_rate = tax_rate.amount * 100;
                    // The shop price is gross when tax is included and net otherwise; the other
                    // figure is derived from it with 2 passed to the conversion.
                    if (tax_rate.includedInPrice)
                    {
                        item.Price.price_gross = variant.channelPricings.PL_WEB._price;
                        item.Price.FromGrossToNet(2);
                    }
                    else
                    {
                        item.Price.price_net = variant.channelPricings.PL_WEB._price;
                        item.Price.FromNetToGross(2);
                    }
                    item.weight = variant.weight;
                    item.ean = variant.barcode;

                    item.attributes = new List<IdNamePair>();
                    if (product.attributes != null)
                    {
                        foreach (var at in product.attributes)
                        {
                            // Each attribute becomes its name paired with all its values joined by
                            // ", ".
                            item.attributes.Add(new IdNamePair(at.name, string.Join(", ", at.value)));
                        }
                    }

                    result.Products.Add(item);
                }
                catch (Exception e)
                {
                    // Errors are prefixed so they read as product download failures, and the
                    // remaining ids are still processed.
                    result.Errors.Add(new LineError() { id = p_id, error = "Błąd pobierania produktu: " + e.Message });
                }
            }
            return result;
        }

        /// <summary>
        /// Lists products and records each id-to-code pair in the static map that
        /// GetProductsCommand needs later.
        /// </summary>
        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            var result = new GetProductsListCommandResult();
            var products = this.client.GetProductsList();
            foreach (var product in products)
            {
                // Products without a code are skipped, so they are neither listed nor mapped, and
                // GetProductsCommand cannot load them.
                if (string.IsNullOrEmpty(product.code))
                {
                    continue;
                }
                var item = new ProductListItem();
                item.id = product.id;
                item.symbol = product.code;
                item.name = product.name;
                result.ProductListItem.Add(item);
                AddProductIdCodeMapping(item.id, item.symbol);
            }
            return result;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Nothing to finalize for this platform; returns an empty result set.
        /// </summary>
        public override CommandResults UpdateFinalVariantDataCommand()
        {
            return new CommandResults();
        }

        /// <summary>
        /// Sends only the fields whose update flags are set; other fields are left out of the
        /// payloads. As when creating, local_id is read before the try and must have a value.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            var result = new CommandResults();

            foreach (var product in Products)
            {
                var command_result = new CommandResult();
                command_result.id = product.local_id.Value;
                command_result.success = true;

                try
                {
                    dynamic product_data = new ExpandoObject();
                    dynamic variant_data = new ExpandoObject();

                    // The translations object is created only when a text field is updated, so a
                    // price-only update sends no translations.
                    if (update_name || update_short_desc || update_desc)
                    {
                        product_data.translations = new ExpandoObject();
                        product_data.translations.pl_PL = new ExpandoObject();

                        if (update_name)
                        {
                            product_data.translations.pl_PL.name = product.name;
                        }
                        if (update_desc)
                        {
                            product_data.translations.pl_PL.description = product.description;
                        }
                        if (update_short_desc)
                        {
                            product_data.translations.pl_PL.shortDescription = product.short_description;
                        }

                        // The slug is regenerated only when both the name and the URL are updated.
                        if (update_name & update_url)
                        {
                            product_data.translations.pl_PL.slug = CreateSlug(product.name);
                        }                    
                    }


                    if (update_price)
                    {
                        variant_data.channelPricings = new ExpandoObject();
                        variant_data.channelPricings.PL_WEB = new ExpandoObject();

                        // Same exact percentage-to-fraction match as CreateProductsCommand:
                        // vat_rate 23 needs a shop rate of amount 0.23.
                        var tax_rate = this.taxRates.Where(tr => tr.amount == product.Price.vat_rate / 100).FirstOrDefault();
                        if (tax_rate == null)
                        {
                            throw new Exception(string.Format("W sklepie nie istnieje żadna stawka podatkowa o wartości {0}%", product.Price.vat_rate));
                        }                        
                        if (tax_rate.includedInPrice)
                        {
                            variant_data.channelPricings.PL_WEB.price = product.Price.price_gross;
                        }
                        else
                        {
                            variant_data.channelPricings.PL_WEB.price = product.Price.price_net;
                        }

                        variant_data.taxCategory = tax_rate.code;
                    }
                    if (update_quantity)
                    {
                        variant_data.onHand = product.quantity;
                    }
                    if (update_weight)
                    {
                        variant_data.weight = product.weight;
                    }
                    if (update_ean)
                    {
                        variant_data.barcode = product.ean;
                    }

                    // Manufacturer, image and attribute updates throw inside the try before the
                    // client call, so nothing at all is sent for that product and only its result
                    // fails.
                    if (update_manufacturer)
                    {
                        throw new NotImplementedException("Platforma 'Codarius' nie obsługuje pola 'Producent'");
                    }
                    if (update_status)
                    {
                        product_data.enabled = product.enabled;                        
                    }
                    if (update_images)
                    {
                        throw new NotImplementedException("Platforma 'Codarius' nie obsługuje zdjęć");
                    }
                    if (update_attributes)
                    {
                        throw new NotImplementedException("Platforma 'Codarius' nie obsługuje przesyłania atrybutów");
                    }
                    // Category ids are sent as taxon codes, as in CreateProductsCommand, which also
                    // sends no taxons for a null category list.
                    if (update_categories && product.categories != null)
                    {
                        product_data.productTaxons = new ExpandoObject();
                        product_data.productTaxons.taxon = product.categories.Select(c => new
                        {
                            code = c // w codarius id kategorii to code
                        }).ToArray();
                    }

                    // Payloads may be empty when no handled flag is set; on success the product
                    // symbol is kept as the message.
                    client.UpdateProductOrVariant(product.symbol, product_data, variant_data);

                    command_result.message = product.symbol;
                }
                catch (Exception e)
                {
                    command_result.success = false;
                    command_result.message = e.Message;
                }
                finally
                {
                    result.Results.Add(command_result);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a URL slug: accents are stripped, the text is lowercased, each remaining
        /// non-alphanumeric character becomes a hyphen, hyphen runs collapse and hyphens are
        /// trimmed from the ends. "Żółta Łódź 2" gives "zolta-odz-2", because "Ł" has no
        /// decomposition and is replaced. A null name throws on Normalize.
        /// </summary>
        private static string CreateSlug(string name)
        {
            string str = name;
            str = RemoveDiacritics(str);
            str = str.ToLower();
            // invalid chars           
            Regex rg = new Regex(@"[^a-zA-Z0-9]");
            str = rg.Replace(str, "-");
            // duplicate hyphens
            str = Regex.Replace(str, "-{2,}", "-");
            // trim dashes
            str = str.Trim('-', ' ');            
            return str;
        }

        public static string RemoveDiacritics(string s)
        {
            // FormD splits an accented letter into its base letter and combining marks: "ó"
            // becomes "o" plus an acute mark.
            var normalized = s.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();
            for (int i = 0; i < normalized.Length; i++)
            {
                Char c = normalized[i];
                // Dropping non-spacing marks keeps the base letters; letters with no
                // decomposition, such as "ł", pass through unchanged.
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString();

        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedException();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Advertises which command groups this platform supports: product reading, symbols and
        /// prices, orders, and price and quantity updates.
        /// </summary>
        public override Scope GetScope()
        {
            return Scope.PRODUCTS | Scope.PRODUCTS_SYMBOL | Scope.PRODUCTS_PRICE | Scope.ORDERS | Scope.UPDATE_PRODUCTS_PRICE | Scope.UPDATE_PRODUCTS_QUANTITY;
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        /// <summary>
        /// Offers a single SKU field, used as both key and label.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            return new Dictionary<string, string>() { { "SKU", "SKU" } };
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared message for the unsupported commands that throw with a reason.
        /// </summary>
        private static string not_implemented_reason = "Ta funkcja obecnie nie jest dostępna dla platformy 'Codarius'. Jeśli jesteś zainteresowany, skontaktuj się z Lantalio.pl";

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
