/*
 * Client of the Baselinker connector API. Every call goes through Call, which spaces requests by
 * maxRequestRate and posts method and parameters as a form. Call throws on a non-SUCCESS reply,
 * which ForEach and GetOrders turn into per-item errors. Order reads page by date from ReadOrders
 * and are mapped into broker Orders with customers, product lines, an optional shipping line and
 * filled-in shop notes. Product methods read and update one inventory, chosen by InventoryId,
 * together with its configured warehouses and price groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Broker.BrokerTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BaselinkerHTTP
{
    /// <summary>
    /// Client of the Baselinker connector API. Every call is a form POST of 'method' and
    /// 'parameters' (JSON) to context.endpoint with the token in the X-BLToken header; the reply
    /// is JSON with status SUCCESS or ERROR. Requests are spaced to at most maxRequestRate per
    /// minute (0 = no limit).
    /// </summary>
    public class BaselinkerClient : IDisposable
    {
        const int orders_page_size = 100; // getOrders zwraca maks. 100 zamówień
        const int products_page_size = 1000; // getInventoryProductsList zwraca maks. 1000 produktów

        /// <summary>
        /// Supplies endpoint, token, rate limit and every mapping option.
        /// </summary>
        Context context;
        /// <summary>
        /// Shared by all calls of this instance; MinValue means the first call never waits.
        /// </summary>
        DateTime last_request = DateTime.MinValue;
        /// <summary>
        /// Filled lazily by GetStatus with one getOrderStatusList call, then reused.
        /// </summary>
        Dictionary<string, string> status_names;

        public BaselinkerClient(Context context)
        {
            this.context = context;
        }

        public void Dispose()
        {
        }

        #region API
        JObject Call(string method, object parameters)
        {
            if (context.maxRequestRate > 0)
            {
                // Example: maxRequestRate 60 gives 1000 ms between requests; if the previous one
                // started 400 ms ago, the thread sleeps 600 ms.
                var wait = last_request.AddMilliseconds(60000.0 / context.maxRequestRate) - DateTime.Now;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
            }
            // Stamped before sending, so the spacing is measured between the starts of requests.
            last_request = DateTime.Now;
            using (var wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                // A null token is sent as an empty header.
                wc.Headers.Add("X-BLToken", context.token ?? "");
                var form = new NameValueCollection
                {
                    { "method", method },
                    { "parameters", JsonConvert.SerializeObject(parameters ?? new object()) }
                };
                var response = JObject.Parse(Encoding.UTF8.GetString(wc.UploadValues(context.endpoint, form)));
                // Any status other than SUCCESS throws with Baselinker's error code and message.
                if ((string)response["status"] != "SUCCESS")
                    throw new Exception($"Baselinker '{method}': {(string)response["error_code"]} {(string)response["error_message"]}");
                return response;
            }
        }

        static long ToUnix(DateTime date)
        {
            // Local or unspecified dates are taken as local time; fractional seconds are cut off
            // by the cast.
            return (long)(date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        static DateTime FromUnix(long ts)
        {
            // Returns local time.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ts).ToLocalTime();
        }

        int InventoryId
        {
            get
            {
                if (context.inventory == null)
                    throw new Exception("Nie wybrano katalogu Baselinker (Baselinker_Inventory)");
                // The inventory id is stored as text; a non-numeric id makes int.Parse throw.
                return int.Parse(context.inventory.id);
            }
        }
        #endregion

        #region Orders
        /// <summary>
        /// Orders confirmed in the last days_offset days, read 100 at a time, each page starting
        /// one second after the last order of the previous one, until a short page or the limit.
        /// With get_unconfirmed_orders the window and the paging go by the date the order was
        /// added, as unconfirmed orders have no confirmation date.
        /// </summary>
        List<JObject> ReadOrders(int limit)
        {
            // The field that both the window start and the paging use.
            var date_field = context.get_unconfirmed_orders ? "date_add" : "date_confirmed";
            var result = new List<JObject>();
            // Start of the window: days_offset days before now.
            long from = ToUnix(DateTime.Now.AddDays(-context.days_offset));
            while (result.Count < limit)
            {
                var page = Call("getOrders", new Dictionary<string, object>
                {
                    { context.get_unconfirmed_orders ? "date_from" : "date_confirmed_from", from },
                    { "get_unconfirmed_orders", context.get_unconfirmed_orders }
                })["orders"].Cast<JObject>().ToList();
                result.AddRange(page);
                // A page shorter than 100 is the last one.
                if (page.Count < orders_page_size)
                    break;
                // Example: if the latest date on the page is 1700000000, the next page starts at
                // 1700000001.
                from = page.Max(o => (long)o[date_field]) + 1;
            }
            // The last page can overshoot: a limit of 150 with two full pages (200 orders) is cut
            // to 150.
            return result.Take(limit).ToList();
        }

        JObject ReadOrder(long order_id)
        {
            var orders = Call("getOrders", new Dictionary<string, object>
            {
                { "order_id", order_id },
                { "get_unconfirmed_orders", true }
            })["orders"];
            if (orders == null || !orders.Any())
                throw new Exception($"Nie znaleziono zamówienia {order_id}");
            return (JObject)orders.First();
        }

        IdNamePair GetStatus(string status_id)
        {
            // Only the first call loads the status list.
            if (status_names == null)
                status_names = GetOrderStatuses().Statuses.ToDictionary(s => s.id, s => s.name);
            // An id missing from the list gets the id itself as its name.
            return new IdNamePair(status_id, status_names.TryGetValue(status_id, out var name) ? name : status_id);
        }

        /// <summary>
        /// The imported marker is a non-empty extra field: extra_field_1, extra_field_2 or either
        /// of them, as imported_marker_lookup says.
        /// </summary>
        bool IsImported(JObject order)
        {
            // The field name is extra_field_discriminator followed by 1 or 2.
            Func<int, bool> marked = n => !string.IsNullOrEmpty((string)order[context.extra_field_discriminator + n]);
            switch (context.imported_marker_lookup)
            {
                case Context.ImportedMarkerLookup.Extra_1: return marked(1);
                case Context.ImportedMarkerLookup.Extra_2: return marked(2);
                // Any other lookup value counts an order as imported if either field is filled.
                default: return marked(1) || marked(2);
            }
        }

        static string CustomerName(JObject o)
        {
            // The first non-blank of these fields wins, in this order.
            foreach (var field in new[] { "delivery_fullname", "invoice_fullname", "delivery_company", "invoice_company", "user_login", "email" })
                if (!string.IsNullOrWhiteSpace((string)o[field]))
                    return (string)o[field];
            return "";
        }

        static decimal OrderTotal(JObject o)
        {
            // Example: products 2 × 10.00 and 1 × 5.50 with delivery 9.99 give 35.49.
            return o["products"].Sum(p => (decimal)p["price_brutto"] * (decimal)p["quantity"]) + (decimal)o["delivery_price"];
        }

        static DateTime OrderDate(JObject o)
        {
            // A missing or zero confirmation date falls back to date_add.
            var confirmed = (long?)o["date_confirmed"] ?? 0;
            return FromUnix(confirmed > 0 ? confirmed : (long)o["date_add"]);
        }

        /// <summary>
        /// statuses are status ids; an empty list takes every status. A limit below 1 means
        /// default_order_limit. The list is sorted by orderSortMode.
        /// </summary>
        public GetOrderListCommandResult GetOrderList(List<string> statuses, int limit)
        {
            if (limit < 1)
                limit = context.default_order_limit;
            // At most default_order_limit orders are read; the status filter, the sort and limit
            // then apply to that set.
            var orders = ReadOrders(context.default_order_limit)
                .Where(o => statuses == null || !statuses.Any() || statuses.Contains((string)o["order_status_id"]));
            switch (context.orderSortMode)
            {
                case Context.OrderSortMode.Date: orders = orders.OrderByDescending(OrderDate); break;
                case Context.OrderSortMode.StatusThenID: orders = orders.OrderBy(o => (string)o["order_status_id"]).ThenByDescending(o => (long)o["order_id"]); break;
                // Any other sort mode orders by order id, newest first.
                default: orders = orders.OrderByDescending(o => (long)o["order_id"]); break;
            }
            var result = new GetOrderListCommandResult();
            foreach (var o in orders.Take(limit))
            {
                result.Orders.Add(new OrderListItem
                {
                    id = (long)o["order_id"],
                    sub_id = (string)o["external_order_id"],
                    date = OrderDate(o),
                    currency = (string)o["currency"],
                    total = OrderTotal(o),
                    customer_name = CustomerName(o),
                    Status = GetStatus((string)o["order_status_id"]),
                    imported = IsImported(o)
                });
            }
            return result;
        }

        public GetOrdersCommandResult GetOrders(List<long> order_ids)
        {
            var result = new GetOrdersCommandResult();
            // A failing order is recorded in Errors and the rest are still read.
            foreach (var order_id in order_ids)
            {
                try
                {
                    result.Orders.Add(MapOrder(ReadOrder(order_id)));
                }
                catch (Exception e)
                {
                    result.Errors.Add(new LineError { id = order_id, error = e.Message, inner_exception = e });
                }
            }
            return result;
        }

        static Customer MapCustomer(JObject o, string prefix)
        {
            var fullname = ((string)o[prefix + "fullname"] ?? "").Trim();
            // Split at the first space: "Jan Maria Nowak" gives first name "Jan" and last name
            // "Maria Nowak"; without a space the whole name is the first name.
            var space = fullname.IndexOf(' ');
            var company = (string)o[prefix + "company"];
            return new Customer
            {
                id = (string)o["email"],
                symbol = string.IsNullOrEmpty((string)o["email"]) ? (string)o["user_login"] : (string)o["email"],
                first_name = space < 0 ? fullname : fullname.Substring(0, space),
                last_name = space < 0 ? "" : fullname.Substring(space + 1),
                name = string.IsNullOrWhiteSpace(company) ? fullname : company,
                address = (string)o[prefix + "address"],
                city = (string)o[prefix + "city"],
                postcode = (string)o[prefix + "postcode"],
                country_iso_code = (string)o[prefix + "country_code"],
                phone = (string)o["phone"],
                email = (string)o["email"],
            };
        }

        string ProductSymbol(JToken p)
        {
            var symbol = ProductSymbol((string)p["product_id"], p);
            // A null symbol counts as length 0 and passes.
            if ((symbol ?? "").Length > context.MaxProductSymbolLength)
                throw new Exception($"Symbol produktu '{symbol}' jest dłuższy niż {context.MaxProductSymbolLength} znaków");
            return symbol;
        }

        Order MapOrder(JObject o)
        {
            var order_id = (long)o["order_id"];
            var order = new Order
            {
                id = order_id,
                sub_id = (string)o["external_order_id"],
                date = OrderDate(o),
                currency = (string)o["currency"],
                payment_method = (string)o["payment_method"],
                Status = GetStatus((string)o["order_status_id"]),
                notes = (string)o["user_comments"],
                order_source = (string)o["order_source"],
                tracking_number = (string)o["delivery_package_nr"],
                want_invoice = context.invoice_mode == Context.InvoiceMode.Auto
                    ? (string)o["want_invoice"] == "1"
                    : context.invoice_mode == Context.InvoiceMode.OnlyInvoices,
                CustomerShipping = MapCustomer(o, "delivery_"),
            };
            // The invoice data is used only when it has a name or a company; otherwise the
            // delivery data stands in for the payer.
            order.CustomerPayment = string.IsNullOrWhiteSpace((string)o["invoice_fullname"]) && string.IsNullOrWhiteSpace((string)o["invoice_company"])
                ? MapCustomer(o, "delivery_")
                : MapCustomer(o, "invoice_");
            // The NIP is set on whichever customer was chosen.
            order.CustomerPayment.vat_id = (string)o["invoice_nip"];
            if (context.get_delivery_point_id)
                order.pickup_point = (string)o["delivery_point_id"];
            if (context.get_order_packages)
            {
                // One more API call per order. The package numbers, joined with commas, replace
                // delivery_package_nr only when at least one is found.
                var numbers = Call("getOrderPackages", new { order_id })["packages"]
                    .Select(p => (string)p["courier_package_nr"]).Where(n => !string.IsNullOrEmpty(n)).ToList();
                if (numbers.Any())
                    order.tracking_number = string.Join(",", numbers);
            }

            foreach (var p in o["products"])
            {
                var position = new OrderPosition
                {
                    type = OrderPosition.PositionType.Product,
                    symbol = ProductSymbol(p),
                    name = (string)p["name"],
                    quantity = (decimal)p["quantity"],
                    remote_id = long.TryParse((string)p["product_id"], out var product_id) ? product_id : (long?)null,
                    remote_line_id = (long?)p["order_product_id"],
                    Price = new Price { price_gross = (decimal)p["price_brutto"], vat_rate = (decimal)p["tax_rate"] }
                };
                var attributes = (string)p["attributes"];
                // Attributes go after the name or into the notes, depending on the mode; in other
                // modes they are dropped.
                if (context.order_position_name == Context.OrderPositionName.NameAndAttribute && !string.IsNullOrWhiteSpace(attributes))
                    position.name += " " + attributes;
                else if (context.order_position_name == Context.OrderPositionName.NameInNotes)
                    position.notes = attributes;
                position.Price.FromGrossToNet(2);
                order.Positions.Add(position);
            }

            // A free delivery with a method name still gets a shipping line, priced 0.
            if (!context.opt_skipShippingService && ((decimal)o["delivery_price"] > 0 || !string.IsNullOrEmpty((string)o["delivery_method"])))
            {
                // Shipping VAT modes look only at the product positions, so the shipping position
                // is added after them.
                var rates = order.Positions.Select(p => p.Price.vat_rate).ToList();
                var shipping = new OrderPosition
                {
                    type = OrderPosition.PositionType.Shipping,
                    name = (string)o["delivery_method"],
                    quantity = 1,
                    Price = new Price { price_gross = (decimal)o["delivery_price"], vat_rate = context.deliveryTaxRate }
                };
                // Example with product rates 23, 8 and 5: Highest gives 23, Lowest 5 and Last 5.
                // Other modes, or an order without products, keep deliveryTaxRate.
                if (rates.Any() && context.shippingTaxMode == Context.ShippingTaxMode.Highest) shipping.Price.vat_rate = rates.Max();
                if (rates.Any() && context.shippingTaxMode == Context.ShippingTaxMode.Lowest) shipping.Price.vat_rate = rates.Min();
                if (rates.Any() && context.shippingTaxMode == Context.ShippingTaxMode.Last) shipping.Price.vat_rate = rates.Last();
                shipping.Price.FromGrossToNet(2);
                order.Positions.Add(shipping);
            }
            // The total includes the shipping line, computed from the positions rather than from
            // OrderTotal.
            order.total = order.Positions.Sum(p => p.Price.price_gross * p.quantity);
            order.shop_notes = InsertShopNotes(o);
            return order;
        }

        /// <summary>
        /// Fills the placeholders of the shop_notes template (see Context.available_shop_notes);
        /// with PayuIdToShopNotes the external payment id is appended.
        /// </summary>
        string InsertShopNotes(JObject o)
        {
            var order_id = (long)o["order_id"];
            // A null template gives an empty string.
            var sn = context.shop_notes ?? "";
            foreach (var field in new[] { "admin_comments", "order_source", "order_source_id", "order_source_info", "external_order_id", "payment_done", "delivery_package_nr", "user_login" })
                sn = sn.Replace("{" + field + "}", (string)o[field] ?? "");
            // getInvoices is called only when the template asks for {invoice_id}; with no invoice
            // found, the placeholder becomes "".
            if (sn.Contains("{invoice_id}"))
            {
                var parameters = new Dictionary<string, object> { { "order_id", order_id } };
                // A series of 0 or less sends no series filter.
                if (context.invoice_series > 0)
                    parameters["series_id"] = context.invoice_series;
                var invoice = Call("getInvoices", parameters)["invoices"]?.FirstOrDefault();
                sn = sn.Replace("{invoice_id}", (string)invoice?["invoice_id"] ?? "");
            }
            if (context.opt_payuIdToShopNotes)
            {
                var payu_id = Call("getOrderPaymentsHistory", new { order_id })["payments"]
                    .Select(p => (string)p["external_payment_id"]).LastOrDefault(id => !string.IsNullOrEmpty(id));
                if (payu_id != null)
                    sn = (sn + " PayU: " + payu_id).Trim();
            }
            return sn;
        }

        public GetOrderStatusesCommandResult GetOrderStatuses()
        {
            var result = new GetOrderStatusesCommandResult();
            result.Statuses.AddRange(Call("getOrderStatusList", null)["statuses"]
                .Select(s => new IdNamePair((string)s["id"], (string)s["name"])));
            return result;
        }

        public CommandResults SetOrderStatus(List<OrderStatusFlag> flags)
        {
            // The status is parsed as an int; a non-numeric status fails only that flag's result.
            return ForEach(flags, f => f.order_id, f => Call("setOrderStatus", new { order_id = f.order_id, status_id = int.Parse(f.status) }));
        }

        /// <summary>
        /// Writes the marker (the flag's notes1, or "zaimportowano") into extra_field_2 when the
        /// lookup is Extra_2, otherwise into extra_field_1.
        /// </summary>
        public CommandResults SetOrdersAsImported(List<OrderImportFlag> flags)
        {
            // Matches IsImported: Extra_2 writes field 2; both Extra_1 and the either-field lookup
            // write field 1.
            var field = context.extra_field_discriminator + (context.imported_marker_lookup == Context.ImportedMarkerLookup.Extra_2 ? 2 : 1);
            return ForEach(flags, f => f.order_id, f => Call("setOrderFields", new Dictionary<string, object>
            {
                { "order_id", f.order_id },
                { field, string.IsNullOrEmpty(f.notes1) ? "zaimportowano" : f.notes1 }
            }));
        }

        public CommandResult SetOrderShippingNumber(long order_id, string shipping_number, string provider)
        {
            // The pickup date is now. Success is reported because Call throws on any non-SUCCESS
            // reply.
            Call("createPackageManual", new { order_id, courier_code = provider, package_number = shipping_number, pickup_date = ToUnix(DateTime.Now) });
            return new CommandResult { id = order_id, success = true, message = "" };
        }

        static CommandResults ForEach<T>(IEnumerable<T> items, Func<T, long> id, Action<T> action)
        {
            var result = new CommandResults();
            foreach (var item in items)
            {
                // Starts as success; an exception from the action flips it and keeps the message.
                var r = new CommandResult { id = id(item), success = true, message = "" };
                try
                {
                    action(item);
                }
                catch (Exception e)
                {
                    r.success = false;
                    r.message = e.Message;
                }
                // One result per item, failed or not, and later items still run.
                result.Results.Add(r);
            }
            return result;
        }

        /// <summary>
        /// The API has no list of delivery methods, so they are gathered from the last
        /// GetShippingMethodsLimit orders.
        /// </summary>
        public GetShippingMethodsCommandResult GetShippingMethods()
        {
            // Each value is both id and name.
            return new GetShippingMethodsCommandResult { ShippingMethods = DistinctOrderField("delivery_method") };
        }

        /// <summary>Gathered from the orders like the shipping methods.</summary>
        public GetPaymentMethodsCommandResult GetPaymentMethods()
        {
            var result = new GetPaymentMethodsCommandResult();
            result.Payments.AddRange(DistinctOrderField("payment_method"));
            return result;
        }

        List<IdNamePair> DistinctOrderField(string field)
        {
            // Reads GetShippingMethodsLimit orders and keeps the distinct non-empty values of the
            // field.
            return ReadOrders(context.GetShippingMethodsLimit)
                .Select(o => (string)o[field]).Where(v => !string.IsNullOrEmpty(v)).Distinct()
                .Select(v => new IdNamePair(v, v)).ToList();
        }
        #endregion

        #region Products
        public GetStoresCommandResult GetInventories()
        {
            return new GetStoresCommandResult
            {
                Stores = Call("getInventories", null)["inventories"]
                    .Select(i => new IdNamePair((string)i["inventory_id"], (string)i["name"])).ToList()
            };
        }

        /// <summary>
        /// Warehouse ids have the form used in stock lists, e.g. "bl_1".
        /// </summary>
        public GetStoresCommandResult GetWarehouses()
        {
            return new GetStoresCommandResult
            {
                Stores = Call("getInventoryWarehouses", null)["warehouses"]
                    .Select(w => new IdNamePair((string)w["warehouse_type"] + "_" + (string)w["warehouse_id"], (string)w["name"])).ToList()
            };
        }

        public GetStoresCommandResult GetPriceGroups()
        {
            return new GetStoresCommandResult
            {
                Stores = Call("getInventoryPriceGroups", null)["price_groups"]
                    .Select(p => new IdNamePair((string)p["price_group_id"], (string)p["name"])).ToList()
            };
        }

        string ProductSymbol(string id, JToken p)
        {
            switch (context.productIdField)
            {
                case Context.ProductIdField.EAN: return (string)p["ean"];
                case Context.ProductIdField.ID: return id;
                // Any other setting uses the SKU.
                default: return (string)p["sku"];
            }
        }

        /// <summary>
        /// Products of the chosen inventory, 1000 a page, at most maxProductPages pages.
        /// </summary>
        public GetProductsListCommandResult GetProductsList()
        {
            var result = new GetProductsListCommandResult();
            // Pages are numbered from 1.
            for (int page = 1; page <= context.maxProductPages; page++)
            {
                // Products come as an object keyed by product id; a missing object counts as an
                // empty page, which ends the loop.
                var products = Call("getInventoryProductsList", new { inventory_id = InventoryId, page })["products"] as JObject ?? new JObject();
                foreach (var p in products.Properties())
                    result.ProductListItem.Add(new ProductListItem { id = long.Parse(p.Name), symbol = ProductSymbol(p.Name, p.Value), name = (string)p.Value["name"] });
                // Fewer than 1000 products means this was the last page.
                if (products.Count < products_page_size)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Price comes from the first configured price group, quantity is the sum over the
        /// configured warehouses (all warehouses when none are configured).
        /// </summary>
        public GetProductsCommandResult GetProducts(List<long> product_ids, bool include_descriptions, bool include_images)
        {
            var result = new GetProductsCommandResult();
            // One call fetches the data for all the requested ids.
            var data = Call("getInventoryProductsData", new { inventory_id = InventoryId, products = product_ids })["products"] as JObject ?? new JObject();
            // Null when no price groups are configured.
            var price_group = context.price_groups?.FirstOrDefault()?.id;
            foreach (var product_id in product_ids)
            {
                var p = data[product_id.ToString()];
                // An id that is not in the reply is reported and skipped.
                if (p == null)
                {
                    result.Errors.Add(new LineError { id = product_id, error = $"Nie znaleziono produktu {product_id}" });
                    continue;
                }
                var text = p["text_fields"];
                var prices = p["prices"] as JObject ?? new JObject();
                var stock = (p["stock"] as JObject ?? new JObject()).Properties()
                    .Where(s => context.warehouses == null || context.warehouses.Any(w => w.id == s.Name));
                var product = new Product
                {
                    id = product_id,
                    symbol = ProductSymbol(product_id.ToString(), p),
                    ean = (string)p["ean"],
                    name = (string)text[context.GetLocalizedFieldName("name")] ?? (string)text["name"],
                    weight = (decimal?)p["weight"],
                    quantity = stock.Sum(s => (decimal)s.Value),
                    enabled = true,
                    Price = new Price
                    {
                        price_gross = (decimal?)(price_group != null ? prices[price_group] : prices.Properties().FirstOrDefault()?.Value) ?? 0,
                        vat_rate = (decimal)p["tax_rate"]
                    }
                };
                product.Price.FromGrossToNet(2);
                if (include_descriptions)
                    product.description = (string)text[context.GetLocalizedFieldName("description")] ?? (string)text["description"];
                if (include_images)
                    product.image_urls = (p["images"] as JObject ?? new JObject()).Properties().Select(i => (string)i.Value).ToList();
                if (context.get_products_extra_fields && !string.IsNullOrEmpty(context.manufacturer_code_extra_field))
                    product.model = (string)p["extra_fields"]?[context.manufacturer_code_extra_field];
                result.Products.Add(product);
            }
            return result;
        }

        /// <summary>
        /// Quantity goes to the first configured warehouse, the gross price to every configured
        /// price group; the product's id is the Baselinker product id.
        /// </summary>
        public CommandResults UpdateProducts(List<Product> products, bool update_price, bool update_quantity)
        {
            // Results are keyed by local_id when set, else the Baselinker id; p.id must be set for
            // the update.
            return ForEach(products, p => p.local_id ?? p.id.Value, p =>
            {
                var id = p.id.Value.ToString();
                if (update_quantity)
                {
                    // Fails this product only, through ForEach, when no warehouse is configured.
                    var warehouse = context.warehouses?.FirstOrDefault()?.id
                        ?? throw new Exception("Nie wybrano magazynu Baselinker (Baselinker_Warehouses)");
                    Call("updateInventoryProductsStock", new
                    {
                        inventory_id = InventoryId,
                        products = new Dictionary<string, object> { { id, new Dictionary<string, decimal> { { warehouse, p.quantity ?? 0 } } } }
                    });
                }
                if (update_price)
                {
                    if (context.price_groups == null || !context.price_groups.Any())
                        throw new Exception("Nie wybrano grupy cenowej Baselinker (Baselinker_PriceGroups)");
                    Call("updateInventoryProductsPrices", new
                    {
                        inventory_id = InventoryId,
                        products = new Dictionary<string, object> { { id, context.price_groups.ToDictionary(g => g.id, g => p.Price.price_gross) } }
                    });
                }
            });
        }
        #endregion
    }
}
