// Stands in for a Shoper shop's REST API (the Broker's Shoper connector, client 005_ShoperRESTShoper; settings ShoperUrl,
// ShoperUser, ShoperPassword). Under webapi/rest/: POST auth with client_id and client_secret (a pair listed in
// clients.json of its data folder) gives a Bearer token that every other call must carry. Each resource is the
// collection <resource>.json: GET lists it with filters ({"field":{"IN":[...]}} or {"field":value}), page and limit as
// {count, pages, page, list}; GET, PUT and DELETE <resource>/<id> read, update and remove one item; POST
// <resource>/insert adds one and answers its new id; POST bulk runs up to 25 such calls. A product's main stock, code
// and EAN and its variants' stock ids are read from product-stocks (a new product's code must be free; without
// categories it is in its main category); categories-tree is built from the categories'
// parent_id; an order's additional fields are kept as a list of {field_id, value}. Under userdata/gfx/ it serves the
// product images (product-images items) from their base64 content.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Shoper : IStubService
    {
        // resource -> its id field
        static readonly Dictionary<string, string> Ids = new Dictionary<string, string>
        {
            { "orders", "order_id" }, { "order-products", "id" }, { "statuses", "status_id" }, { "currencies", "currency_id" },
            { "payments", "payment_id" }, { "shippings", "shipping_id" }, { "taxes", "tax_id" }, { "products", "product_id" },
            { "product-stocks", "stock_id" }, { "product-images", "gfx_id" }, { "categories", "category_id" },
            { "attribute-groups", "attribute_group_id" }, { "attributes", "attribute_id" }, { "languages", "lang_id" },
            { "additional-fields", "field_id" }, { "specialoffers", "promo_id" }, { "availabilities", "availability_id" },
            { "options", "option_id" }, { "producers", "producer_id" }, { "option-groups", "group_id" }, { "option-values", "ovalue_id" },
        };

        readonly Collections data;
        readonly HashSet<string> tokens = new HashSet<string>();

        public Shoper(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            if (path.StartsWith("userdata/gfx/"))
            {
                var image = data["product-images"].FirstOrDefault(i => (string)i["unic_name"] + "." + i["extension"] == path.Substring(13));
                if (image == null)
                    context.Response.StatusCode = 404;
                else
                    StubHost.Reply(context, "image/" + image["extension"], Convert.FromBase64String((string)image["content"]));
                return;
            }
            var body = Collections.Body(context);
            var header = context.Request.Headers["Authorization"] ?? "";
            Tuple<int, JToken> answer;
            lock (data)
            {
                if (path == "webapi/rest/auth")
                    answer = Login(Collections.Form(body).ToDictionary(p => p.Key, p => p.Value));
                else if (!path.StartsWith("webapi/rest/"))
                    answer = Fail(404, "not_found", "Nieznany adres");
                else if (!header.StartsWith("Bearer ") || !tokens.Contains(header.Substring(7)))
                    answer = Fail(401, "unauthorized_client", "Brak lub nieważny token dostępu");
                else
                    answer = Handle(context.Request.HttpMethod, path.Substring(12), context.Request.QueryString, body == "" ? null : JToken.Parse(body));
            }
            Collections.Json(context, answer.Item2, answer.Item1);
        }

        Tuple<int, JToken> Login(Dictionary<string, string> form)
        {
            string id, secret;
            form.TryGetValue("client_id", out id);
            form.TryGetValue("client_secret", out secret);
            if (!data.List("clients", new Dictionary<string, string> { { "client_id", id ?? "" }, { "client_secret", secret ?? "" } }).Any())
                return Fail(401, "invalid_client", "Nieprawidłowy login lub hasło");
            var token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return Ok(new JObject { ["access_token"] = token, ["expires_in"] = 2592000, ["token_type"] = "bearer" });
        }

        // One call: path is the resource path under webapi/rest/, e.g. "orders", "product-stocks/5", "products/insert".
        Tuple<int, JToken> Handle(string method, string path, NameValueCollection query, JToken body)
        {
            var parts = path.Trim('/').Split('/');
            string idField;
            if (parts[0] == "bulk" && method == "POST")
                return Bulk((JArray)body);
            if (parts[0] == "categories-tree" && method == "GET")
                return Ok(Tree(0));
            if (!Ids.TryGetValue(parts[0], out idField) || parts.Length > 2)
                return Fail(404, "not_found", "Nieznany zasób " + path);
            var name = parts[0];
            if (parts.Length == 1 && method == "GET")
                return Ok(Page(name, idField, query));
            if (parts.Length == 2 && parts[1] == "insert" && method == "POST")
                return Insert(name, idField, (JObject)body);
            var item = parts.Length == 2 ? data.Get(name, parts[1], idField) : null;
            if (item == null)
                return Fail(404, "object_not_found", String.Format("Obiekt {0} o ID {1} nie istnieje", name, parts.Length == 2 ? parts[1] : ""));
            switch (method)
            {
                case "GET":
                    return Ok(View(name, item));
                case "PUT":
                    Update(name, item, (JObject)body);
                    return Ok(true);
                case "DELETE":
                    data[name].Remove(item);
                    return Ok(true);
            }
            return Fail(405, "method_not_allowed", method);
        }

        JObject Page(string name, string idField, NameValueCollection query)
        {
            var filters = query["filters"] == null ? new JObject() : JObject.Parse(query["filters"]);
            var items = data[name].Select(i => View(name, i))
                .Where(i => filters.Properties().All(f => (f.Value is JObject && f.Value["IN"] != null ? f.Value["IN"] : new JArray(f.Value))
                    .Any(v => String.Equals(Collections.Text(v), Collections.Text(i.SelectToken(f.Name)), StringComparison.OrdinalIgnoreCase))))
                .OrderBy(i => (long?)i[idField] ?? 0).ToList();
            int limit, page;
            limit = Math.Min(Math.Max(int.TryParse(query["limit"], out limit) ? limit : 10, 1), 50);
            page = Math.Max(int.TryParse(query["page"], out page) ? page : 1, 1);
            return new JObject
            {
                ["count"] = items.Count,
                ["pages"] = (items.Count + limit - 1) / limit,
                ["page"] = page,
                ["list"] = new JArray(items.Skip((page - 1) * limit).Take(limit)),
            };
        }

        // A product as read: its main stock (the product's stock that is not extended), code and EAN from there, and the
        // stock ids of its variants as options.
        JObject View(string name, JObject item)
        {
            if (name != "products")
                return item;
            var view = (JObject)item.DeepClone();
            var stocks = data["product-stocks"].Where(s => Collections.Text(s["product_id"]) == Collections.Text(item["product_id"])).ToList();
            var main = stocks.FirstOrDefault(s => (int?)s["extended"] != 1);
            if (main != null)
            {
                view["stock"] = main.DeepClone();
                view["code"] = main["code"];
                view["ean"] = main["ean"];
            }
            view["options"] = new JArray(stocks.Where(s => s != main).Select(s => s["stock_id"]));
            return view;
        }

        Tuple<int, JToken> Insert(string name, string idField, JObject body)
        {
            Normalize(name, body);
            JObject stock = null;
            if (name == "products")
            {
                if (data["product-stocks"].Any(s => (string)s["code"] == (string)body["code"]))
                    return Fail(400, "validation_error", String.Format("Kod produktu '{0}' jest już zajęty", body["code"]));
                if (body["categories"] == null)
                    body["categories"] = new JArray(body["category_id"]);
                stock = (JObject)body["stock"] ?? new JObject();
                body.Remove("stock");
                stock["code"] = body["code"];
                stock["ean"] = body["ean"];
                stock["active"] = 1;
                stock["extended"] = 0;
                stock["options"] = new JObject();
            }
            if (name == "product-images")
            {
                using (var md5 = MD5.Create())
                    body["unic_name"] = BitConverter.ToString(md5.ComputeHash(Convert.FromBase64String((string)body["content"]))).Replace("-", "").ToLower();
                body["extension"] = "jpg";
            }
            var added = data.Insert(name, body, idField);
            if (stock != null)
            {
                stock["product_id"] = added[idField];
                data.Insert("product-stocks", stock, "stock_id");
            }
            return Ok(added[idField]);
        }

        // A PUT: a product's stock goes to its main stock, an order's additional fields {"<field_id>": value} replace
        // the order's entries with those ids; the other fields are set as sent.
        void Update(string name, JObject item, JObject body)
        {
            Normalize(name, body);
            var stock = body["stock"] as JObject;
            if (name == "products" && stock != null)
            {
                body.Remove("stock");
                data.Update("product-stocks", (long?)View(name, item)["stock"]?["stock_id"] ?? 0, stock, "stock_id");
            }
            var fields = body["additional_fields"] as JObject;
            if (name == "orders" && fields != null)
            {
                body.Remove("additional_fields");
                var kept = ((item["additional_fields"] as JArray) ?? new JArray()).Where(f => fields[Collections.Text(f["field_id"])] == null);
                item["additional_fields"] = new JArray(kept.Concat(fields.Properties().Select(f => new JObject { ["field_id"] = int.Parse(f.Name), ["value"] = f.Value })));
            }
            item.Merge(body, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
        }

        // Attribute values are sent as plain strings and read as {value}.
        static void Normalize(string name, JObject body)
        {
            if (name == "attributes" && body["options"] is JArray)
                body["options"] = new JArray(body["options"].Select(o => o.Type == JTokenType.String ? new JObject { ["value"] = o } : o));
        }

        Tuple<int, JToken> Bulk(JArray commands)
        {
            if (commands.Count == 0 || commands.Count > 25)
                return Fail(400, "validation_error", "Zapytanie bulk przyjmuje od 1 do 25 poleceń");
            var items = new JArray(commands.Select(c =>
            {
                var answer = Handle((string)c["method"], ((string)c["path"]).Replace("/webapi/rest/", ""), new NameValueCollection(), c["body"]);
                return new JObject { ["id"] = c["id"], ["code"] = answer.Item1, ["body"] = answer.Item2 };
            }));
            return Ok(new JObject { ["errors"] = items.Any(i => (int)i["code"] >= 300), ["items"] = items });
        }

        // The categories under parent as {id, children}, from the categories' parent_id (none: 0).
        JArray Tree(int parent)
        {
            return new JArray(data["categories"].Where(c => ((int?)c["parent_id"] ?? 0) == parent)
                .Select(c => new JObject { ["id"] = c["category_id"], ["children"] = Tree((int)c["category_id"]) }));
        }

        static Tuple<int, JToken> Ok(JToken value)
        {
            return Tuple.Create(200, value);
        }

        static Tuple<int, JToken> Fail(int status, string error, string description)
        {
            return Tuple.Create<int, JToken>(status, new JObject { ["error"] = error, ["error_description"] = description });
        }
    }
}
