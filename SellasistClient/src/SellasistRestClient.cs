/*
 * Wraps the Sellasist REST API for the broker. Each call builds its request in NewRequest, which
 * adds the key header and any JSON body, and runs it through Execute, which turns transport
 * failures and error statuses into exceptions and deserializes the answer. GetAll reads list
 * resources in offset pages; the other reads are single requests. Products are matched to broker
 * symbols through one configured id field (symbol, EAN or catalog number), which is used both when
 * searching and when products and order lines are written.
 */
using Broker.BrokerTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using SellasistClient.REST.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SellasistClient
{
    /// <summary>
    /// Client of the Sellasist REST API: {shop_url}/api/v1/..., the key goes in the apiKey header.
    /// Lists are read in pages of page_size with offset/limit; a shorter page is the last one.
    /// </summary>
    public class SellasistRestClient
    {
        /// <summary>
        /// The largest limit GetAll asks for; a smaller one is sent only when the overall limit
        /// leaves less than a full page.
        /// </summary>
        const int page_size = 100;
        /// <summary>
        /// Order date filters use this 24-hour pattern with seconds and no time zone, formatted
        /// under the invariant culture.
        /// </summary>
        const string date_format = "yyyy-MM-dd HH:mm:ss";

        private readonly Context context;
        /// <summary>
        /// Built once by Client from context.api_url; a later change of the address does not
        /// rebuild it.
        /// </summary>
        private RestClient client;

        public SellasistRestClient(Context context)
        {
            this.context = context;
        }

        // Created on first call, so a connector with an empty shop address can still be built.
        private RestClient Client
        {
            get { return client ?? (client = new RestClient(context.api_url)); }
        }

        private RestRequest NewRequest(string resource, Method method, object body = null)
        {
            var request = new RestRequest(resource, method);
            // The header is added on every request; a null key is sent as an empty value.
            request.AddHeader("apiKey", context.api_key ?? "");
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return request;
        }

        private T Execute<T>(RestRequest request)
        {
            IRestResponse response = Client.Execute(request);
            // Transport failures with no usable response are reported first and keep the original
            // exception as the inner one.
            if (response.ErrorException != null)
                throw new Exception("Błąd komunikacji z Sellasist: " + response.ErrorException.Message, response.ErrorException);
            // Any unsuccessful status throws, with the code as a number and a name plus the raw
            // response text.
            if (!response.IsSuccessful)
                throw new Exception($"Błąd Sellasist ({(int)response.StatusCode} {response.StatusCode}): {response.Content}");
            // A body holding JSON null gives null here, which callers such as GetAll replace with
            // an empty list.
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        /// <summary>
        /// Reads up to limit items of a list resource, page by page from offset 0.
        /// </summary>
        private List<T> GetAll<T>(string resource, int limit = int.MaxValue, Action<RestRequest> filter = null)
        {
            var value = new List<T>();
            // Example with limit 250: the requests use offset 0, 100 and 200 with limit 100, 100
            // and 50, and the loop stops when the count reaches 250. If the second page has only
            // 70 items, the loop stops there with 170. A limit of 0 or less makes no request and
            // returns an empty list.
            while (value.Count < limit)
            {
                int take = Math.Min(page_size, limit - value.Count);
                var request = NewRequest(resource, Method.GET);
                // The offset is the number of items already gathered, so each request continues
                // where the previous page ended.
                request.AddQueryParameter("offset", value.Count.ToString());
                request.AddQueryParameter("limit", take.ToString());
                // The filter adds its query parameters to every page request, after offset and
                // limit.
                filter?.Invoke(request);
                // A null answer counts as an empty page, which is shorter than take and so ends
                // the loop.
                var page = Execute<List<T>>(request) ?? new List<T>();
                value.AddRange(page);
                if (page.Count < take)
                    break;
            }
            return value;
        }

        /// <summary>
        /// The API field that holds the broker's symbol (Context.product_id_field).
        /// </summary>
        private string IdFieldName
        {
            get
            {
                // Any value other than EAN and catalog_number falls through to the symbol field.
                switch (context.product_id_field)
                {
                    case Context.ProductIdField.EAN: return "ean";
                    case Context.ProductIdField.catalog_number: return "catalog_number";
                    default: return "symbol";
                }
            }
        }

        private string IdFieldOf(string symbol, string ean, string catalog_number)
        {
            // Returns one of the three values by the configured field; for example, with EAN
            // configured it returns ean whatever symbol holds.
            return IdFieldName == "ean" ? ean : IdFieldName == "catalog_number" ? catalog_number : symbol;
        }

        /// <summary>
        /// Every product and variant whose configured id field equals symbol. A blank symbol
        /// matches nothing.
        /// </summary>
        public List<ProductOrVariant> ResolveProductSymbol(string symbol)
        {
            var value = new List<ProductOrVariant>();
            if (string.IsNullOrWhiteSpace(symbol))
                return value;

            // Reads the whole product list, page by page, on every call; nothing is cached between
            // calls.
            foreach (var product in GetProductsList())
            {
                // The comparison is ordinal and case-sensitive. A product and several of its
                // variants, or several products, can all match.
                if (IdFieldOf(product.symbol, product.ean, product.catalog_number) == symbol)
                    value.Add(new ProductOrVariant { type = ProductOrVariant.Type.product, id = product.id, parent_id = product.id });
                // A null variants list is treated as empty.
                foreach (var variant in product.variants ?? new List<REST.Types.Products.GetResult.Variant>())
                {
                    if (IdFieldOf(variant.symbol, variant.ean, variant.catalog_number) == symbol)
                        value.Add(new ProductOrVariant { type = ProductOrVariant.Type.variant, id = variant.id, parent_id = product.id });
                }
            }
            return value;
        }

        /// <summary>
        /// Creates the product with all its fields (and images, when it has any); returns its id.
        /// </summary>
        public long CreateProduct(Product product)
        {
            // Fixed flags for creation; ProductBody includes each field whose flag is on.
            var mode = new ProductUpdateMode(true, true, true, true, true, true, true, false, true, false, true, true, true);
            var body = ProductBody(product, mode);
            // The broker symbol goes into the configured id field so ResolveProductSymbol can find
            // the product. With EAN configured, this overwrites any ean that ProductBody set.
            body[IdFieldName] = product.symbol;
            // Reads id from the JSON object that the POST returns.
            long id = Execute<JObject>(NewRequest("products", Method.POST, body))["id"].Value<long>();
            // Images go in a second request that adds rather than replaces, and only when there
            // are URLs or files. If that request throws, the product has already been created.
            if (product.image_urls?.Any() == true || product.images?.Any() == true)
                UploadProductImages(product, id, false);
            return id;
        }

        private Dictionary<string, object> ProductBody(Product product, ProductUpdateMode mode)
        {
            var body = new Dictionary<string, object>();
            if (mode.update_name) body["title"] = product.name;
            if (mode.update_price)
            {
                // Gross price and VAT rate are sent together, both taken from product.Price.
                body["price"] = product.Price.price_gross;
                body["vat"] = product.Price.vat_rate;
            }
            if (mode.update_quantity) body["quantity"] = product.quantity;
            if (mode.update_weight) body["weight"] = product.weight;
            // status is 1 for an enabled product and 0 otherwise.
            if (mode.update_status) body["status"] = product.enabled ? 1 : 0;
            if (mode.update_ean) body["ean"] = product.ean;
            if (mode.update_manufacturer) body["manufacturer"] = product.manufacturer;
            // The first category is the main one, as FetchProduct reads it back.
            if (mode.update_categories && product.categories?.Any() == true)
            {
                // Each category id becomes an object: categories 5 and 9 give [{id:5},{id:9}] and
                // category_id 5. A null or empty list leaves both keys out even when the flag is
                // on.
                body["categories"] = product.categories.Select(c => new { id = c }).ToList();
                body["category_id"] = product.categories[0];
            }
            // Descriptions go in as datacell entries named by the context; the key is left out
            // when neither description flag is on.
            var description = new List<object>();
            if (mode.update_desc)
                description.Add(new { datacell_name = context.datacell_description, content = product.description });
            if (mode.update_short_desc)
                description.Add(new { datacell_name = context.datacell_description_short, content = product.short_description });
            if (description.Any())
                body["description"] = description;
            return body;
        }

        public void UpdateProduct(Product product, long id, ProductUpdateMode mode)
        {
            var body = ProductBody(product, mode);
            // With every flag off the body is empty and no request is sent.
            if (body.Any())
                Execute<JToken>(NewRequest($"products/{id}", Method.PUT, body));
        }

        /// <summary>
        /// Sends the image URLs and image files of the product; with replace the list takes the
        /// place of the product's images (PUT), otherwise it is added to them (POST).
        /// </summary>
        public void UploadProductImages(Product product, long id, bool replace)
        {
            // URLs come first, then files encoded as base64, each as its own object: one URL and
            // one file give [{url},{data}]. Null lists count as empty.
            var images = (product.image_urls ?? new List<string>()).Select(url => (object)new { url })
                .Concat((product.images ?? new List<byte[]>()).Select(data => (object)new { data = Convert.ToBase64String(data) }))
                .ToList();
            Execute<JToken>(NewRequest($"products/{id}/images", replace ? Method.PUT : Method.POST, images));
        }

        /// <summary>
        /// A variant has its own price, stock and EAN; the other fields belong to its product.
        /// </summary>
        public void UpdateVariant(Product product, long id, long parentId, ProductUpdateMode mode)
        {
            // product_id is sent on every update, so a body with only this key means no flag chose
            // a field.
            var body = new Dictionary<string, object> { { "product_id", parentId } };
            // Only the price, quantity and EAN flags are read here; the other flags in mode have
            // no effect on a variant.
            if (mode.update_price) body["price"] = product.Price.price_gross;
            if (mode.update_quantity) body["quantity"] = product.quantity;
            if (mode.update_ean) body["ean"] = product.ean;
            // A count above 1 means at least one field besides product_id; otherwise no request is
            // made.
            if (body.Count > 1)
                Execute<JToken>(NewRequest($"variants/{id}", Method.PUT, body));
        }

        public List<REST.Types.Categories.GetResult> GetCategories()
        {
            // Read in one request, without paging.
            return Execute<List<REST.Types.Categories.GetResult>>(NewRequest("categories", Method.GET));
        }

        public GetCustomerGroupsCommandResult GetAdditionalPriceFields()
        {
            // Each field's integer id becomes a string id in an IdNamePair inside the result's
            // CustomerGroups list.
            var fields = Execute<List<REST.Types.PriceFields.GetResult>>(NewRequest("additional_price_fields", Method.GET));
            var value = new GetCustomerGroupsCommandResult();
            value.CustomerGroups.AddRange(fields.Select(f => new IdNamePair(f.id.ToString(), f.name)));
            return value;
        }

        /// <summary>
        /// Orders dated from dateFrom to dateTo, at most limit in all. statusIds null means every
        /// status; otherwise each status is read in turn.
        /// </summary>
        public List<REST.Types.Orders.GetResult> GetOrdersList(IEnumerable<int> statusIds, int limit, DateTime dateTo, DateTime dateFrom)
        {
            var value = new List<REST.Types.Orders.GetResult>();
            // A null statusIds gives a single pass with no status filter; otherwise there is one
            // GetAll per status, each starting at offset 0.
            foreach (int? status_id in statusIds?.Select(s => (int?)s) ?? new int?[] { null })
            {
                // Each pass asks only for what is left of limit. With limit 150 and two statuses,
                // if the first pass returns 100 the second reads at most 50. Once the limit is
                // reached, later passes get 0 and send no request.
                value.AddRange(GetAll<REST.Types.Orders.GetResult>("orders", limit - value.Count, request =>
                {
                    if (status_id != null)
                        request.AddQueryParameter("status_id", status_id.ToString());
                    // Both bounds are sent as given, with no time zone conversion, in date_format
                    // and the invariant culture.
                    request.AddQueryParameter("date_from", dateFrom.ToString(date_format, CultureInfo.InvariantCulture));
                    request.AddQueryParameter("date_to", dateTo.ToString(date_format, CultureInfo.InvariantCulture));
                }));
            }
            return value;
        }

        public REST.Types.Orders.GetResult GetOrder(long id)
        {
            return Execute<REST.Types.Orders.GetResult>(NewRequest($"orders/{id}", Method.GET));
        }

        public List<REST.Types.Statuses.GetResult> GetOrderStatuses()
        {
            return Execute<List<REST.Types.Statuses.GetResult>>(NewRequest("statuses", Method.GET));
        }

        public REST.Types.Products.GetResult GetProduct(long id)
        {
            return Execute<REST.Types.Products.GetResult>(NewRequest($"products/{id}", Method.GET));
        }

        public List<REST.Types.Products.GetResult.Image> GetProductImages(long id)
        {
            return Execute<List<REST.Types.Products.GetResult.Image>>(NewRequest($"products/{id}/images", Method.GET));
        }

        public List<REST.Types.Variants.GetResult> GetProductsVariants()
        {
            // Every variant, paged, with no limit.
            return GetAll<REST.Types.Variants.GetResult>("variants");
        }

        public List<REST.Types.Products.ListItem> GetProductsList()
        {
            // Every product, paged, with no limit; ResolveProductSymbol scans this list.
            return GetAll<REST.Types.Products.ListItem>("products");
        }

        public List<REST.Types.Suppliers.GetResult> GetSuppliers()
        {
            return Execute<List<REST.Types.Suppliers.GetResult>>(NewRequest("suppliers", Method.GET));
        }

        public List<REST.Types.Storages.GetResult> GetStorages()
        {
            return Execute<List<REST.Types.Storages.GetResult>>(NewRequest("storages", Method.GET));
        }

        /// <summary>
        /// Adds the document number to the order's notes (comment), where the connector keeps its marker.
        /// </summary>
        public void SetOrderDocumentNumber(long orderId, string notes1)
        {
            // The order is read first and its whole comment is sent back. An empty comment becomes
            // notes1 alone; otherwise notes1 is added on a new line, so calling this twice adds
            // the number twice.
            string comment = GetOrder(orderId).comment;
            Execute<JToken>(NewRequest($"orders/{orderId}", Method.PUT, new { comment = string.IsNullOrEmpty(comment) ? notes1 : comment + "\n" + notes1 }));
        }

        public void SetOrderStatus(long orderId, int statusId)
        {
            // Only the status field is sent.
            Execute<JToken>(NewRequest($"orders/{orderId}", Method.PUT, new { status = statusId }));
        }

        public void UploadDocument(REST.Types.Invoices.PostRequest request)
        {
            Execute<JToken>(NewRequest("documents", Method.POST, request));
        }

        /// <summary>
        /// Stores the invoice PDF (base64) in the order's additional field pdf_field_id.
        /// </summary>
        public void UploadInvoice(OrderInvoice invoice)
        {
            // The field id comes from the context; the PDF bytes are sent base64 in field_value.
            Execute<JToken>(NewRequest($"orders/{invoice.order_id}/additional_fields/{context.pdf_field_id}", Method.PUT,
                new { field_value = Convert.ToBase64String(invoice.pdfInvoce) }));
        }

        /// <summary>
        /// Creates the order in the shape GetOrder reads: product and other lines go to carts,
        /// the shipping line to shipment. Returns the new order id.
        /// </summary>
        public long UploadOrder(Order order)
        {
            // Lines that are not shipping go to carts, each keyed by the configured id field. Only
            // the first shipping line is sent as shipment; with no shipping line, shipment is
            // null. invoice is 1 or 0.
            var body = new
            {
                email = order.CustomerPayment?.email,
                comment = order.notes,
                total = order.total,
                invoice = order.want_invoice ? 1 : 0,
                payment = new { name = order.payment_method, currency = order.currency },
                bill_address = AddressBody(order.CustomerPayment),
                shipment_address = AddressBody(order.CustomerShipping),
                carts = order.Positions.Where(p => p.type != OrderPosition.PositionType.shipping).Select(p => new Dictionary<string, object>
                {
                    { IdFieldName, p.symbol }, { "name", p.name }, { "quantity", p.quantity },
                    { "price", p.Price.price_gross }, { "tax_rate", p.Price.vat_rate }, { "additional_information", p.notes }
                }).ToList(),
                shipment = order.Positions.Where(p => p.type == OrderPosition.PositionType.shipping)
                    .Select(p => new { name = p.name, total = p.Price.price_gross }).FirstOrDefault(),
            };
            // Returns the id from the created order's JSON.
            return Execute<JObject>(NewRequest("orders", Method.POST, body))["id"].Value<long>();
        }

        private static object AddressBody(Customer customer)
        {
            // A missing customer leaves that address null in the order body.
            if (customer == null)
                return null;
            // Maps first and last name, company name, VAT id, phone and address lines, and sends
            // the country as an object holding its ISO code.
            return new
            {
                name = customer.first_name,
                surname = customer.last_name,
                company_name = customer.name,
                company_nip = customer.vat_id,
                phone = customer.phone,
                postcode = customer.postcode,
                city = customer.city,
                street = customer.address,
                country = new { code = customer.country_iso_code },
            };
        }
    }
}
