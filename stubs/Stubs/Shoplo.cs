// Stands in for the Shoplo REST API the Shoplo connector calls (ShoploClient, setting ShoploApiUrl): /services/... signed
// with OAuth 1.0a (HMAC-SHA1, Authorization header), bodies of POST/PUT as form fields (order[notes]=...,
// product[variants][0][sku]=...), answers as JSON; amounts in hundredths.
// Data in DIR/shoplo/: credentials.json (entries of consumer_key, consumer_secret, token, token_secret: a request whose
// key and token are not there together, or whose signature differs from the one computed here with the two secrets, gets
// 401), order_statuses.json, payments.json, categories.json, orders.json and products.json (products with their variants).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Shoplo : IStubService
    {
        readonly Collections data;

        public Shoplo(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var request = context.Request;
            var query = Collections.Form(request.Url.Query.TrimStart('?'));
            var body = request.HttpMethod == "GET" ? new List<KeyValuePair<string, string>>() : Collections.Form(Collections.Body(context));
            if (!Signed(request, query.Concat(body)))
            {
                Collections.Json(context, new JObject { ["error"] = "Invalid OAuth signature or token" }, 401);
                return;
            }
            var parts = path.Trim('/').Split('/');
            var fields = Unflatten(body);
            JObject answer = null;
            string error = "Not found";
            int status = 404;
            if (parts[0] == "services" && parts.Length == 2 && request.HttpMethod == "GET")
                answer = List(parts[1], query);
            else if (parts[0] == "services" && parts.Length == 3 && parts[1] == "orders")
                answer = Order(parts[2], fields["order"] as JObject, out error, out status);
            else if (parts[0] == "services" && parts.Length == 2 && parts[1] == "products" && fields["product"] is JObject)
                answer = new JObject { ["products"] = Create((JObject)fields["product"]) };
            else if (parts[0] == "services" && parts.Length == 3 && parts[1] == "products")
                answer = Product(parts[2], fields["product"] as JObject);
            else if (parts[0] == "services" && parts.Length == 5 && parts[1] == "products" && parts[3] == "variants")
                answer = Variant(parts[2], parts[4], fields["variant"] as JObject);
            if (answer != null)
                Collections.Json(context, answer);
            else
                Collections.Json(context, new JObject { ["error"] = error }, status);
        }

        // GET services/<name>?limit=&page= (pages from 1): {<key>: [...]}, the collection <key>.json
        JObject List(string name, List<KeyValuePair<string, string>> query)
        {
            var keys = new Dictionary<string, string> { { "statuses", "order_statuses" }, { "payment", "payments" }, { "categories", "categories" }, { "orders", "orders" }, { "products", "products" } };
            if (!keys.ContainsKey(name))
                return null;
            int limit, page;
            int.TryParse(Value(query, "limit"), out limit);
            int.TryParse(Value(query, "page"), out page);
            return new JObject { [keys[name]] = new JArray(data.List(keys[name], null, limit * Math.Max(page - 1, 0), limit)) };
        }

        // GET services/orders/{id}: {order: ...}; PUT sets the order[...] fields sent, a status only when the shop has it.
        JObject Order(string id, JObject fields, out string error, out int status)
        {
            error = "Not found";
            status = 404;
            var order = data.Get("orders", id);
            if (order != null && fields?["order_status"] != null && data.Get("order_statuses", (string)fields["order_status"]) == null)
            {
                error = "Unknown order status " + fields["order_status"];
                status = 422;
                return null;
            }
            if (order != null && fields != null)
                order = data.Update("orders", id, fields);
            return order == null ? null : new JObject { ["order"] = order };
        }

        // POST services/products: the product with new ids for it and its variants; {products: ...}
        JObject Create(JObject product)
        {
            var variants = product["variants"] as JArray ?? new JArray();
            product.Remove("variants");
            var created = data.Insert("products", product);
            var next = data.List("products").SelectMany(p => p["variants"] as JArray ?? new JArray()).Select(v => (long?)v["id"] ?? 0).DefaultIfEmpty().Max();
            foreach (JObject variant in variants)
            {
                variant["id"] = ++next;
                variant["product_id"] = created["id"];
            }
            created["variants"] = variants;
            return created;
        }

        // GET / PUT services/products/{id}: {products: ...}
        JObject Product(string id, JObject fields)
        {
            var product = fields != null ? data.Update("products", id, fields) : data.Get("products", id);
            return product == null ? null : new JObject { ["products"] = product };
        }

        // PUT services/products/{id}/variants/{id}: {variant: ...}
        JObject Variant(string productId, string variantId, JObject fields)
        {
            var variant = (data.Get("products", productId)?["variants"] as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(v => (string)v["id"] == variantId);
            if (variant == null || fields == null)
                return null;
            variant.Merge(fields);
            return new JObject { ["variant"] = variant };
        }

        // The OAuth 1.0a check: the header's consumer key and token must be a pair in credentials.json, and its
        // signature the HMAC-SHA1 (key: consumer secret & token secret) of METHOD&URL&the sorted parameters.
        bool Signed(HttpListenerRequest request, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var header = request.Headers["Authorization"] ?? "";
            if (!header.StartsWith("OAuth "))
                return false;
            var oauth = header.Substring(6).Split(',').Select(p => p.Trim().Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1].Trim('"')));
            string key, token, signature;
            oauth.TryGetValue("oauth_consumer_key", out key);
            oauth.TryGetValue("oauth_token", out token);
            oauth.TryGetValue("oauth_signature", out signature);
            var credentials = data.List("credentials", new Dictionary<string, string> { { "consumer_key", key ?? "" }, { "token", token ?? "" } }).FirstOrDefault();
            if (credentials == null || signature == null || Value(oauth, "oauth_signature_method") != "HMAC-SHA1")
                return false;
            var all = parameters.Concat(oauth.Where(p => p.Key.StartsWith("oauth_") && p.Key != "oauth_signature"))
                .Select(p => new[] { Encode(p.Key), Encode(p.Value) }).OrderBy(p => p[0], StringComparer.Ordinal).ThenBy(p => p[1], StringComparer.Ordinal).Select(p => p[0] + "=" + p[1]);
            var url = request.Url.GetLeftPart(UriPartial.Path);
            var text = request.HttpMethod + "&" + Encode(url) + "&" + Encode(String.Join("&", all));
            var secret = Encode((string)credentials["consumer_secret"]) + "&" + Encode((string)credentials["token_secret"]);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(secret)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(text))) == signature;
        }

        // RFC 3986 percent-encoding, as OAuth 1.0a signs.
        static string Encode(string text)
        {
            return String.Concat(Encoding.UTF8.GetBytes(text ?? "").Select(b => (b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') || "-._~".IndexOf((char)b) >= 0 ? ((char)b).ToString() : "%" + b.ToString("X2")));
        }

        static string Value(IEnumerable<KeyValuePair<string, string>> fields, string name)
        {
            return fields.Where(f => f.Key == name).Select(f => f.Value).LastOrDefault();
        }

        // Form fields back into objects: product[variants][0][sku]=A gives {product: {variants: [{sku: "A"}]}}.
        static JObject Unflatten(IEnumerable<KeyValuePair<string, string>> fields)
        {
            var root = new JObject();
            foreach (var field in fields)
            {
                var names = field.Key.Replace("]", "").Split('[');
                var item = root;
                foreach (var name in names.Take(names.Length - 1))
                    item = (JObject)(item[name] ?? (item[name] = new JObject()));
                item[names.Last()] = field.Value;
            }
            return (JObject)Arrays(root);
        }

        // Objects keyed 0, 1, ... become arrays.
        static JToken Arrays(JToken token)
        {
            var o = token as JObject;
            if (o == null)
                return token;
            foreach (var p in o.Properties().ToList())
                p.Value = Arrays(p.Value);
            int i;
            return o.Count > 0 && o.Properties().All(p => int.TryParse(p.Name, out i)) ? (JToken)new JArray(o.Properties().OrderBy(p => int.Parse(p.Name)).Select(p => p.Value)) : o;
        }
    }
}
