using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using ShoploClient.ShoploRESTClient.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ShoploClient.ShoploRESTClient
{
    /// <summary>
    /// Shoplo REST API (/services/...), signed with OAuth 1.0a. Bodies are sent as form fields
    /// (product[title]=...), answers are JSON.
    /// </summary>
    public class ShoploRESTClient : IDisposable
    {
        /// <summary>
        /// Start of the order-notes line that marks an order as imported; the rest of the line is
        /// the document number (notes1).
        /// </summary>
        public static string order_notes_prefix = "#ERP:";

        const int page_size = 100;

        static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

        Context context;
        RestClient rest;
        /// <summary>
        /// SKU -> (product id, variant id), read once from the product list; cleared when a
        /// product is created.
        /// </summary>
        Dictionary<string, Tuple<int, long>> sku_cache = null;

        public ShoploRESTClient(Context context)
        {
            this.context = context;
            rest = new RestClient(context.api_url);
        }

        public void Dispose()
        {
        }

        #region Zapytania

        /// <summary>
        /// Sends the request; returns the JSON answer, or null for 404 when allowed.
        /// </summary>
        JObject Execute(Method method, string resource, IEnumerable<KeyValuePair<string, string>> fields = null, bool null_if_missing = false)
        {
            var request = new RestRequest(resource, method);
            foreach (var field in fields ?? new KeyValuePair<string, string>[0])
                request.AddParameter(field.Key, field.Value);
            request.AddHeader("Authorization", OAuthHeader(method, rest.BuildUri(request), fields ?? new KeyValuePair<string, string>[0]));
            var response = rest.Execute(request);
            if (null_if_missing && response.StatusCode == HttpStatusCode.NotFound) return null;
            if (!response.IsSuccessful)
                throw new Exception(String.Format("Shoplo {0} {1}: {2} {3}", method, resource, (int)response.StatusCode, response.ErrorMessage ?? response.Content));
            return JObject.Parse(response.Content);
        }

        /// <summary>
        /// OAuth 1.0a header signed with HMAC-SHA1 over the method, the address and the sorted parameters, all
        /// percent-encoded from UTF-8 (RFC 5849 3.4-3.6; RestSharp's own signer encodes only one byte of a character).
        /// </summary>
        string OAuthHeader(Method method, Uri url, IEnumerable<KeyValuePair<string, string>> fields)
        {
            var oauth = new Dictionary<string, string>
            {
                ["oauth_consumer_key"] = context.consumer_key,
                ["oauth_nonce"] = Guid.NewGuid().ToString("N"),
                ["oauth_signature_method"] = "HMAC-SHA1",
                ["oauth_timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(),
                ["oauth_token"] = context.oauth_token,
                ["oauth_version"] = "1.0"
            };
            var parameters = fields.Concat(oauth).Select(p => new[] { Uri.EscapeDataString(p.Key), Uri.EscapeDataString(p.Value ?? "") })
                .OrderBy(p => p[0], StringComparer.Ordinal).ThenBy(p => p[1], StringComparer.Ordinal).Select(p => p[0] + "=" + p[1]);
            var text = method + "&" + Uri.EscapeDataString(url.GetLeftPart(UriPartial.Path)) + "&" + Uri.EscapeDataString(String.Join("&", parameters));
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Uri.EscapeDataString(context.consumer_secret ?? "") + "&" + Uri.EscapeDataString(context.oauth_token_secret ?? ""))))
                oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(text)));
            return "OAuth " + String.Join(",", oauth.Select(p => p.Key + "=\"" + Uri.EscapeDataString(p.Value ?? "") + "\""));
        }

        /// <summary>
        /// Flattens an object into form fields: {product:{variants:[{sku:"A"}]}} gives
        /// product[variants][0][sku]=A. Null values are left out.
        /// </summary>
        static IEnumerable<KeyValuePair<string, string>> Form(string prefix, JToken token)
        {
            if (token is JObject o)
                return o.Properties().SelectMany(p => Form(prefix == null ? p.Name : prefix + "[" + p.Name + "]", p.Value));
            if (token is JArray a)
                return a.SelectMany((t, i) => Form(prefix + "[" + i + "]", t));
            if (token.Type == JTokenType.Null) return new KeyValuePair<string, string>[0];
            return new[] { new KeyValuePair<string, string>(prefix, Convert.ToString(((JValue)token).Value, System.Globalization.CultureInfo.InvariantCulture)) };
        }

        static IEnumerable<KeyValuePair<string, string>> Form(string root, object data)
        {
            return Form(root, JToken.FromObject(data, json));
        }

        /// <summary>
        /// Reads every page of a list (limit/page, from 1) until a short page or until the filter
        /// has let through limit entries.
        /// </summary>
        IEnumerable<T> GetPaged<T>(string resource, string key, int limit = int.MaxValue, Func<T, bool> filter = null)
        {
            var result = new List<T>();
            for (int page = 1; result.Count < limit; page++)
            {
                var items = Execute(Method.GET, resource, Form(null, new { limit = page_size, page }))[key]?.ToObject<List<T>>(json) ?? new List<T>();
                result.AddRange(items.Where(filter ?? (i => true)));
                if (items.Count < page_size) break;
            }
            return result.Take(limit);
        }

        #endregion

        #region Słowniki

        public IEnumerable<NamedItem> GetOrderStatusesList()
        {
            return Execute(Method.GET, "services/statuses")["order_statuses"].ToObject<List<NamedItem>>(json);
        }

        public IEnumerable<NamedItem> GetPaymentMethodsList()
        {
            return Execute(Method.GET, "services/payment")["payments"].ToObject<List<NamedItem>>(json);
        }

        public IEnumerable<Category> GetCategories()
        {
            return Execute(Method.GET, "services/categories")["categories"].ToObject<List<Category>>(json);
        }

        #endregion

        #region Zamówienia

        /// <summary>
        /// Up to limit orders whose status is one of statuses (null: every status).
        /// </summary>
        public IEnumerable<GetOrderByIdResult.Order> GetOrdersList(IEnumerable<int> statuses, int limit)
        {
            var wanted = statuses?.ToList();
            return GetPaged<GetOrderByIdResult.Order>("services/orders", "orders", limit, o => wanted == null || wanted.Contains(o.order_status));
        }

        /// <summary>
        /// One order, or null when the shop has none with this id. An empty billing address is
        /// returned as null.
        /// </summary>
        public GetOrderByIdResult GetOrderById(long id)
        {
            var result = Execute(Method.GET, "services/orders/" + id, null, true)?.ToObject<GetOrderByIdResult>(json);
            if (result?.order?.billing_address?.IsEmpty() == true) result.order.billing_address = null;
            return result;
        }

        /// <summary>
        /// Splits notes into lines: the line starting with order_notes_prefix gives document (the
        /// text after the prefix), the other lines are returned joined with sep.
        /// </summary>
        public static string ParseOrderListItemNotes(string notes, string sep, out string document)
        {
            document = String.Empty;
            var lines = new List<string>();
            foreach (var line in (notes ?? String.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith(order_notes_prefix)) document = line.Substring(order_notes_prefix.Length).Trim();
                else lines.Add(line);
            }
            return String.Join(sep, lines);
        }

        public static string ParseOrderListItemNotes(string notes, string sep)
        {
            string document;
            return ParseOrderListItemNotes(notes, sep, out document);
        }

        /// <summary>
        /// With notes1, replaces the marker line in the order notes by prefix + notes1 (keeping the
        /// other lines); with status, sets the order status.
        /// </summary>
        public void MarkOrderAsImported(long order_id, string notes1, int? status = null)
        {
            var order = new Dictionary<string, object>();
            if (notes1 != null)
            {
                string document;
                var notes = ParseOrderListItemNotes(GetOrderById(order_id)?.order?.notes, "\r\n", out document);
                order["notes"] = (notes.Length > 0 ? notes + "\r\n" : "") + order_notes_prefix + notes1;
            }
            if (status.HasValue) order["order_status"] = status.Value;
            Execute(Method.PUT, "services/orders/" + order_id, Form("order", order));
        }

        #endregion

        #region Produkty

        public IEnumerable<GetProductByIdResult.Product> GetProductsList()
        {
            return GetPaged<GetProductByIdResult.Product>("services/products", "products");
        }

        public GetProductByIdResult.Product GetProductById(long id)
        {
            return Execute(Method.GET, "services/products/" + id, null, true)?.ToObject<GetProductByIdResult>(json)?.products;
        }

        /// <summary>
        /// Product id of the variant with this SKU; KeyNotFoundException when none has it.
        /// </summary>
        public int GetProductIdBySKU(string sku, out long variant_id)
        {
            if (sku_cache == null)
            {
                sku_cache = new Dictionary<string, Tuple<int, long>>();
                foreach (var product in GetProductsList())
                    foreach (var variant in product.variants ?? new GetVariantByIdResult.Variant[0])
                        if (!String.IsNullOrEmpty(variant.sku)) sku_cache[variant.sku] = Tuple.Create(product.id, variant.id);
            }
            Tuple<int, long> ids;
            if (!sku_cache.TryGetValue(sku, out ids)) throw new KeyNotFoundException(String.Format("Brak produktu o symbolu '{0}'", sku));
            variant_id = ids.Item2;
            return ids.Item1;
        }

        /// <summary>
        /// Creates the product with its variants; the property names of the first variant become
        /// the product's variant_properties. Returns the product id and the first variant's id.
        /// </summary>
        public int CreateProduct(CreateProductRequest request, out long variant_id)
        {
            var names = request.product.variants?.FirstOrDefault()?.property_names;
            if (names != null && names.Any(n => n != null))
                request.product.variant_properties = names.Select((n, i) => new GetProductByIdResult.VariantProperty { name = n, pos = i + 1 }).Where(p => p.name != null).ToArray();
            var created = Execute(Method.POST, "services/products", Form(null, request))["products"].ToObject<GetProductByIdResult.Product>(json);
            sku_cache = null;
            variant_id = created.variants?.FirstOrDefault()?.id ?? 0;
            return created.id;
        }

        /// <summary>
        /// Sends the product fields; returns how many were sent.
        /// </summary>
        public int UpdateProduct(int product_id, Dictionary<string, object> data)
        {
            Execute(Method.PUT, "services/products/" + product_id, Form("product", data));
            return data.Count;
        }

        /// <summary>
        /// Sends the variant fields; returns how many were sent. Visibility belongs to the product
        /// and goes there.
        /// </summary>
        public int UpdateVariant(int product_id, long variant_id, Dictionary<string, object> data)
        {
            object visibility;
            int count = 0;
            if (data.TryGetValue("visibility", out visibility) && data.Remove("visibility"))
                count = UpdateProduct(product_id, new Dictionary<string, object> { ["visibility"] = visibility });
            if (data.Any())
                Execute(Method.PUT, String.Format("services/products/{0}/variants/{1}", product_id, variant_id), Form("variant", data));
            return count + data.Count;
        }

        #endregion
    }
}
