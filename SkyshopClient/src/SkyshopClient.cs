/*
 * Talks to the Skyshop WebAPI through one paced call helper and turns its JSON into Broker result
 * objects. Every request goes through Call, which waits so that no more than request_rate calls a
 * second leave this instance, builds the URL, and throws on an "error" answer. Entries flattens
 * list answers, and Paged repeats calls with start/limit. Order statuses are fetched once per
 * instance and cached for labeling orders. Methods that act on several ids catch failures per id,
 * so one bad order, product or update is reported while the rest still go through.
 */
using Broker.BrokerTypes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace SkyshopClient
{
    /// <summary>
    /// Skyshop WebAPI: {SkyshopServiceUrl}/api/?APIkey={SkyshopApiKey}&amp;function=name&amp;...,
    /// JSON answers; lists come as objects keyed "0", "1", ... and are paged with start/limit.
    /// Every method returns the finished Broker result.
    /// </summary>
    public class SkyshopClient : IDisposable
    {
        /// <summary>
        /// Entries requested per page: 100 for orders, 1000 for products. A page shorter than this
        /// ends paging.
        /// </summary>
        const int order_page_size = 100;
        const int product_page_size = 1000;

        Context context;
        /// <summary>
        /// Time of the last answer. MinValue makes the first computed wait negative, so the first
        /// call does not sleep.
        /// </summary>
        DateTime last_request = DateTime.MinValue;
        /// <summary>
        /// Filled on first use by Statuses and kept for the client's lifetime; GetOrderStatuses
        /// clears it.
        /// </summary>
        List<IdNamePair> statuses_cache = null;

        public SkyshopClient(Context context)
        {
            this.context = context;
        }

        public void Dispose()
        {
        }

        #region Zapytania

        /// <summary>
        /// Calls one function, keeping to SkyshopRequestRate calls per second; an answer with
        /// "error" throws its text.
        /// </summary>
        JToken Call(string function, Dictionary<string, object> parameters = null, bool post = false)
        {
            // The gap between calls is 1000 / request_rate ms. At 4 a second, a call made 100 ms
            // after the last one sleeps 150 ms. Math.Max treats a rate of 0 or less as 1, so it
            // never divides by zero.
            var wait = last_request.AddMilliseconds(1000.0 / Math.Max(1, context.request_rate)) - DateTime.Now;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            // The key and function always go in the query string, also for POST; only the other
            // parameters move to the body.
            var query = new StringBuilder(context.service_url.TrimEnd('/') + "/api/?APIkey=" + Uri.EscapeDataString(context.api_key ?? "") + "&function=" + function);
            // Parameters with a null value are dropped, so a caller can pass null to leave a
            // filter out. The invariant culture writes decimals with a dot, so 12.5 is sent as
            // "12.5" whatever the machine locale.
            var body = string.Join("&", (parameters ?? new Dictionary<string, object>()).Where(p => p.Value != null)
                .Select(p => p.Key + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
            string answer;
            using (var wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                if (post)
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    answer = wc.UploadString(query.ToString(), body);
                }
                else
                    answer = wc.DownloadString(body.Length > 0 ? query + "&" + body : query.ToString());
            }
            // Stamped after the answer arrives, so the pause counts from the end of the previous
            // request.
            last_request = DateTime.Now;
            var result = JToken.Parse(answer);
            // Only object answers are checked for "error"; an array answer is returned unchanged.
            if (result is JObject o && o["error"] != null)
                throw new Exception(String.Format("Skyshop {0}: {1}", function, o["error"]));
            return result;
        }

        /// <summary>
        /// Entries of a list answer (an object keyed "0", "1", ... or an array).
        /// </summary>
        static List<JObject> Entries(JToken list)
        {
            // Property order is kept, so entries come back in the order the API listed them.
            // Values that are not objects are skipped.
            if (list is JObject o) return o.Properties().Select(p => p.Value).OfType<JObject>().ToList();
            // A null token or a plain value gives an empty list, so callers can loop without
            // checks.
            return (list as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
        }

        /// <summary>
        /// Reads pages of page_size entries until a short page or max_pages pages.
        /// </summary>
        List<JObject> Paged(string function, Dictionary<string, object> parameters, int page_size, int max_pages, int limit = int.MaxValue)
        {
            var result = new List<JObject>();
            // Stops at max_pages or once limit entries are collected. A limit of 0 or less makes
            // no call at all.
            for (int page = 0; page < max_pages && result.Count < limit; page++)
            {
                // Page n asks for start = n * page_size, so with page_size 100 the third page is
                // start 200, limit 100. The caller's dictionary is copied, not changed.
                var p = new Dictionary<string, object>(parameters) { ["start"] = page * page_size, ["limit"] = page_size };
                var entries = Entries(Call(function, p));
                result.AddRange(entries);
                // A full last page costs one more call, which returns fewer entries and ends the
                // loop. For example, 250 orders at 100 per page take three calls, and the last
                // returns 50.
                if (entries.Count < page_size) break;
            }
            // A whole page can overshoot limit, so the list is trimmed: limit 150 with two pages
            // of 100 keeps 150.
            return result.Take(limit).ToList();
        }

        /// <summary>
        /// Runs call for each item: one result per item, failed with the message of what it threw.
        /// </summary>
        static CommandResults Each<T>(IEnumerable<T> items, Func<T, long> id, Action<T> call)
        {
            var results = new CommandResults();
            foreach (var item in items)
            {
                // The id is taken before the call and outside the try. success starts true, so
                // only a thrown exception marks the item as failed.
                var result = new CommandResult { id = id(item), success = true };
                try
                {
                    call(item);
                }
                catch (Exception ex)
                {
                    result.success = false;
                    result.message = ex.Message;
                }
                // Results keep the order of items, one result per item whether it failed or not.
                results.Results.Add(result);
            }
            return results;
        }

        static decimal Dec(JToken t)
        {
            decimal d;
            // A missing token casts to null and unparsable text gives 0, so absent amounts read as
            // 0. For example, "12.50" gives 12.50.
            return decimal.TryParse((string)t, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        #endregion

        #region Zamówienia

        List<IdNamePair> Statuses()
        {
            if (statuses_cache == null)
                statuses_cache = Entries(Call("getOrderStatuses")).Select(s => new IdNamePair((string)s["status_id"], (string)s["status_name"])).ToList();
            return statuses_cache;
        }

        IdNamePair Status(JObject order)
        {
            var id = (string)order["order_status_id"];
            // An id missing from the list still yields a pair with the id as its name, so orders
            // in an unknown status keep a status.
            return Statuses().FirstOrDefault(s => s.id == id) ?? new IdNamePair(id, id);
        }

        /// <summary>
        /// Up to limit orders in the given statuses (every status when none is given).
        /// </summary>
        public GetOrderListCommandResult GetOrderList(List<string> order_statuses, int limit)
        {
            var result = new GetOrderListCommandResult();
            // With no statuses given, one pass runs with a null status. Call drops that null, so
            // getOrders is asked without a status filter.
            var statuses = order_statuses != null && order_statuses.Any() ? order_statuses : new List<string> { null };
            foreach (var status in statuses)
            {
                // Each status gets only what is left of limit. With limit 100 and 80 orders from
                // the first status, the second may add 20; once the total reaches limit, later
                // statuses make no call.
                foreach (var o in Paged("getOrders", new Dictionary<string, object> { ["status"] = status }, order_page_size, context.max_order_pages, limit - result.Orders.Count))
                {
                    // The billing names are joined and trimmed, so a missing block or last name
                    // leaves no stray space. order_notes defaults to "", and dates are parsed with
                    // the invariant culture.
                    result.Orders.Add(new OrderListItem
                    {
                        id = (long)o["order_id"],
                        sub_id = (string)o["order_number"],
                        date = Convert.ToDateTime((string)o["order_date"], CultureInfo.InvariantCulture),
                        customer_name = ((string)o["billing"]?["firstname"] + " " + (string)o["billing"]?["lastname"]).Trim(),
                        total = Dec(o["order_total"]),
                        currency = (string)o["order_currency"],
                        notes = (string)o["order_notes"] ?? "",
                        Status = Status(o)
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// A null address block gives a customer of empty strings with country PL. The e-mail
        /// serves as id and symbol, so orders with the same e-mail yield customers with the same
        /// id.
        /// </summary>
        static Customer ToCustomer(JToken a, string email)
        {
            var c = new Customer
            {
                first_name = (string)a?["firstname"] ?? "",
                last_name = (string)a?["lastname"] ?? "",
                name = (string)a?["company"] ?? "",
                vat_id = (string)a?["nip"] ?? "",
                address = (string)a?["street"] ?? "",
                postcode = (string)a?["postcode"] ?? "",
                city = (string)a?["city"] ?? "",
                country_iso_code = (string)a?["country"] ?? "PL",
                phone = (string)a?["phone"] ?? "",
                email = email,
                symbol = email,
                id = email
            };
            // Without a company, the name falls back to first and last name; a first name alone is
            // used without a trailing space.
            if (String.IsNullOrWhiteSpace(c.name)) c.name = (c.first_name + " " + c.last_name).Trim();
            return c;
        }

        public GetOrdersCommandResult GetOrdersById(List<long> order_ids)
        {
            var result = new GetOrdersCommandResult();
            // Each id is fetched on its own. A failure for one lands in Errors and the loop moves
            // on.
            foreach (var id in order_ids)
            {
                try
                {
                    var o = Call("getOrder", new Dictionary<string, object> { ["id"] = id }) as JObject;
                    // An answer without order_id counts as not found and is reported through the
                    // catch below.
                    if (o == null || o["order_id"] == null) throw new KeyNotFoundException(String.Format("Brak zamówienia o ID '{0}'", id));
                    var order = new Order
                    {
                        id = id,
                        sub_id = (string)o["order_number"],
                        date = Convert.ToDateTime((string)o["order_date"], CultureInfo.InvariantCulture),
                        currency = (string)o["order_currency"],
                        payment_method = (string)o["order_payment_name"],
                        notes = (string)o["order_notes"] ?? "",
                        total = Dec(o["order_total"]),
                        want_invoice = (string)o["order_invoice"] == "1",
                        Status = Status(o)
                    };
                    var email = (string)o["order_email"];
                    order.CustomerPayment = ToCustomer(o["billing"], email);
                    // Orders without a delivery block use the billing address for shipping.
                    order.CustomerShipping = ToCustomer(o["delivery"] ?? o["billing"], email);
                    foreach (var p in Entries(o["order_products"]))
                    {
                        var position = new OrderPosition
                        {
                            type = OrderPosition.PositionType.PRODUCT,
                            remote_id = (long?)p["prod_id"],
                            symbol = (string)p["prod_symbol"],
                            name = (string)p["prod_name"],
                            quantity = Dec(p["prod_amount"]),
                            Price = new Price { price_gross = Dec(p["prod_price"]), vat_rate = Dec(p["prod_tax"]) }
                        };
                        // The gross price and VAT rate must both be set before FromGrossToNet(2)
                        // runs, as it works from them.
                        position.Price.FromGrossToNet(2);
                        order.Positions.Add(position);
                    }
                    // A shipping line is added only for a cost above 0. A missing or unparsable
                    // cost reads as 0 and adds none.
                    if (Dec(o["order_shipping_cost"]) > 0)
                    {
                        var shipping = new OrderPosition
                        {
                            type = OrderPosition.PositionType.SHIPPING,
                            name = (string)o["order_shipping_name"] ?? "Dostawa",
                            quantity = 1,
                            Price = new Price { price_gross = Dec(o["order_shipping_cost"]), vat_rate = Dec(o["order_shipping_tax"]) }
                        };
                        shipping.Price.FromGrossToNet(2);
                        order.Positions.Add(shipping);
                    }
                    result.Orders.Add(order);
                }
                catch (Exception ex)
                {
                    result.Errors.Add(new LineError { id = id, error = ex.Message, inner_exception = ex });
                }
            }
            return result;
        }

        public GetOrderStatusesCommandResult GetOrderStatuses()
        {
            // Clearing the cache makes this call fetch the statuses again, which also refreshes
            // the names later orders use.
            statuses_cache = null;
            var result = new GetOrderStatusesCommandResult();
            result.Statuses.AddRange(Statuses());
            return result;
        }

        public GetPaymentMethodsCommandResult GetPaymentMethods()
        {
            var result = new GetPaymentMethodsCommandResult();
            // Not cached, unlike statuses: each call asks the API again.
            result.Payments.AddRange(Entries(Call("getPaymentMethods")).Select(p => new IdNamePair((string)p["payment_id"], (string)p["payment_name"])));
            return result;
        }

        public CommandResults SetOrderStatuses(List<OrderStatusFlag> flags)
        {
            // Each flag becomes its own POST, with the order id as its result id; one failure does
            // not stop the rest.
            return Each(flags, flag => flag.order_id,
                flag => Call("setOrderStatus", new Dictionary<string, object> { ["id"] = flag.order_id, ["status"] = flag.status }, true));
        }

        #endregion

        #region Produkty

        /// <summary>
        /// Each product id with its variants whose ids are in variant_ids; a product without
        /// variants is returned itself.
        /// </summary>
        public GetProductsCommandResult GetProducts(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images)
        {
            var result = new GetProductsCommandResult();
            foreach (var id in product_ids)
            {
                try
                {
                    var p = Call("getProduct", new Dictionary<string, object> { ["id"] = id, ["descriptions"] = include_descriptions ? 1 : 0, ["images"] = include_images ? 1 : 0 }) as JObject;
                    if (p == null || p["prod_id"] == null) throw new KeyNotFoundException(String.Format("Brak produktu o ID = '{0}'", id));
                    var variants = Entries(p["variants"]);
                    // With variant_ids null no variant is wanted, so a product that has variants
                    // adds nothing and reports no error.
                    var wanted = variants.Where(v => variant_ids != null && variant_ids.Contains((long)v["var_id"])).ToList();
                    // A product without variants stands in as its own single entry, which the v ==
                    // p checks below tell apart.
                    if (!variants.Any()) wanted.Add(p);
                    foreach (var v in wanted)
                    {
                        // For the product itself the var_ keys are absent, so ?? falls back to the
                        // prod_ value; a variant missing a var_ value falls back the same way.
                        // Name, weight, maker, tax and active flag always come from the product,
                        // and a missing prod_active counts as enabled.
                        var product = new Product
                        {
                            id = v == p ? id : (long)v["var_id"],
                            parent_id = v == p ? (long?)null : id,
                            is_variant = v != p,
                            name = (string)p["prod_name"],
                            symbol = (string)(v["var_symbol"] ?? p["prod_symbol"]),
                            ean = (string)(v["var_ean"] ?? p["prod_ean"]),
                            quantity = Dec(v["var_amount"] ?? p["prod_amount"]),
                            weight = Dec(p["prod_weight"]),
                            manufacturer = (string)p["prod_producer"],
                            enabled = (string)p["prod_active"] != "0",
                            Price = new Price { price_gross = Dec(v["var_price"] ?? p["prod_price"]), vat_rate = Dec(p["prod_tax"]) }
                        };
                        product.Price.FromGrossToNet(2);
                        if (include_descriptions)
                        {
                            product.description = (string)p["prod_desc"];
                            product.short_description = (string)p["prod_short_desc"];
                        }
                        if (include_images)
                        {
                            // Only an array of image URLs is read; any other form gives an empty
                            // list.
                            product.image_urls = (p["images"] as JArray)?.Select(i => (string)i).ToList() ?? new List<string>();
                            product.images = new List<byte[]>();
                            // Images are downloaded one at a time outside Call, so request_rate
                            // does not pace them. A failed download moves this product id into
                            // Errors.
                            using (var wc = new WebClient())
                                foreach (var url in product.image_urls)
                                    product.images.Add(wc.DownloadData(url));
                        }
                        result.Products.Add(product);
                    }
                }
                catch (Exception ex)
                {
                    result.Errors.Add(new LineError { id = id, error = ex.Message, inner_exception = ex });
                }
            }
            return result;
        }

        /// <summary>
        /// Every product (up to SkyshopMaxProductPages pages), and each of its variants as an item
        /// of its own.
        /// </summary>
        public GetProductsListCommandResult GetProductList()
        {
            var result = new GetProductsListCommandResult();
            // No limit is passed, so reading stops at a short page or after max_product_pages
            // pages of 1000.
            foreach (var p in Paged("getProducts", new Dictionary<string, object>(), product_page_size, context.max_product_pages))
            {
                var variants = Entries(p["variants"]);
                var ids = variants.Select(v => (long)v["var_id"]).ToList();
                // The product and each of its variants share the same variant_ids list instance.
                result.ProductListItem.Add(new ProductListItem { id = (long)p["prod_id"], name = (string)p["prod_name"], symbol = (string)p["prod_symbol"], variant_ids = ids });
                // Variants take the product's name but their own symbol.
                foreach (var v in variants)
                    result.ProductListItem.Add(new ProductListItem { id = (long)v["var_id"], parent_id = (long)p["prod_id"], is_variant = true, name = (string)p["prod_name"], symbol = (string)v["var_symbol"], variant_ids = ids });
            }
            return result;
        }

        /// <summary>
        /// Sets price and/or stock of each product, found in the shop by SKU or EAN (IdFieldShop).
        /// </summary>
        public CommandResults UpdateProducts(List<Product> products, bool update_quantity, bool update_price)
        {
            return Each(products, p => p.local_id.Value, p =>
            {
                var parameters = new Dictionary<string, object>();
                // The shop finds the product by EAN or by symbol, as IdFieldShop chooses, and only
                // that one key is sent.
                if (context.product_identification == Context.ProductIdentification.EAN) parameters["ean"] = p.ean;
                else parameters["symbol"] = p.symbol;
                // The price is sent gross, and amount falls back to 0 when quantity is null. A
                // flag left false leaves its field out of the call.
                if (update_price) parameters["price"] = p.Price.price_gross;
                if (update_quantity) parameters["amount"] = p.quantity ?? 0;
                Call("updateProduct", parameters, true);
            });
        }

        #endregion

        public TestCommandResult Test()
        {
            var info = Call("getShopInfo");
            // A wrong URL, key or error answer throws out of Call to the caller, since nothing
            // here catches it.
            return new TestCommandResult { StoreName = (string)info["shop_name"], ApiVersion = (string)info["api_version"], StoreVersion = (string)info["version"] };
        }
    }
}
