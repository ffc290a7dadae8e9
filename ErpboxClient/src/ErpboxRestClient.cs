/*
 * Turns Erpbox REST API calls into Broker result objects, with a private Send doing every HTTP
 * request. Send uses the access token kept in the shared context, which RefreshToken sets and
 * replaces. GetOrderList fills a process-wide map from numeric order ids back to Erpbox string
 * ids; status and shipment calls use it when no sub id is given. Status, payment and platform
 * dictionaries are fetched once per client instance and cached. Product updates first read the
 * whole remote product list to find each product's remote id by symbol.
 */
using Broker.BrokerTypes;
using Erpbox;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ErpboxClient
{
    /// <summary>
    /// Client of the Erpbox REST API at context.api_endpoint. Every method returns finished
    /// Broker results; the connector passes them on.
    /// </summary>
    public class ErpboxRestClient
    {
        /// <summary>
        /// Page sizes for order and product listing, and how many products go into one create or
        /// update request. A failed request marks every product of its batch as failed.
        /// </summary>
        private const int OrdersPageSize = 512;
        private const int ProductsPageSize = 2000;
        private const int ProductsBatchSize = 128;
        /// <summary>
        /// Document type id sent whenever a document number or invoice is attached to an order.
        /// </summary>
        private const int DocumentTypeInvoice = 1;

        /// <summary>
        /// NullValueHandling.Ignore drops null members from request bodies, which is how unselected
        /// product fields and an unparsed carrier id are left out. DateTimeZoneHandling.Local
        /// converts response dates to local time, so they compare directly with DateTime.Now.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
        };

        /// <summary>
        /// Numeric order id (hash of the Erpbox id) -> Erpbox id, filled by GetOrderList; shared
        /// by all instances for the life of the process.
        /// </summary>
        private static readonly Dictionary<long, string> order_ids_mapping = new Dictionary<long, string>();

        private Context context;
        /// <summary>
        /// Cache keyed by map name ("status", "payment", "platform"). Each new client instance
        /// fetches the maps again.
        /// </summary>
        private Dictionary<string, List<ApiTypes.MapItem>> maps = new Dictionary<string, List<ApiTypes.MapItem>>();

        public ErpboxRestClient(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Gets a new token pair: with the refresh token when there is one, otherwise with the
        /// authorization code. Without force it refreshes only when the access token is missing or
        /// has at most token_lifetime_seconds left. Returns [access token, refresh token] for the
        /// host to store, or an empty array when nothing was refreshed.
        /// </summary>
        public string[] RefreshToken(bool force)
        {
            // Skips the call only when not forced, a token exists and more than
            // token_lifetime_seconds remain. For example, with a lifetime of 300, 600 s left sends
            // nothing, while 300 s left, a null expiry or an empty token triggers a refresh.
            if (!force && !string.IsNullOrEmpty(context.access_token) && context.access_token_expire_at != null
                && (context.access_token_expire_at.Value - DateTime.Now).TotalSeconds > context.token_lifetime_seconds)
                return new string[] { };

            // With no refresh token, the authorization code is exchanged instead.
            var by_refresh = !string.IsNullOrEmpty(context.refresh_token);
            var body = new
            {
                grantType = by_refresh ? "refresh_token" : "authorization_code",
                token = by_refresh ? context.refresh_token : context.auth_code,
            };
            // The token endpoint takes HTTP Basic credentials (client_id:client_secret, UTF-8,
            // Base64). Passing them as the authorization makes Send skip the bearer token.
            var basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{context.client_id}:{context.client_secret}"));
            var token = Send<ApiTypes.Token>("POST", "/rest/auth/token/", body, basic);

            // Stores the new pair in the context so later requests through this context use it.
            // The returned array lets the caller persist both tokens.
            context.access_token = token.accessToken;
            context.refresh_token = token.refreshToken;
            context.access_token_expire_at = token.accessTokenExpireAt;
            return new string[] { token.accessToken, token.refreshToken };
        }

        /// <summary>
        /// The message of the API error body ({message, description, errors[], field}) when the
        /// exception carries one, otherwise the exception's own message.
        /// </summary>
        public static string GetMessage(Exception ex)
        {
            // Only a WebException with an HTTP response has an error body to read; anything else
            // keeps its own message.
            var response = (ex as WebException)?.Response as HttpWebResponse;
            if (response == null)
                return ex.Message;

            string body;
            using (var reader = new StreamReader(response.GetResponseStream()))
                body = reader.ReadToEnd();
            try
            {
                var error = JsonConvert.DeserializeObject<ApiTypes.Error>(body);
                var parts = new List<string> { error?.message, error?.description, error?.field };
                if (error?.errors != null)
                    parts.AddRange(error.errors);
                // Only non-blank parts are joined. For example, message "Invalid" and field "sku"
                // with status 400 give "(400) Invalid: sku".
                var text = string.Join(": ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
                if (text != "")
                    return $"({(int)response.StatusCode}) {text}";
            }
            catch (JsonException)
            {
            }
            // Reached when the body is not JSON or has no usable fields. The result is the status
            // code, the exception message and the raw body.
            return $"({(int)response.StatusCode}) {ex.Message} {body}".Trim();
        }

        public GetOrderListCommandResult GetOrderList(List<string> statuses, int limit)
        {
            // Status names by id. An id missing from the map is shown as the number itself.
            var names = GetMap("status").ToDictionary(s => s.id, s => s.name);
            var items = GetOrders(statuses, limit).Select(o =>
            {
                // With neither date set, the date is DateTime.MinValue. The document is the number
                // of the last document, if any.
                var item = new OrderListItem
                {
                    id = Order.ComputeSubIdHashCode(o.id),
                    sub_id = o.id,
                    date = o.orderedAt ?? o.createdAt ?? DateTime.MinValue,
                    customer_name = o.addressCustomer?.name,
                    currency = o.originalCurrency,
                    total = o.originalAmountTotalWithTax,
                    Status = new IdNamePair(o.status.ToString(), names.ContainsKey(o.status) ? names[o.status] : o.status.ToString()),
                    document = o.orderDocuments?.LastOrDefault()?.number,
                };
                // An order counts as imported as soon as it has any document.
                item.imported = item.document != null;
                // Records the string id under its numeric id so GetOrderSubId can resolve it later
                // in this process.
                order_ids_mapping[item.id] = item.sub_id;
                return item;
            });
            return new GetOrderListCommandResult(items);
        }

        /// <summary>
        /// Orders with the given status ids (all when none), newest first, at most limit. With
        /// send_doc_number only orders without a document, i.e. not yet imported.
        /// </summary>
        private List<ApiTypes.Order> GetOrders(List<string> statuses, int limit)
        {
            // Status values that are not integers add no filter, so a list without numeric ids
            // lists every status.
            var orders = new List<ApiTypes.Order>();
            // status ids are numbers; other values (e.g. "ALL") are not filters
            var filter = string.Concat((statuses ?? new List<string>()).Where(s => int.TryParse(s, out _)).Select(s => "&orderStatusIds[]=" + s));
            if (context.send_doc_number)
                filter += "&isOrderDocument=0";
            // Each page asks only for what is still missing. For example, with limit 1000 the
            // requests are limit=512 offset=0, then limit=488 offset=512. A limit of 0 sends no
            // request and returns an empty list.
            while (orders.Count < limit)
            {
                var page = Send<ApiTypes.OrderList>("GET", $"/rest/api/orders/?limit={Math.Min(OrdersPageSize, limit - orders.Count)}&offset={orders.Count}&sort=orderedAtDesc{filter}");
                orders.AddRange(page.orders);
                if (!page.orders.Any() || orders.Count >= page.totalCount)
                    break;
            }
            return orders;
        }

        public string GetOrderSubId(long orderId)
        {
            string sub_id;
            // Only ids seen by GetOrderList since the process started can be resolved; any other
            // id throws.
            if (!order_ids_mapping.TryGetValue(orderId, out sub_id))
                throw new Exception($"Nie znalazłem w pamięci podręcznej identyfikatora zamówienia '{orderId}'");
            return sub_id;
        }

        public Order GetOrderBySubId(string subId)
        {
            var o = Send<ApiTypes.Order>("GET", $"/rest/api/orders/{subId}/");
            // Map lookups fall back to the raw number for status and payment. An order without a
            // platform id gets null platform properties.
            var status_name = GetMap("status").FirstOrDefault(s => s.id == o.status)?.name ?? o.status.ToString();
            var platform = o.platformId == null ? null : GetMap("platform").FirstOrDefault(p => p.id == o.platformId);
            var payment = o.paymentType == null ? null : GetMap("payment").FirstOrDefault(p => p.id == o.paymentType);

            // Unlike the order list, a missing date falls back to the current time here. The
            // payment and shipping customers each fall back to the customer address when their own
            // address is missing.
            var order = new Order
            {
                id = Order.ComputeSubIdHashCode(o.id),
                sub_id = o.id,
                date = o.orderedAt ?? o.createdAt ?? DateTime.Now,
                Status = new IdNamePair(o.status.ToString(), status_name),
                currency = o.originalCurrency,
                total = o.originalAmountTotalWithTax,
                want_invoice = o.isInvoice,
                payment_method = payment?.name ?? o.paymentType?.ToString(),
                notes = string.Join("\r\n", (o.orderNotes ?? new List<ApiTypes.OrderNote>()).Select(n => n.comment)),
                CustomerPayment = ToCustomer(o.addressInvoice ?? o.addressCustomer, o.customerLogin),
                CustomerShipping = ToCustomer(o.addressDelivery ?? o.addressCustomer, o.customerLogin),
                pickup_point = o.addressDelivery?.parcelIdExternal ?? "",
            };
            order.ExtendedProperties["idExternal"] = o.idExternal;
            order.ExtendedProperties["platformAccountId"] = o.platformAccountId;
            order.ExtendedProperties["platformId"] = o.platformId;
            order.ExtendedProperties["platformKey"] = platform?.key;
            order.ExtendedProperties["platformName"] = platform?.name;
            order.ExtendedProperties["platformDescription"] = platform?.description;
            order.ExtendedProperties["customerLogin"] = o.customerLogin;

            // pozycja wysyłki idzie na koniec, po towarach
            foreach (var item in o.orderItems.OrderBy(i => i.type == ApiTypes.OrderItem.TypeShipping))
            {
                // Ordering by the bool is stable, so products keep their API order and the
                // shipping lines come after them. The symbol follows symbol_is_ean, and a null tax
                // becomes VAT rate 0.
                var position = new OrderPosition
                {
                    type = item.type == ApiTypes.OrderItem.TypeShipping ? OrderPosition.PositionType.Shipping : OrderPosition.PositionType.Product,
                    name = item.originalName,
                    symbol = context.symbol_is_ean ? item.ean : item.sku,
                    quantity = item.quantity,
                    remote_line_id = item.id,
                    Price = new Price { price_gross = item.originalPriceWithTax, vat_rate = item.tax ?? 0 },
                };
                // Only a shipping line gets the pickup-point note, and only when a parcel name
                // exists.
                if (position.type == OrderPosition.PositionType.Shipping && !string.IsNullOrEmpty(o.addressDelivery?.parcelName))
                    position.notes = $"Punkt odbioru: {o.addressDelivery.parcelIdExternal} ({o.addressDelivery.parcelName})";
                // Passes 2 to FromGrossToNet, which works from the gross price and VAT rate set
                // just above.
                position.Price.FromGrossToNet(2);
                order.Positions.Add(position);
            }
            return order;
        }

        /// <summary>
        /// Erpbox keeps one "name" per address: its first word becomes the first name, the rest
        /// the last name.
        /// </summary>
        private static Customer ToCustomer(ApiTypes.Address a, string login)
        {
            // Without an address the customer carries only the login as its id.
            if (a == null)
                return new Customer { id = login };
            // Splits into at most two parts. For example, "A B C" gives first name "A" and last
            // name "B C", while an empty or null name gives "" for both.
            var name = (a.name ?? "").Trim().Split(new[] { ' ' }, 2);
            return new Customer
            {
                id = login,
                email = a.email,
                phone = a.phone,
                name = a.companyName ?? "",
                first_name = name[0],
                last_name = name.Length > 1 ? name[1] : "",
                vat_id = a.companyTaxNumber ?? "",
                address = $"{a.streetName} {a.streetNumber}".Trim(),
                postcode = a.zipCode,
                city = a.city,
                country_iso_code = a.country,
            };
        }

        /// <summary>
        /// A dictionary of orders/{name}/map/, read once per client.
        /// </summary>
        private List<ApiTypes.MapItem> GetMap(string name)
        {
            // The first request for a map name fetches it; later calls on this instance reuse the
            // list.
            if (!maps.ContainsKey(name))
                maps[name] = Send<List<ApiTypes.MapItem>>("GET", $"/rest/api/orders/{name}/map/");
            return maps[name];
        }

        public GetOrderStatusesCommandResult GetOrderStatuses()
        {
            return new GetOrderStatusesCommandResult { Statuses = GetMap("status").Select(s => new IdNamePair(s.id.ToString(), s.name)).ToList() };
        }

        public GetPaymentMethodsCommandResult GetPaymentMethods()
        {
            return new GetPaymentMethodsCommandResult { Payments = GetMap("payment").Select(p => new IdNamePair(p.id.ToString(), p.name)).ToList() };
        }

        /// <summary>
        /// Shipping methods are the names of the shipping lines of the last
        /// shipping_methods_limit orders, without repeats.
        /// </summary>
        public GetShippingMethodsCommandResult GetShippingMethods()
        {
            // Reads the newest orders of every status, up to shipping_methods_limit of them. Blank
            // names are skipped, and repeats are removed and sorted ordinally by the default
            // comparer.
            var methods = GetOrders(null, context.shipping_methods_limit)
                .SelectMany(o => o.orderItems)
                .Where(i => i.type == ApiTypes.OrderItem.TypeShipping && !string.IsNullOrWhiteSpace(i.originalName))
                .Select(i => i.originalName)
                .Distinct()
                .OrderBy(m => m);
            // The method name serves as both id and name, because shipping lines carry no separate
            // id.
            return new GetShippingMethodsCommandResult { ShippingMethods = methods.Select(m => new IdNamePair(m, m)).ToList() };
        }

        public GetCategoriesCommandResult GetCategories()
        {
            var list = Send<ApiTypes.CategoryList>("GET", "/rest/api/warehouse/category/");
            // A category with several parents keeps only its first parent id.
            return new GetCategoriesCommandResult
            {
                Categories = list.categories.Select(c => new Category { id = c.id, name = c.name, parent_id = c.parentIds?.FirstOrDefault() ?? 0 }).ToList()
            };
        }

        private List<ApiTypes.Product> GetAllProducts()
        {
            var products = new List<ApiTypes.Product>();
            while (true)
            {
                // The offset is the number of products already collected.
                var page = Send<ApiTypes.ProductList>("GET", $"/rest/api/warehouse/product/?limit={ProductsPageSize}&offset={products.Count}");
                products.AddRange(page.products);
                // Stops on an empty page or once totalCount products have been read.
                if (!page.products.Any() || products.Count >= page.totalCount)
                    return products;
            }
        }

        private string SymbolOf(ApiTypes.Product p)
        {
            return context.symbol_is_ean ? p.ean : p.sku;
        }

        public GetProductsListCommandResult GetProductsList()
        {
            // Products without an id or without a symbol under the current symbol_is_ean setting
            // are left out.
            return new GetProductsListCommandResult(GetAllProducts()
                .Where(p => p.id != null && !string.IsNullOrWhiteSpace(SymbolOf(p)))
                .Select(p => new ProductListItem { id = p.id.Value, symbol = SymbolOf(p), name = p.name, is_checked = p.status == 1 }));
        }

        public GetProductsCommandResult GetProducts(IEnumerable<long> ids, bool includeDescriptions, bool includeImages)
        {
            var result = new GetProductsCommandResult();
            foreach (var id in ids)
            {
                try
                {
                    // One request per id. A failure is recorded as a LineError for that id and the
                    // loop goes on with the next one.
                    var p = Send<ApiTypes.Product>("GET", $"/rest/api/warehouse/product/{id}/");
                    var product = new Product
                    {
                        id = p.id,
                        symbol = SymbolOf(p),
                        ean = p.ean,
                        name = p.name,
                        quantity = p.quantity,
                        weight = p.weight,
                        enabled = p.status == 1,
                        categories = p.categories,
                        Price = new Price { price_gross = p.priceWithTax ?? 0, vat_rate = p.tax ?? 0 },
                    };
                    if (includeDescriptions)
                    {
                        product.description = p.description;
                        product.short_description = p.shortDescription;
                    }
                    if (includeImages)
                        product.image_urls = p.images;
                    product.Price.FromGrossToNet(2);
                    result.Products.Add(product);
                }
                catch (Exception ex)
                {
                    result.Errors.Add(new LineError { id = id, error = GetMessage(ex), inner_exception = ex });
                }
            }
            return result;
        }

        public CommandResults CreateProducts(List<Product> products)
        {
            var results = new CommandResults();
            for (int i = 0; i < products.Count; i += ProductsBatchSize)
            {
                // Sends products in slices of ProductsBatchSize. For example, 300 products go as
                // requests of 128, 128 and 44.
                var batch = products.Skip(i).Take(ProductsBatchSize).ToList();
                try
                {
                    // A null id makes ToApiProduct send the symbol as sku, and every field flag is
                    // true, so all fields are sent.
                    var body = batch.Select(p => ToApiProduct(p, null, true, true, true, true, true, true, true, true, true, true)).ToList();
                    // Results are matched to products by position: the message holds the new
                    // remote id, or null when the response has fewer products. A null local_id is
                    // reported as 0.
                    var created = Send<ApiTypes.ProductList>("POST", "/rest/api/warehouse/product/", body);
                    // produkty wracają w kolejności wysłania
                    for (int j = 0; j < batch.Count; j++)
                        results.Results.Add(new CommandResult { id = batch[j].local_id ?? 0, success = true, message = created.products.ElementAtOrDefault(j)?.id?.ToString() });
                }
                catch (Exception ex)
                {
                    // A failed request reports every product of its batch as failed, with the same
                    // message.
                    results.Results.AddRange(batch.Select(p => new CommandResult { id = p.local_id ?? 0, success = false, message = GetMessage(ex) }));
                }
            }
            return results;
        }

        /// <summary>
        /// Finds each product by its symbol (sku or ean) and sends the chosen fields: quantity,
        /// price and status with PATCH, the other fields with PUT, in batches of 128.
        /// </summary>
        public CommandResults UpdateProducts(List<Product> products, bool name, bool desc, bool price, bool quantity, bool images, bool categories,
                                             bool weight, bool url, bool status, bool attributes, bool shortDesc, bool ean, bool manufacturer)
        {
            var results = new CommandResults();
            // Symbols are compared in upper case, so matching ignores case. When several remote
            // products share a symbol, only the first one listed is used.
            var remote = GetAllProducts().Where(p => !string.IsNullOrWhiteSpace(SymbolOf(p)))
                                         .GroupBy(p => SymbolOf(p).ToUpper())
                                         .ToDictionary(g => g.Key, g => g.First().id);
            var found = new List<Tuple<Product, long>>();
            foreach (var p in products)
            {
                long? id;
                // A product with a blank symbol, an unknown symbol or a remote entry without an id
                // fails at once and is not sent.
                if (!string.IsNullOrWhiteSpace(p.symbol) && remote.TryGetValue(p.symbol.ToUpper(), out id) && id != null)
                    found.Add(Tuple.Create(p, id.Value));
                else
                    results.Results.Add(new CommandResult { id = p.local_id ?? 0, success = false, message = $"Nie znalazłem produktu o symbolu '{p.symbol}'" });
            }

            // Fields that go through PUT; price, quantity and status go through PATCH instead.
            var put = name || desc || shortDesc || ean || weight || images || categories;
            for (int i = 0; i < found.Count; i += ProductsBatchSize)
            {
                var batch = found.Skip(i).Take(ProductsBatchSize).ToList();
                try
                {
                    // PATCH runs before PUT. A batch needing both sends two requests, and a
                    // failure of either marks the whole batch failed, even if the PATCH already
                    // went through.
                    if (price || quantity || status)
                        Send<object>("PATCH", "/rest/api/warehouse/product/", batch.Select(f => ToApiProduct(f.Item1, f.Item2, false, false, price, quantity, false, false, false, status, false, false)).ToList());
                    if (put)
                        Send<object>("PUT", "/rest/api/warehouse/product/", batch.Select(f => ToApiProduct(f.Item1, f.Item2, name, desc, false, false, images, categories, weight, false, shortDesc, ean)).ToList());
                    // On success the message is the remote product id.
                    results.Results.AddRange(batch.Select(f => new CommandResult { id = f.Item1.local_id ?? 0, success = true, message = f.Item2.ToString() }));
                }
                catch (Exception ex)
                {
                    results.Results.AddRange(batch.Select(f => new CommandResult { id = f.Item1.local_id ?? 0, success = false, message = GetMessage(ex) }));
                }
            }
            return results;
        }

        private ApiTypes.Product ToApiProduct(Product p, long? id, bool name, bool desc, bool price, bool quantity, bool images, bool categories,
                                              bool weight, bool status, bool shortDesc, bool ean)
        {
            // Fields whose flag is false stay null and are left out by the serializer. A selected
            // quantity that is null is sent as 0.
            return new ApiTypes.Product
            {
                id = id,
                sku = id == null ? p.symbol : null,
                ean = ean ? p.ean : null,
                name = name ? p.name : null,
                description = desc ? p.description : null,
                shortDescription = shortDesc ? p.short_description : null,
                priceWithTax = price ? p.Price?.price_gross : null,
                tax = price ? p.Price?.vat_rate : null,
                quantity = quantity ? p.quantity ?? 0 : (decimal?)null,
                status = status ? (p.enabled ? 1 : 0) : (int?)null,
                weight = weight ? p.weight : null,
                categories = categories ? p.categories : null,
                images = images ? p.image_urls : null,
            };
        }

        public void AddDocument(string subId, string number)
        {
            // The same number is sent as both the external id and the document number.
            Send<object>("POST", $"/rest/api/orders/{subId}/documents/", new { idExternal = number, number, type = DocumentTypeInvoice });
        }

        public CommandResult SetOrderShippingNumber(long orderId, string subId, string shippingNumber, string provider)
        {
            int provider_id;
            // A provider that is not an integer gives a null carrier id, which is left out of the
            // body. postDate is the current local time with its UTC offset.
            var body = new
            {
                tracking = shippingNumber,
                carrierProviderId = int.TryParse(provider, out provider_id) ? provider_id : (int?)null,
                postDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture),
                idExternal = shippingNumber,
            };
            // An empty sub id falls back to the cached mapping, which throws if GetOrderList never
            // saw this order.
            Send<object>("POST", $"/rest/api/orders/{(string.IsNullOrEmpty(subId) ? GetOrderSubId(orderId) : subId)}/shipment/", body);
            return new CommandResult { id = orderId, success = true, message = shippingNumber };
        }

        /// <summary>
        /// The status is the numeric id from GetOrderStatuses. 304 (status already set) counts as
        /// success.
        /// </summary>
        public CommandResults SetOrdersStatus(List<OrderStatusFlag> flags)
        {
            var results = new CommandResults();
            foreach (var flag in flags)
            {
                // Starts as success and is changed only in the catch block below.
                var result = new CommandResult { id = flag.order_id, success = true, message = flag.status };
                try
                {
                    var sub_id = string.IsNullOrEmpty(flag.sub_id) ? GetOrderSubId(flag.order_id) : flag.sub_id;
                    // A status that is not an integer throws here and is reported as a failure for
                    // that order.
                    Send<object>("PUT", $"/rest/api/orders/{sub_id}/status/", new { status = int.Parse(flag.status) });
                }
                catch (Exception ex)
                {
                    // Send wraps the WebException as the inner exception. Only a 304 response
                    // keeps the result successful.
                    var response = (ex.InnerException as WebException)?.Response as HttpWebResponse;
                    if (response?.StatusCode != HttpStatusCode.NotModified)
                    {
                        result.success = false;
                        result.message = $"{flag.status}: {ex.Message}";
                    }
                }
                results.Results.Add(result);
            }
            return results;
        }

        /// <summary>
        /// Sends the PDF as a media file, then adds it to the order as an invoice document.
        /// </summary>
        public CommandResults UploadInvoices(List<OrderInvoice> invoices)
        {
            var results = new CommandResults();
            foreach (var invoice in invoices)
            {
                // The result id is derived from the sub id the same way as the order ids in order
                // lists.
                var result = new CommandResult { id = Order.ComputeSubIdHashCode(invoice.sub_id), success = true, message = "OK" };
                try
                {
                    // Characters that are not allowed in file names are removed. For example,
                    // "A/1/2" becomes "A12.pdf".
                    var file_name = string.Concat(invoice.local_invoice_number.Split(Path.GetInvalidFileNameChars())) + ".pdf";
                    // A byte[] body makes Send post the PDF as application/octet-stream instead of
                    // JSON.
                    var media = Send<ApiTypes.Media>("POST", "/rest/api/media/", invoice.pdfInvoce, headers: new Dictionary<string, string> { { "Content-Disposition", "attachment; filename=" + file_name } });
                    // The uuid returned by the media upload links the stored file to the new
                    // invoice document.
                    Send<object>("POST", $"/rest/api/orders/{invoice.sub_id}/documents/",
                                 new { idExternal = invoice.local_invoice_number, number = invoice.local_invoice_number, type = DocumentTypeInvoice, media = media.uuid });
                    result.message = $"OK ({invoice.local_invoice_number})";
                }
                catch (Exception ex)
                {
                    // For HTTP errors the message already holds GetMessage's text, because Send
                    // puts it into the exception it throws.
                    result.success = false;
                    result.message = ex.Message;
                }
                results.Results.Add(result);
            }
            return results;
        }

        /// <summary>
        /// One request to api_endpoint + path; a byte[] body goes as octet-stream, any other body as
        /// JSON. An HTTP error is thrown as an Exception with GetMessage's text and the
        /// WebException inside.
        /// </summary>
        private T Send<T>(string method, string path, object body = null, string authorization = null, Dictionary<string, string> headers = null)
        {
            // Trailing slashes are trimmed from the endpoint because every path starts with "/".
            var request = (HttpWebRequest)WebRequest.Create(context.api_endpoint?.TrimEnd('/') + path);
            request.Method = method;
            request.Accept = "application/json";
            // An explicit authorization, such as the Basic header for the token request, replaces
            // the bearer token.
            request.Headers[HttpRequestHeader.Authorization] = authorization ?? "Bearer " + context.access_token;
            foreach (var h in headers ?? new Dictionary<string, string>())
                request.Headers[h.Key] = h.Value;
            if (body != null)
            {
                // A byte[] body is sent unchanged. Any other body is serialized with jsonSettings,
                // so null members are left out.
                var data = body as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body, jsonSettings));
                request.ContentType = body is byte[] ? "application/octet-stream" : "application/json";
                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            try
            {
                // The response body is deserialized into T. Callers that use Send<object> ignore
                // the result.
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd(), jsonSettings);
            }
            catch (WebException e)
            {
                // Only WebException is translated here; other exceptions pass through unchanged.
                throw new Exception(GetMessage(e), e);
            }
        }
    }
}
