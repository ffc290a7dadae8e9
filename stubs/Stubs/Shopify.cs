// Stands in for a Shopify shop's Admin REST API (the Shopify connector, settings ShopifyShopUrl, ShopifyApiKey,
// ShopifyPassword): {ShopifyShopUrl}/admin/api/<version>/..., HTTP Basic with the
// api_key and password of an entry of auth.json in its data folder (anything else gets 401 and the API's "errors" answer).
// Orders, products (each with its variants), locations and inventory levels are the arrays of orders.json,
// products.json, locations.json and inventory_levels.json there, kept in memory. Lists page by a cursor: an answer
// with more items sends Link: <...?page_info=X&limit=N>; rel="next". A variant's inventory item is its
// inventory_item_id with its sku; its inventory_quantity is the sum of its item's levels, once it has any.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Shopify : IStubService
    {
        readonly Collections data;

        public Shopify(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var header = context.Request.Headers["Authorization"] ?? "";
            var login = (header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) : "").Split(new[] { ':' }, 2);
            if (login.Length < 2 || !data.List("auth", new Dictionary<string, string> { { "api_key", login[0] }, { "password", login[1] } }).Any())
            {
                Collections.Json(context, new { errors = "[API] Invalid API key or access token (unrecognized login or wrong password)" }, 401);
                return;
            }
            var match = Regex.Match(path, @"^admin/api/[^/]+/(\w+)(?:/(\w+))?\.json$");
            var method = context.Request.HttpMethod;
            var body = method == "GET" ? null : JObject.Parse(Collections.Body(context));
            lock (data)
            {
                var answer = match.Success ? Answer(context, match.Groups[1].Value, match.Groups[2].Value, method, body) : null;
                if (answer == null)
                    Collections.Json(context, new { errors = "Not Found" }, 404);
                else if (answer["errors"] != null)
                    Collections.Json(context, answer, 422);
                else
                    Collections.Json(context, answer);
            }
        }

        JObject Answer(HttpListenerContext context, string resource, string id, string method, JObject body)
        {
            var query = context.Request.QueryString;
            if (resource == "orders" && id == "" && method == "GET")
                return Page(context, "orders", data["orders"].Where(o => OrderMatches(o, query)));
            if (resource == "orders" && method == "GET")
                return Wrap("order", data.Get("orders", id));
            if (resource == "products" && id == "" && method == "GET")
                return Page(context, "products", data["products"].Select(Product));
            if (resource == "products" && id == "" && method == "POST")
                return Wrap("product", Create((JObject)body["product"]));
            if (resource == "products" && method == "GET")
                return Wrap("product", Product(data.Get("products", id)));
            if (resource == "variants")
            {
                var variant = Variants().FirstOrDefault(v => (string)v["id"] == id);
                if (variant != null && method == "PUT")
                    variant.Merge(body["variant"], new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge });
                return Wrap("variant", Variant(variant));
            }
            if (resource == "inventory_items" && method == "GET")
            {
                var ids = (query["ids"] ?? "").Split(',');
                return new JObject { ["inventory_items"] = new JArray(Variants().Where(v => ids.Contains((string)v["inventory_item_id"]))
                    .Select(v => new JObject { ["id"] = v["inventory_item_id"], ["sku"] = v["sku"] })) };
            }
            if (resource == "locations" && method == "GET")
                return new JObject { ["locations"] = new JArray(data["locations"]) };
            if (resource == "inventory_levels" && id == "set" && method == "POST")
                return SetLevel(body);
            return null;
        }

        // The open/closed/cancelled status (open when not given), financial_status and fulfillment_status filters.
        static bool OrderMatches(JObject order, System.Collections.Specialized.NameValueCollection query)
        {
            var state = (string)order["cancelled_at"] != null ? "cancelled" : (string)order["closed_at"] != null ? "closed" : "open";
            var status = query["status"] ?? "open";
            var financial = query["financial_status"] ?? "any";
            var fulfillment = (string)order["fulfillment_status"];
            var wanted = query["fulfillment_status"] ?? "any";
            return (status == "any" || status == state)
                && (financial == "any" || financial == (string)order["financial_status"])
                && (wanted == "any" || wanted == (fulfillment ?? "unshipped") || (wanted == "shipped" && fulfillment == "fulfilled")
                    || (wanted == "unfulfilled" && (fulfillment == null || fulfillment == "partial")));
        }

        // One page of items (limit, default 50, at most 250) from the cursor's offset, cut to the asked fields; when more
        // follow, the Link header carries the same query with the next page's cursor.
        static JObject Page(HttpListenerContext context, string name, IEnumerable<JObject> matching)
        {
            var query = context.Request.QueryString;
            var offset = query["page_info"] == null ? 0 : int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(query["page_info"])));
            var limit = Math.Min(int.Parse(query["limit"] ?? "50"), 250);
            var all = matching.ToList();
            var fields = query["fields"]?.Split(',');
            var items = all.Skip(offset).Take(limit).Select(i => fields == null ? i : new JObject(i.Properties().Where(p => fields.Contains(p.Name))));
            if (offset + limit < all.Count)
            {
                var cursor = Convert.ToBase64String(Encoding.UTF8.GetBytes((offset + limit).ToString()));
                var next = query.AllKeys.Where(k => k != "page_info").Select(k => k + "=" + Uri.EscapeDataString(query[k])).Concat(new[] { "page_info=" + Uri.EscapeDataString(cursor) });
                context.Response.AddHeader("Link", "<" + context.Request.Url.GetLeftPart(UriPartial.Path) + "?" + string.Join("&", next) + ">; rel=\"next\"");
            }
            return new JObject { [name] = new JArray(items) };
        }

        IEnumerable<JObject> Variants()
        {
            return data["products"].SelectMany(p => (p["variants"] ?? new JArray()).Cast<JObject>());
        }

        // A product as the API shows it: its variants with their product id and stock.
        JObject Product(JObject product)
        {
            if (product == null)
                return null;
            var shown = (JObject)product.DeepClone();
            shown["variants"] = new JArray((product["variants"] ?? new JArray()).Cast<JObject>().Select(Variant));
            return shown;
        }

        JObject Variant(JObject variant)
        {
            if (variant == null)
                return null;
            var shown = (JObject)variant.DeepClone();
            shown["product_id"] = data["products"].First(p => p["variants"].Contains(variant))["id"];
            var levels = data["inventory_levels"].Where(l => (string)l["inventory_item_id"] == (string)variant["inventory_item_id"]).ToList();
            if (levels.Any())
                shown["inventory_quantity"] = levels.Sum(l => (int)l["available"]);
            return shown;
        }

        // A new product: every variant gets a new id and inventory item, and its quantity is stocked at the first active location.
        JObject Create(JObject product)
        {
            if (string.IsNullOrWhiteSpace((string)product?["title"]))
                return new JObject { ["errors"] = new JObject { ["title"] = new JArray("can't be blank") } };
            var added = data.Insert("products", product);
            added["handle"] = Regex.Replace(((string)added["title"]).ToLowerInvariant(), @"\W+", "-").Trim('-');
            long variantId = Variants().Max(v => (long?)v["id"]) ?? 0, itemId = Variants().Max(v => (long?)v["inventory_item_id"]) ?? 0;
            var location = data["locations"].FirstOrDefault(l => (bool)l["active"]);
            foreach (JObject variant in added["variants"] ?? new JArray())
            {
                variant["id"] = ++variantId;
                variant["inventory_item_id"] = ++itemId;
                if (location != null)
                    data["inventory_levels"].Add(new JObject { ["inventory_item_id"] = itemId, ["location_id"] = location["id"], ["available"] = variant["inventory_quantity"] ?? 0 });
            }
            var images = (added["images"] ?? new JArray()).Select((image, i) => new JObject { ["src"] = "/products/" + added["id"] + "/images/" + (i + 1) });
            added["images"] = new JArray(images);
            return Product(added);
        }

        // Sets the available quantity of an existing inventory item at an existing location.
        JObject SetLevel(JObject body)
        {
            if (!Variants().Any(v => (string)v["inventory_item_id"] == (string)body["inventory_item_id"]) || data.Get("locations", body["location_id"]) == null)
                return new JObject { ["errors"] = new JArray("Inventory item or location not found") };
            var level = data["inventory_levels"].FirstOrDefault(l => (string)l["inventory_item_id"] == (string)body["inventory_item_id"] && (string)l["location_id"] == (string)body["location_id"]);
            if (level == null)
                data["inventory_levels"].Add(level = new JObject { ["inventory_item_id"] = body["inventory_item_id"], ["location_id"] = body["location_id"] });
            level["available"] = (int)(decimal)body["available"];
            return new JObject { ["inventory_level"] = level };
        }

        static JObject Wrap(string name, JObject item)
        {
            return item == null ? null : new JObject { [name] = item };
        }
    }
}
