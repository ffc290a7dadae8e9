/*
 * Connects the broker's product and order types to a Shopify shop's REST admin API, using
 * RestSharp with basic authentication. Open must run first, because it creates the REST client
 * that every request goes through. All calls then pass through Request, which throttles on a
 * static timestamp, throws on transport or HTTP failure, deserializes JSON with Newtonsoft and
 * reads the Link header for the next page's cursor; the listing methods loop on that cursor. A
 * static SKU-to-id cache, filled lazily by GetProductList, lets CreateProduct and UpdateProduct
 * find existing products. A static location cache drives stock updates, and both caches are shared
 * by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Broker.BrokerTypes;
using Newtonsoft.Json;
using Shopify.Client.Types;
using RestSharp;
using RestSharp.Authenticators;
using System.Xml.Linq;
using Broker;
using Newtonsoft.Json.Linq;
using Shopify.Client.Types.Fulfillment;
using Shopify.Client.Types.Orders;
using Shopify.Client.Types.Products;

namespace Shopify.Client
{
    public class ShopifyClient :IDisposable
    {
        /// <summary>
        /// Supplies the endpoint, the credentials and every mapping option read below; it is set
        /// once in the constructor.
        /// </summary>
        Context context;
        /// <summary>
        /// Null until Open runs, and every request dereferences it.
        /// </summary>
        RestClient client;

        /// <summary>
        /// One row per shop variant, tying its SKU to the product, variant and inventory item ids
        /// that the update endpoints need.
        /// </summary>
        class SkuMapping
        {
            public SkuMapping(string sku, long product_id, long variant_id, long inventory_id)
            {
                this.sku = sku;
                this.product_id = product_id;
                this.variant_id = variant_id;
                this.inventory_id = inventory_id;
            }

            public string sku{get;set;}

            public long product_id { get; set; }
            
            public long variant_id { get; set; }
            
            public long inventory_id { get; set; }

        }

        /// <summary>
        /// Static, so one cache serves all instances. Null means not yet loaded, and GetProductList
        /// replaces the whole list at once.
        /// </summary>
        private static List<SkuMapping> _skuMapping;
        /// <summary>
        /// Loads the cache on first read by listing every product. Later reads return the stored
        /// list even if the shop has changed since then.
        /// </summary>
        private IEnumerable<SkuMapping> skuMapping
        {
            get
            {
                if (_skuMapping == null)
                {
                    LoadSkuMapping();
                }
                return _skuMapping;
            }
        }

        public ShopifyClient(Context context)
        {
            this.context = context;

        }

        /// <summary>
        /// Releases nothing; the client stays referenced and the static caches outlive this call.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Set by Open; nothing in this class resets it.
        /// </summary>
        public bool is_opened { get; private set; }
        
        /// <summary>
        /// Must run before any method that talks to the shop. It builds the client from the
        /// context's endpoint and authenticates with the context's key and password.
        /// </summary>
        public void Open()
        {
            client = new RestClient(context.GetEndpointUrl(null));
            client.Authenticator = new HttpBasicAuthenticator(context.api_key, context.api_password);
            is_opened = true;
        }

        public void Test()
        {
            // Checks connectivity and credentials: it returns quietly when the scopes request
            // succeeds and throws from Request otherwise. The path is built on the shop URL rather
            // than on the endpoint base.
            AccessScopes scopes = Request<AccessScopes>(context.shop_url.TrimEnd('/') + "/admin/oauth/access_scopes.json", Method.GET);

        }

        /// <summary>
        /// Creates a single-variant product and returns the new product id, after refusing an empty
        /// symbol or a symbol already present in the SKU cache.
        /// </summary>
        public long CreateProduct(Broker.BrokerTypes.Product product)
        {
            if (string.IsNullOrWhiteSpace(product.symbol))
            {
                throw new Exception("Pusty symbol produktu");
            }

            // Reading skuMapping here also loads the static list before the direct _skuMapping.Add
            // below. The SKU match ignores case, so 'ab-1' clashes with 'AB-1'.
            var existing = skuMapping.Where(m => string.Compare(product.symbol, m.sku, true) == 0);
            if (existing.Any())
            {
                throw new Exception($"Istnieje już produkt o symbolu '{product.symbol}' (#{string.Join(", ", existing.Select(e => e.inventory_id))})");
            }

            Types.Products.CreateProduct request = new Types.Products.CreateProduct();
            request.product.title = product.name;
            request.product.published = product.enabled;
            request.product.vendor = product.manufacturer ?? "";

            request.product.body_html = product.description;

            if (product.images != null && product.images.Any())
            {
                // Images are sent inline as base64 attachments rather than as URLs.
                request.product.images = product.images.Select(img => new Types.Products.CreateProduct.Image { attachment = Convert.ToBase64String(img) }).ToArray();
            }

            request.product.variants = new Types.Products.CreateProduct.Variant[1];
            request.product.variants[0] = new CreateProduct.Variant();
            request.product.variants[0].sku = product.symbol;
            request.product.variants[0].taxable = true;
            // The context's price mode picks which side of the broker price the shop stores.
            request.product.variants[0].price = context.price_mode == Context.PriceMode.brutto ?
                                                product.Price.price_gross : product.Price.price_net;
            // The cast truncates toward zero, so 2.7 becomes 2; a null quantity becomes 0.
            request.product.variants[0].inventory_quantity = (int)(product.quantity ?? 0);
            request.product.variants[0].barcode = product.ean;

            if (product.ExtendedProperties != null)
            {
                if (!string.IsNullOrEmpty(context.compare_price_name))
                {
                    // The compare price is the IndividualPrice whose mark equals
                    // compare_price_name, parsed with invariant culture. When no mark matches, the
                    // text falls back to "0", which then fails the positive test below.
                    decimal? compare_price = Convert.ToDecimal(product.ExtendedProperties.Element("ExtendedPrices").Elements("IndividualPrice")
                                .Where(ip => ip.Element("mark").Value == context.compare_price_name)
                                ?.FirstOrDefault()?.Element("price")?.Value ?? "0", System.Globalization.CultureInfo.InvariantCulture);
                    if (compare_price.HasValue)
                    {
                        if (context.price_mode == Context.PriceMode.brutto)
                        {
                            // In brutto mode the stored compare price is grossed up with the
                            // product VAT rate: 80 at 23% gives 80 × 1.23 = 98.40.
                            compare_price = Math.Round(compare_price.Value * (product.Price.vat_rate / 100m + 1m), 2);
                        }
                        // Only a positive compare price below the regular price counts as a
                        // markdown. With a price of 123 and a compare price of 98.40, the shop
                        // gets price 98.40 and compare_at_price 123.
                        if (compare_price < (context.price_mode == Context.PriceMode.brutto ?
                                                product.Price.price_gross : product.Price.price_net) && 
                            compare_price > 0)
                        {
                            request.product.variants[0].compare_at_price = request.product.variants[0].price;
                            request.product.variants[0].price = compare_price.Value;
                        }
                    }
                }
            }
            
            Types.Products.CreateProduct response = Request<Types.Products.CreateProduct>("products.json", Method.POST, request);
            // Appends the created variant to the cache, so a later create with the same symbol is
            // refused without a reload. The ids come from the first returned variant.
            _skuMapping.Add(new SkuMapping(product.symbol, response.product.id.Value , response.product.variants.First().id.Value, response.product.variants.First().inventory_item_id.Value));
            return response.product.id.Value;
        }

        /// <summary>
        /// Updates every cached variant whose SKU matches the symbol, ignoring case, and returns
        /// 'product / variant' pairs joined by ";, ". A variant gets no variant request when
        /// neither price nor EAN is asked for, and no stock request when stock is not asked for.
        /// </summary>
        public string UpdateProduct(Broker.BrokerTypes.Product product, bool update_stock, bool update_price, bool update_ean)
        {
            var updated_ids = new List<string>();

            if (string.IsNullOrEmpty(product.symbol))
            {
                throw new ArgumentNullException("product.symbol");
            }

            // Works from the cache, so a product added in the shop after the cache was loaded is
            // reported as missing until the cache is rebuilt.
            var existing = skuMapping.Where(m => string.Compare(m.sku, product.symbol, true) == 0);
            if (existing == null ||  !existing.Any())
            {
                throw new KeyNotFoundException($"W sklepie nie istnieje produkt o symbolu '{product.symbol}'");
            }

            foreach (var mapping in existing)
            {
                Dictionary<string, object> req_variant = new Dictionary<string, object>();
                Dictionary<string, object> req_variant_stock = new Dictionary<string, object>();

                if (update_price || update_ean)
                {
                    // The id is added only together with a real field, which the Count > 1 test
                    // below relies on.
                    req_variant["id"] = mapping.variant_id;
                }

                if (update_price)
                {
                    req_variant["price"] = context.price_mode == Context.PriceMode.brutto ?
                                            product.Price.price_gross : product.Price.price_net;

                    if (product.ExtendedProperties != null) //przecena
                    {
                        if (!string.IsNullOrEmpty(context.compare_price_name))
                        {
                            decimal? compare_price = Convert.ToDecimal(product.ExtendedProperties.Element("ExtendedPrices").Elements("IndividualPrice")
                                                    .Where(ip => ip.Element("mark").Value == context.compare_price_name)
                                                    ?.FirstOrDefault()?.Element("price")?.Value ?? "0", System.Globalization.CultureInfo.InvariantCulture);
                            if (compare_price.HasValue)
                            {
                                if (context.price_mode == Context.PriceMode.brutto)
                                {
                                    compare_price = Math.Round(compare_price.Value * (product.Price.vat_rate / 100m + 1m), 2);
                                }
                                if (compare_price < (context.price_mode == Context.PriceMode.brutto ?
                                                        product.Price.price_gross : product.Price.price_net) &&
                                    compare_price > 0)
                                {
                                    // Applies the same markdown rule as CreateProduct. Unlike
                                    // creation, any other outcome explicitly sets compare_at_price
                                    // to null, so an earlier markdown is cleared.
                                    req_variant["compare_at_price"] = req_variant["price"];
                                    req_variant["price"] = compare_price;
                                }
                                else
                                {
                                    req_variant["compare_at_price"] = null;
                                }
                            }
                        }
                    }
                }
                
                if (update_ean)
                {
                    req_variant["barcode"] = product.ean;
                }

                if (update_stock)
                {
                    req_variant_stock["inventory_item_id"] = mapping.inventory_id;
                    // The quantity is rounded to a whole number, and null counts as 0.
                    req_variant_stock["available"] = Math.Round(product.quantity ?? 0, 0);
                }
                
                // More than one entry means something besides the id was set.
                if (req_variant.Count > 1)
                {
                    Types.ProductVariants.Update result = Request<Types.ProductVariants.Update>(
                                                            string.Format("variants/{0}.json", mapping.variant_id),
                                                            Method.PUT, new { variant = req_variant });
                }

                // The stock dictionary holds both fields whenever update_stock is set, so this
                // branch runs exactly then.
                if (req_variant_stock.Count > 1)
                {
                    // Sets the same available level at every active location. The dictionary is
                    // reused, and only location_id changes between posts.
                    foreach (var location in Locations.locations.Where(l => l.active))
                    {
                        req_variant_stock["location_id"] = location.id;
                        var r = Request<JObject>("inventory_levels/set.json", Method.POST, req_variant_stock);
                    }
                }



                updated_ids.Add($"{mapping.product_id} / {mapping.variant_id}");
            }

            var result_id_list = string.Join(";, ", updated_ids);
            return result_id_list;
        }

        /// <summary>
        /// Builds a broker product from two reads: the variant first, then its parent product.
        /// </summary>
        public Broker.BrokerTypes.Product GetProductByVariantId(long variant_id)
        {
            Broker.BrokerTypes.Product product = new Broker.BrokerTypes.Product();
            var gpv = Request<Types.ProductVariants.Get>(
                        string.Format("variants/{0}.json", variant_id),
                        Method.GET);
            var gp = Request<Types.Products.Get>(
                        string.Format("products/{0}.json", gpv.variant.product_id),
                        Method.GET);
            product.id = variant_id;
            product.parent_id = gp.product.id;
            product.symbol = gpv.variant.sku;
            product.name = gp.product.title;
            // The placeholder option 'Default Title' is not appended, so a product with a single
            // default option keeps its plain title.
            if (!string.IsNullOrEmpty(gpv.variant.option1) && gpv.variant.option1 != "Default Title")
            {
                product.name += " - " + gpv.variant.option1;
            }
            product.model = gp.product.handle;
            // Marked as a variant only when the parent has more than one variant.
            product.is_variant = gp.product.variants.Count() > 1;
            product.manufacturer = gp.product.vendor;
            product.quantity = gpv.variant.inventory_quantity;

            product.Price = new Price();
            // The shop price is taken as net. VAT applies only to taxable variants and uses the
            // context default, and FromNetToGross(2) then fills the gross side.
            product.Price.price_net = gpv.variant.price.GetValueOrDefault();
            if (gpv.variant.taxable)
            {
                product.Price.vat_rate = context.default_vat_rate;
            }
            product.Price.FromNetToGross(2);

            product.description = gp.product.body_html;
            product.weight = gpv.variant.weight;
            product.ean = gpv.variant.barcode;

            if (gp.product.images?.Any() == true)
            {
                product.image_urls = new List<string>();
                product.image_urls.AddRange(gp.product.images.Select(i => i.src));
            }

            return product;
        }

        /// <summary>
        /// Collects the distinct shipping method names seen on past orders. It reads at most
        /// max_pages pages of 250 orders, which is 2500 orders by default.
        /// </summary>
        public GetShippingMethodsCommandResult GetShippingMethods(int max_pages = 10)
        {
            GetShippingMethodsCommandResult result = new GetShippingMethodsCommandResult();
            result.ShippingMethods = new List<IdNamePair>();

            var methods = new List<string>();

            string next_page = "status=any&limit=250";

            int page = 0;
            while (!string.IsNullOrEmpty(next_page))
            {
                Types.Orders.GetOrders orders = Request<Types.Orders.GetOrders>("orders.json?" + next_page, Method.GET, out next_page);
                foreach (var order in orders.orders)
                {
                    if (order.shipping_lines != null && order.shipping_lines.Any())
                    {
                        // An order with several shipping lines yields one combined name, e.g.
                        // 'Courier; Pickup'. Duplicates are compared ignoring case under the
                        // current culture.
                        string method_name = string.Join("; ", order.shipping_lines.Select(sl => sl.title));
                        if (!methods.Contains(method_name, StringComparer.CurrentCultureIgnoreCase))
                        {
                            methods.Add(method_name);
                        }
                    }
                }
                page++;
                if (page >= max_pages)
                {
                    break;
                }
            }

            // Each name also serves as its own id.
            result.ShippingMethods.AddRange(methods.Select(n => new IdNamePair(n, n)));

            return result;
        }

        /// <summary>
        /// Lists every variant that has a matching inventory item and, from the same data, rebuilds
        /// the static SKU cache.
        /// </summary>
        public GetProductsListCommandResult GetProductList()
        {
            GetProductsListCommandResult result = new GetProductsListCommandResult();

            // The cache is replaced only once every page has been read, so a failed load keeps the
            // previous cache (or none, to be loaded again).
            var sku_mapping = new List<SkuMapping>();

            string next_page = "limit=250&fields=id,variants,title";
            var inventory_items = new List<Types.Inventory.GetInventory.Inventory_Items>();
            var products = new List<Types.Products.GetProducts.Product>();
            while (!string.IsNullOrEmpty(next_page))
            {
                // Each page's Link cursor replaces the query string for the next call, until no
                // next link is returned.
                var answer = Request<Types.Products.GetProducts>("products.json?" + next_page, Method.GET, out next_page).products;

                // Inventory items supply the SKU used for the list. Ids are fetched in groups of
                // 50, so 120 ids give Ceiling(120/50) = 3 requests of 50, 50 and 20.
                var inventory_ids = answer.SelectMany(p => p.variants.Select(v => v.inventory_item_id)).Distinct();
                int batch_size = 50; //https://shopify.dev/api/admin-rest/2020-07/resources/inventory
                var batches = (int)Math.Ceiling((decimal)inventory_ids.Count() / (decimal)batch_size);
                for (int batch =0; batch < batches; batch++)
                {
                    var inventory_ids_batch = inventory_ids.Skip(batch * batch_size).Take(batch_size);
                    Types.Inventory.GetInventory inventory = Request<Types.Inventory.GetInventory>("inventory_items.json?ids=" + string.Join(",", inventory_ids_batch), Method.GET);
                    inventory_items.AddRange(inventory.inventory_items);
                }

                products.AddRange(answer);
            }

            foreach (var product in products)
            {
                foreach (var variant in product.variants)
                {
                    // A variant whose inventory item was not returned is left out of both the list
                    // and the cache.
                    var inventory_item = inventory_items.Where(ii => ii.id == variant.inventory_item_id).FirstOrDefault();
                    if (inventory_item != null)
                    {
                        var pl_item = new Broker.BrokerTypes.ProductListItem();
                        pl_item.symbol = inventory_item.sku;
                        pl_item.id = variant.id;
                        pl_item.is_variant = product.variants.Count() > 1;
                        // Only multi-variant products get a parent id and use the product id as
                        // their model.
                        if (pl_item.is_variant)
                        {
                            pl_item.parent_id = product.id;
                            pl_item.model = product.id.ToString();
                        }

                        // Appends the variant title unless it is empty, equal to the product
                        // title, or the 'Default Title' placeholder.
                        if (product.title != variant.title && !string.IsNullOrEmpty(variant.title) && variant.title != "Default Title")
                        {
                            pl_item.name = product.title + " - " + variant.title;
                        }
                        else
                        {
                            pl_item.name = product.title;
                        }

                        sku_mapping.Add(new SkuMapping(inventory_item.sku, product.id, variant.id, inventory_item.id));
                        result.ProductListItem.Add(pl_item);
                    }
                }
            }

            _skuMapping = sku_mapping;

            return result;
        }

        /// <summary>
        /// Requests fulfilment of every line of an order that can still be fulfilled, unless the
        /// order's status is already 'fulfilled'. Any other status, including null, proceeds.
        /// </summary>
        public void TryFulfillOrder(long order_id)
        {
            var order_response = Request<Types.Orders.GetOrder>(string.Format("orders/{0}.json", order_id), Method.GET);
            var order = order_response?.order;

            if (order == null)
            {
                throw new Exception($"Brak informacji o zamówieniu #{order_id}");
            }

            if (order.fulfillment_status != "fulfilled") //nie wiemy co tu moze byc jeszcze, partial?
            {
                FilfillOrderRequest fulfillment = new FilfillOrderRequest();

                var items = new FilfillOrderRequest.Fulfillment.LineItemsByFulfillmentOrder();
                items.fulfillment_order_id = order.id;
                foreach (var item in order.line_items)
                {
                    // Lines with nothing left to fulfil are skipped, and when no lines remain no
                    // POST is sent.
                    if (item.fulfillable_quantity > 0)
                    {
                        items.fulfillment_order_line_items.Add(new FilfillOrderRequest.Fulfillment.FulfillmentOrderLineItem {
                            id =  item.id, quantity = item.fulfillable_quantity.Value
                        });
                    }
                }

                fulfillment.fulfillment.line_items_by_fulfillment_order.Add(items);

                if (items.fulfillment_order_line_items.Any())
                {
                    var result = Request<JObject>("fulfillments.json", Method.POST, fulfillment);
                }
            }
        }

        /// <summary>
        /// Returns the raw JSON, so callers can query fields that the typed order does not map, as
        /// GetOrdersById does for the VAT id path.
        /// </summary>
        public JObject GetOrder(long id)
        {
            var order = Request<JObject>(string.Format("orders/{0}.json", id), Method.GET);
            return order;
        }

        /// <summary>
        /// Maps each id to a broker order with payer, recipient, goods positions and a delivery
        /// position. Each id runs in its own try block, so a failure is recorded in Errors under
        /// that id and the loop moves on.
        /// </summary>
        public GetOrdersCommandResult GetOrdersById(IEnumerable<long> order_ids)
        {
            GetOrdersCommandResult result = new GetOrdersCommandResult();

            foreach (var oid in order_ids)
            {
                try
                {
                    Order order = new Order();
                    var jorder = GetOrder(oid); // pobieramy jeszcze raz bo nie wszystkie pola moźna odczytac z GetOrders

                    var order_response = jorder?.ToObject<GetOrder>();
                    var read_order = order_response?.order;

                    // When the configured VAT id path ends with address2, that field holds the VAT
                    // id and is kept out of the billing street address below.
                    bool is_vat_id_from_json_selector = !string.IsNullOrEmpty(context.vat_id_field) && context.vat_id_field.EndsWith("address2");

                    if (read_order == null)
                    {
                        throw new Exception("order == null");
                    }
                    order.id = read_order.id;
                    order.sub_id = read_order.name;
                    order.notes = read_order.note;
                    order.Status = new IdNamePair(read_order.financial_status, read_order.financial_status);
                    order.date = read_order.created_at;
                    order.currency = read_order.currency;
                    // With use_presentment_money set, the customer's presentment currency and
                    // amounts replace the shop's values wherever they are present and positive.
                    if (context.use_presentment_money && !string.IsNullOrEmpty(read_order.presentment_currency))
                    {
                        order.currency = read_order.presentment_currency;
                    }
                    order.total = read_order.total_price;
                    if (context.use_presentment_money && read_order.total_price_set?.presentment_money?.amount > 0)
                    {
                        order.total = read_order.total_price_set.presentment_money.amount.Value;
                    }
                    order.payment_method = read_order.payment_gateway_names?.FirstOrDefault() ?? "";
                    order.notes = read_order.note ?? "";

                    Customer customer_billing = new Customer();
                    customer_billing.id = read_order.customer.id.ToString();
                    customer_billing.first_name = read_order.billing_address.first_name;
                    customer_billing.last_name = read_order.billing_address.last_name;
                    customer_billing.name = read_order.billing_address.company;
                    if (is_vat_id_from_json_selector)
                    {
                        customer_billing.address = (read_order.billing_address.address1 ?? "").Replace("  ", " ");
                    }
                    else
                    {
                        // Joins both address lines with a space and replaces each double space
                        // with a single one.
                        customer_billing.address = (read_order.billing_address.address1 + " " + read_order.billing_address.address2).Replace("  ", " ");
                    }
                    customer_billing.postcode = read_order.billing_address.zip;
                    customer_billing.city = read_order.billing_address.city;
                    customer_billing.country_iso_code = read_order.billing_address.country_code;
                    customer_billing.phone = read_order.billing_address.phone ?? read_order.customer.phone;
                    customer_billing.email = read_order.customer.email;

                    if (!string.IsNullOrEmpty(context.vat_id_field))
                    {
                        // vat_id_field is a JSON path into the raw order. Without it, the VAT id
                        // comes from a named note attribute.
                        customer_billing.vat_id = jorder.SelectToken(context.vat_id_field)?.ToString();
                    }
                    else
                    {
                        customer_billing.vat_id = GetNoteAttributeByName(context.vat_id_note_field_name, read_order);
                    }

                    // Must run after the address fields above, so that note attributes can
                    // override them.
                    TryFetchCustomerFromAttributes(customer_billing, read_order);

                    Customer customer_shipping = new Customer();
                    customer_shipping.id = read_order.customer.id.ToString();
                    if (read_order.shipping_address != null)
                    {
                        customer_shipping.first_name = read_order.shipping_address.first_name;
                        customer_shipping.last_name = read_order.shipping_address.last_name;
                        customer_shipping.name = read_order.shipping_address.company;
                        customer_shipping.address = (read_order.shipping_address.address1 + " " + read_order.shipping_address.address2).Replace("  ", " ");
                        customer_shipping.postcode = read_order.shipping_address.zip;
                        customer_shipping.city = read_order.shipping_address.city;
                        customer_shipping.country_iso_code = read_order.shipping_address.country_code;
                        customer_shipping.phone = read_order.shipping_address.phone ?? read_order.customer.phone;
                        customer_shipping.email = read_order.customer.email;
                    }

                    // A company-only billing address borrows the recipient's first and last names.
                    if (string.IsNullOrEmpty(customer_billing.first_name) && string.IsNullOrEmpty(customer_billing.last_name)) //Problem z dodawaniem firm na fakturach - niefatalny
                    {
                        customer_billing.first_name = customer_shipping.first_name;
                        customer_billing.last_name = customer_shipping.last_name;
                    }

                    order.CustomerPayment = customer_billing;
                    order.CustomerShipping = customer_shipping;

                    // When the recipient is empty, the billing customer object itself is reused as
                    // the recipient.
                    if (order.CustomerShipping.IsEmpty())
                    {
                        order.CustomerShipping = order.CustomerPayment; //Shopify omija billing przy bezplatnej wysylce, więc uzupełniamy w ten sposób
                    }

                    // Without a configured attribute, an invoice is wanted when the billing side
                    // has both a VAT id and a company name. Otherwise the attribute must read
                    // 'yes', ignoring case.
                    if (string.IsNullOrEmpty(context.want_invoice_entity_name))
                    {
                        order.want_invoice = !string.IsNullOrWhiteSpace(customer_billing.vat_id)
                                                && !string.IsNullOrWhiteSpace(customer_billing.name);
                    }
                    else
                    {
                        order.want_invoice = string.Compare(GetNoteAttributeByName(context.want_invoice_entity_name, read_order) ?? "", "yes", true) == 0;
                    }

                    order.Positions = new List<OrderPosition>();
                    foreach (var li in read_order.line_items)
                    {
                        OrderPosition position = new OrderPosition();

                        position.type = OrderPosition.PositionType.goods;
                        position.remote_id = li.product_id.GetValueOrDefault();
                        position.remote_line_id = li.id;
                        position.name = li.title;
                        // The title is the default name; the Name and VariantTitle sources
                        // override it.
                        if (context.order_product_name_source == Context.OrderProductNameSources.Name)
                        {
                            position.name = li.name;
                        }
                        if (context.order_product_name_source == Context.OrderProductNameSources.VariantTitle)
                        {
                            position.name = li.variant_title;
                        }

                        position.notes = li.variant_title ?? "";
                        position.quantity = li.quantity;
                        position.symbol = li.sku;

                        position.Price = new Price();
                        position.Price.price_gross = li.price;
                        if (context.use_presentment_money && li.price_set?.presentment_money?.amount > 0)
                        {
                            position.Price.price_gross = li.price_set.presentment_money.amount.Value;
                        }

                        // A single tax line is used as is. Several lines require
                        // vat_rate_entity_name, and the first line whose title contains it,
                        // ignoring case, wins; if none matches, the rate stays at 0.
                        var tax_line = li.tax_lines.FirstOrDefault();
                        if (li.tax_lines.Count() > 1)
                        {
                            if (string.IsNullOrWhiteSpace(context.vat_rate_entity_name))
                            {
                                throw new Exception("Pozycja zawiera kilka stawek podatkowych: " + string.Join(", ", li.tax_lines.Select(tl => tl.title)) + ". Ustaw wartość ShopifyVatRateEntityName.");
                            }

                            tax_line = li.tax_lines.Where(tl => (tl.title ?? "").ToUpper().Contains(context.vat_rate_entity_name.ToUpper())).FirstOrDefault();
                        }
                        // The rate arrives as a fraction, so 0.23 becomes 23.
                        position.Price.vat_rate = (tax_line?.rate ?? 0m) * 100;
                        position.Price.FromGrossToNet(2);

                        // Spreads the line discount evenly across pieces: 10.00 over 3 pieces is
                        // 3.3333, rounded to 3.33 and taken off the unit gross. OriginalPrice
                        // keeps the undiscounted price.
                        if (li.total_discount > 0 && position.quantity > 0) //wyliczamy discount na sztuke
                        {
                            var d_piece_discount = 0m;
                            if (context.use_presentment_money && li.total_discount_set?.presentment_money?.amount > 0)
                            {
                                d_piece_discount = li.total_discount_set.presentment_money.amount.Value / position.quantity;
                            }
                            else
                            {
                                d_piece_discount = li.total_discount.Value / position.quantity;
                            }
                            
                            position.OriginalPrice = new Price { price_gross = position.Price.price_gross, price_net = position.Price.price_net, vat_rate = position.Price.vat_rate };

                            position.Price.price_gross -= Math.Round(d_piece_discount, 2);
                            position.Price.FromGrossToNet(2);
                        }
                        order.Positions.Add(position);
                    }

                    // All shipping lines become one delivery position of quantity 1, whose gross
                    // is the sum of their prices.
                    if (read_order.shipping_lines != null && read_order.shipping_lines.Any())
                    {
                        OrderPosition position = new OrderPosition();

                        position.type = OrderPosition.PositionType.delivery;
                        position.name = string.Join("; ", read_order.shipping_lines.Select(sl => sl.title));
                        position.notes = position.name;
                        position.quantity = 1;

                        position.Price = new Price();
                        position.Price.price_gross = read_order.shipping_lines.Select(sl => sl.price).Sum();
                        if (context.use_presentment_money)
                        {
                            // Presentment amounts are summed with missing ones counted as 0, and
                            // the total is used only when it is positive.
                            var pres_gross = read_order.shipping_lines.Select(sl => sl.price_set?.presentment_money?.amount ?? 0).Sum();
                            if (pres_gross > 0)
                            {
                                position.Price.price_gross = pres_gross;
                            }
                        }

                        // The tax rate comes from the first shipping line only, using the same
                        // multi-rate rule as goods lines.
                        var tax_lines = read_order.shipping_lines.First().tax_lines;
                        var tax_line = tax_lines.FirstOrDefault();
                        if (tax_lines.Count() > 1)
                        {
                            if (string.IsNullOrWhiteSpace(context.vat_rate_entity_name))
                            {
                                throw new Exception("Pozycja zawiera kilka stawek podatkowych: " + string.Join(", ", tax_lines.Select(tl => tl.title)) + ". Ustaw wartość ShopifyVatRateEntityName.");
                            }

                            tax_line = tax_lines.Where(tl => (tl.title ?? "").ToUpper().Contains(context.vat_rate_entity_name.ToUpper())).FirstOrDefault();
                        }
                        // Without a tax line, delivery takes the VAT rate of the last goods
                        // position, or 0 when there are none. With a tax line, the rate is rounded
                        // to a whole percent, so 0.23 gives 23.
                        var delivery_vat_rate = order.Positions.LastOrDefault()?.Price?.vat_rate ?? 0;
                        if (tax_line != null)
                        {
                            delivery_vat_rate = Math.Round(tax_line.rate * 100);
                        }
                        position.Price.vat_rate = delivery_vat_rate;

                        position.Price.FromGrossToNet(2);
                        order.Positions.Add(position);
                    }

                    // The order discount stays 0 when there is no discounts set. Otherwise it
                    // takes the presentment or shop amount, which may be null.
                    order.total_discount = 0;
                    if (read_order.total_discounts_set != null)
                    {
                        if (context.use_presentment_money)
                        {
                            order.total_discount = read_order.total_discounts_set?.presentment_money?.amount;
                        }
                        else
                        {
                            order.total_discount = read_order.total_discounts_set?.shop_money?.amount;
                        }
                    }
                        
                    
                    // Statuses are stored as text under fixed keys, with null becoming an empty
                    // string.
                    order.ExtendedProperties["financial_status"] = read_order.financial_status ?? "";
                    /*
                        Paid - All payments collected
                        Pending - The order has been created, but not yet paid. This only applies to orders paid by other methods than using the Shopify Payments gateway.
                        Refunded - All purchased items are refunded
                        Partially refunded - One or more purchased items are refunded
                        Completed - All purchased items are delivered, and any necessary post-purchase steps are completed (for example, completing a sale after receiving payment on delivery.)
                    */
                    order.ExtendedProperties["fulfillment_status"] = read_order.fulfillment_status ?? "";
                    /*
                        Fulfilled - All line items in the item have been fulfilled.
                        NULL - None of the line items in the order have been fulfilled. 
                    */

                    order.ExtendedProperties["readiness_status"] = read_order.status.ToString("F");

                    result.Orders.Add(order);
                }
                catch (Exception e)
                {
                    result.Errors.Add(new LineError { id = oid, error = e.Message, inner_exception = e });
                }
            }

            return result;
        }

        /// <summary>
        /// Lets checkout note attributes override billing data, and does nothing unless a company
        /// or address attribute name is configured. Each field keeps its current value when its
        /// attribute is missing. A non-empty company name clears the first and last names.
        /// </summary>
        private void TryFetchCustomerFromAttributes(Customer customer_billing, GetOrders.Order order)
        {
            if (string.IsNullOrEmpty(context.company_entity_name) && string.IsNullOrEmpty(context.address_entity_name)) { return; }

            customer_billing.name = GetNoteAttributeByName(context.company_entity_name, order) ?? customer_billing.name;
            if (!string.IsNullOrEmpty(customer_billing.name))
            {
                customer_billing.first_name = "";
                customer_billing.last_name = "";
            }

            customer_billing.country_iso_code = GetNoteAttributeByName(context.country_entity_name, order) ?? customer_billing.country_iso_code;
            customer_billing.address = GetNoteAttributeByName(context.address_entity_name, order) ?? customer_billing.address;
            customer_billing.city = GetNoteAttributeByName(context.city_entity_name, order) ?? customer_billing.city;
            customer_billing.postcode = GetNoteAttributeByName(context.postcode_entity_name, order) ?? customer_billing.postcode;
            customer_billing.phone = GetNoteAttributeByName(context.phone_entity_name, order) ?? customer_billing.phone;
        }

        /// <summary>
        /// Returns the value of the first note attribute whose name matches, ignoring case. It
        /// returns null for an empty name, for an order without attributes, or when nothing
        /// matches.
        /// </summary>
        private string GetNoteAttributeByName(string attr_name, GetOrders.Order order)
        {
            if (string.IsNullOrEmpty(attr_name))
            {
                return null;
            }
            string value = null;
            if (order.note_attributes?.Any() == true)
            {
                var attr = order.note_attributes.Where(a => string.Compare(a.name, attr_name, true) == 0).FirstOrDefault();
                if (attr != null)
                {
                    value = attr.value;
                }
            }
            return value;
        }

        /// <summary>
        /// Pages through all orders and keeps those whose status, in the field chosen by
        /// order_status_range, appears in order_statuses; 'any' accepts every order.
        /// </summary>
        public GetOrderListCommandResult GetOrderList(IEnumerable<string> order_statuses, int limit)
        {
            GetOrderListCommandResult result = new GetOrderListCommandResult();

            string next_page = "status=any&limit=250";
            while (!string.IsNullOrEmpty(next_page))
            {
                Types.Orders.GetOrders orders = Request<Types.Orders.GetOrders>("orders.json?" + next_page, Method.GET, out next_page);
                foreach (var order in orders.orders)
                {
                    bool status_filter_accepted = false;

                    if (context.order_status_range == Context.OrderStatusesRange.financial_status)
                    {
                        status_filter_accepted = order_statuses.Contains(order.financial_status) || order_statuses.Contains("any");
                    }
                    if (context.order_status_range == Context.OrderStatusesRange.fulfillment_status)
                    {
                        status_filter_accepted = order_statuses.Contains(order.fulfillment_status) || order_statuses.Contains("any");
                        // A null fulfillment_status is matched by 'unfulfilled' here and is shown
                        // as 'unfulfilled' below.
                        if (order_statuses.Contains("unfulfilled") && order.fulfillment_status == null) status_filter_accepted = true;
                    }
                    if (context.order_status_range == Context.OrderStatusesRange.status)
                    {
                        var order_statuses_s = new List<string>();
                        foreach(var s in order_statuses)
                        {
                            // Only open, closed and cancelled are mapped to enum names. In this
                            // mode any other requested value matches nothing, except 'any'.
                            switch(s)
                            {
                                case "open":
                                    order_statuses_s.Add(Shopify.Client.Types.Orders.GetOrders.Order.Status.open.ToString("F"));
                                    break;
                                case "closed":
                                    order_statuses_s.Add(Shopify.Client.Types.Orders.GetOrders.Order.Status.closed.ToString("F"));
                                    break;
                                case "cancelled":
                                    order_statuses_s.Add(Shopify.Client.Types.Orders.GetOrders.Order.Status.cancelled.ToString("F"));
                                    break;
                            }
                        }
                        status_filter_accepted = order_statuses.Contains("any") || (order_statuses_s.Contains(order.status.ToString("F")));
                    }
                    if (status_filter_accepted)
                    {
                        OrderListItem order_list_item = new OrderListItem();

                        // Shows 'First Last (email)' when both names exist, and otherwise just the
                        // email.
                        string customer_counterparty = order.email;
                        if (!string.IsNullOrEmpty(order.customer?.first_name) && !string.IsNullOrEmpty(order.customer?.last_name))
                        {
                            customer_counterparty = order.customer.first_name + " " + order.customer.last_name + " (" + order.email + ")";
                        }
                        order_list_item.id = order.id;
                        order_list_item.sub_id = order.name;
                        order_list_item.notes = order.note;
                        
                        if (context.order_status_range == Context.OrderStatusesRange.financial_status)
                        {
                            order_list_item.Status = new IdNamePair(order.financial_status, order.financial_status);
                        }
                        if (context.order_status_range == Context.OrderStatusesRange.fulfillment_status)
                        {
                            if (order.fulfillment_status == null) order.fulfillment_status = "unfulfilled";
                            order_list_item.Status = new IdNamePair(order.fulfillment_status, order.fulfillment_status);
                        }
                        if (context.order_status_range == Context.OrderStatusesRange.status)
                        {
                            order_list_item.Status = new IdNamePair(order.status.ToString("F"), order.status.ToString("F"));
                        }

                        order_list_item.customer_name = customer_counterparty;
                        order_list_item.date = order.created_at;
                        order_list_item.currency = order.currency;
                        order_list_item.total = order.total_price;

                        result.Orders.Add(order_list_item);
                    }
                }
                // The limit is checked once per page, so up to one extra page beyond it may be
                // collected. A limit of 0 or less reads every page.
                if (limit > 0 && result.Orders.Count >= limit)
                {
                    break;
                }
            }
            // Sorting by id descending before cutting to the limit keeps the highest ids among the
            // orders read.
            result.Orders = result.Orders.OrderByDescending(o => o.id).ToList();
            if (limit > 0)
            {
                result.Orders = result.Orders.Take(limit).ToList();
            }
            return result;
        }

        /// <summary>
        /// Gathers payment gateway names from orders and stops after the page on which 1000 names,
        /// duplicates included, have been collected. Empty names are then dropped and the rest made
        /// distinct.
        /// </summary>
        public GetPaymentMethodsCommandResult GetPaymentMethods()
        {
            int limit = 1000;
            string next_page = "status=any&limit=250";
            var collected_methods = new List<string>();
            while (!string.IsNullOrEmpty(next_page))
            {
                Types.Orders.GetOrders orders = Request<Types.Orders.GetOrders>("orders.json?" + next_page, Method.GET, out next_page);
                foreach (var order in orders.orders)
                {
                    if (order.payment_gateway_names != null)
                    {
                        collected_methods.AddRange(order.payment_gateway_names);
                    }
                }
                if (limit > 0 && collected_methods.Count >= limit)
                {
                    break;
                }
            }

            GetPaymentMethodsCommandResult result = new GetPaymentMethodsCommandResult
            {
                Payments = collected_methods.Where(m => !string.IsNullOrEmpty(m)).Distinct().Select(m => new IdNamePair(m, m)).ToList()
            };

            return result;
        }

        /// <summary>
        /// Builds the cache only as a side effect of GetProductList; the list result is discarded.
        /// </summary>
        private void LoadSkuMapping()
        {
            GetProductList();
        }

        /// <summary>
        /// Overload for callers that ignore pagination.
        /// </summary>
        private T Request<T>(string endpoint, Method method, object body = null)
        {
            string next_page = null;
            return Request<T>(endpoint, method, out next_page, body);
        }

        /// <summary>
        /// Static, so the request spacing is shared by every instance in the process.
        /// </summary>
        private static DateTime last_request = DateTime.MinValue;
        
        /// <summary>
        /// Throws on a transport error, on a non-success status, and on a body that cannot be
        /// deserialized to T. On success, next_page holds the next page's query string, or null.
        /// </summary>
        private T Request<T>(string endpoint, Method method, out string next_page, object body = null)
        {
            DelayIfNeeded();
            T value = default(T);
            next_page = null;

            var request = new RestRequest(endpoint, method);
            if (body != null)
            {
                request.AddJsonBody(body);
            }

            IRestResponse response = client.Execute(request);
            if (response.ErrorException != null)
            {
                throw new Exception("Błąd komunikacji ze sklepem: " + response.ErrorException.Message + " (" + response.Content + ")", response.ErrorException);
            }

            if (!response.IsSuccessful)
            {
                throw new Exception($"Błąd komunikacji ze sklepem ({(int)response.StatusCode} {response.StatusCode}): {response.StatusDescription} ({response.Content})");
            }

            try
            {
                string json_result_value = response.Content;
                value = JsonConvert.DeserializeObject<T>(json_result_value);
            }
            catch (Exception e)
            {
                throw new Exception("Błąd deserializacji: " + e.Message, e);
            }

            // The Link header name is matched ignoring case.
            var pagination_header = response.Headers.Where(h => string.Compare(h.Name, "Link", true) == 0).FirstOrDefault();
            if (pagination_header != null)
            {
                next_page = ParsePaginationHeader(pagination_header.Value?.ToString());
            }
            return value;
        }

        /// <summary>
        /// Spaces calls at least 1000 / request_rate ms apart. At rate 2 the gap is 500 ms, so a
        /// call made 200 ms after the last one sleeps 300 ms. On the first call, or when more than
        /// a second has passed, it only records the time.
        /// </summary>
        private void DelayIfNeeded()
        {
            if (last_request == DateTime.MinValue || (DateTime.Now - last_request).TotalSeconds > 1)
            {
                last_request = DateTime.Now;
                return;
            }

            decimal span = Convert.ToDecimal((DateTime.Now - last_request).TotalMilliseconds);
            decimal treshold = 1000m / (decimal)context.request_rate;

            if (span < treshold)
            {
                System.Threading.Thread.Sleep((int)(treshold - span));
            }

            last_request = DateTime.Now;
        }

        /// <summary>
        /// Returns the query string of the rel="next" link, i.e. the text between '?' and '&gt;',
        /// such as page_info=abc&amp;limit=250. It returns null when the header is empty or has no
        /// next link.
        /// </summary>
        private static string ParsePaginationHeader(string header) //https://shopify.dev/api/usage/pagination-rest#header-links
        {   //Link: <https://my_test_store.myshopify.com/admin/shop.json?page_info=hijkl&limit=1>; rel="next", <https://my_test_store.myshopify.com/shop.json?page_info=abcd&limit=1>; rel="previous"
            string next_page = null;
            if (string.IsNullOrEmpty(header))
            {
                return null;
            }

            // Splitting on commas separates the links; the leading space on later parts does not
            // affect the EndsWith test.
            var parts = header.Split(',');
            foreach (var part in parts)
            {
                if (part.EndsWith("rel=\"next\""))
                {
                    int left = part.IndexOf('?') + 1;
                    int right = part.IndexOf('>');
                    if (left < right)
                    {
                        next_page = part.Substring(left, right - left);
                    }
                }
            }

            return next_page;
        }

        private void GetLocations()
        {
            _Locations = Request<Locations>("locations.json", Method.GET);
        }

        /// <summary>
        /// Static, loaded once by the Locations getter and never refreshed, so locations added
        /// later are not seen for the life of the process.
        /// </summary>
        private static Locations _Locations;
        private Locations Locations
        {
            get
            {
                if (_Locations == null)
                {
                    GetLocations();
                }
                return _Locations;
            }
        }

    }
}
