// Stands in for the Erpbox REST API (the Broker's Erpbox connector, client ErpboxClient, setting ErpboxApiEndpoint):
// POST rest/auth/token/ (Basic client id and secret; grantType authorization_code or refresh_token) issues the tokens that
// every rest/api/ call must carry as "Bearer"; the orders, their status/payment/platform maps, statuses, shipments and
// documents, media files, warehouse categories and products are kept in memory. Data folder: clients.json
// ([{clientId, clientSecret, authCode}]), tokens.json (tokens already issued: [{accessToken, refreshToken, clientId}]),
// orders.json, status.json, payment.json, platform.json ([{id, key, name, description}]), categories.json, products.json,
// in the API's shapes. Errors answer {message, description, field} with the API's status.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Erpbox : IStubService
    {
        readonly Collections data;

        public Erpbox(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var p = path.Trim('/').Split('/');
            var method = context.Request.HttpMethod;
            lock (data)
            {
                if (path.Trim('/') == "rest/auth/token" && method == "POST")
                    Token(context);
                else if (p.Length < 3 || p[0] != "rest" || p[1] != "api")
                    Error(context, 404, "Not found", path);
                else if (Authorized(context))
                    Api(context, method, p.Skip(2).ToArray());
            }
        }

        void Token(HttpListenerContext context)
        {
            var basic = context.Request.Headers["Authorization"] ?? "";
            var pair = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
            var client = pair.Length == 2 ? data.List("clients", new Dictionary<string, string> { { "clientId", pair[0] }, { "clientSecret", pair[1] } }).FirstOrDefault() : null;
            if (client == null)
            {
                Error(context, 401, "Unauthorized", "Invalid client credentials");
                return;
            }
            var request = JObject.Parse(Collections.Body(context));
            var grant = (string)request["grantType"];
            var token = (string)request["token"];
            JObject used = null;
            if (grant == "refresh_token")
                used = data.List("tokens", new Dictionary<string, string> { { "clientId", (string)client["clientId"] }, { "refreshToken", token } }).FirstOrDefault();
            if (String.IsNullOrEmpty(token) || (grant == "authorization_code" ? token != (string)client["authCode"] : used == null))
            {
                Error(context, 400, "Bad Request", "Invalid grant", "token");
                return;
            }
            // a refresh token is used once: the new pair replaces the old one
            if (used != null)
                data["tokens"].Remove(used);
            var issued = data.Insert("tokens", new JObject
            {
                ["accessToken"] = Guid.NewGuid().ToString("N"),
                ["accessTokenExpireAt"] = DateTime.UtcNow.AddHours(1),
                ["refreshToken"] = Guid.NewGuid().ToString("N"),
                ["clientId"] = client["clientId"],
            });
            Collections.Json(context, new JObject { ["accessToken"] = issued["accessToken"], ["accessTokenExpireAt"] = issued["accessTokenExpireAt"], ["refreshToken"] = issued["refreshToken"] });
        }

        bool Authorized(HttpListenerContext context)
        {
            var bearer = context.Request.Headers["Authorization"] ?? "";
            var token = bearer.StartsWith("Bearer ") ? data.Get("tokens", bearer.Substring(7), "accessToken") : null;
            if (token != null && (token["accessTokenExpireAt"] == null || (DateTime)token["accessTokenExpireAt"] > DateTime.UtcNow))
                return true;
            Error(context, 401, "Unauthorized", "Invalid or expired access token");
            return false;
        }

        void Api(HttpListenerContext context, string method, string[] p)
        {
            var query = context.Request.QueryString;
            var resource = String.Join("/", p.Take(2));
            if (p[0] == "orders" && p.Length == 1 && method == "GET")
            {
                var statuses = query.GetValues("orderStatusIds[]");
                var orders = data["orders"].Where(o => statuses == null || statuses.Contains((string)o["status"]));
                if (query["isOrderDocument"] != null)
                    orders = orders.Where(o => (o["orderDocuments"]?.Any() ?? false) == (query["isOrderDocument"] == "1"));
                orders = orders.OrderByDescending(o => (DateTime?)o["orderedAt"]);
                Page(context, "orders", orders.ToList());
            }
            else if (p[0] == "orders" && p.Length == 3 && p[2] == "map" && method == "GET" && new[] { "status", "payment", "platform" }.Contains(p[1]))
                Collections.Json(context, new JArray(data[p[1]]));
            else if (p[0] == "orders")
            {
                var order = data.Get("orders", p[1]);
                if (order == null)
                    Error(context, 404, "Not Found", "Order " + p[1] + " does not exist");
                else if (p.Length == 2 && method == "GET")
                    Collections.Json(context, order);
                else if (p.Length == 3 && p[2] == "status" && method == "PUT")
                    Status(context, order, JObject.Parse(Collections.Body(context)));
                else if (p.Length == 3 && (p[2] == "shipment" || p[2] == "documents") && method == "POST")
                    Add(context, order, p[2] == "shipment" ? "orderShipments" : "orderDocuments", JObject.Parse(Collections.Body(context)));
                else
                    Error(context, 405, "Method Not Allowed", method + " " + String.Join("/", p));
            }
            else if (resource == "media" && method == "POST")
            {
                var body = new System.IO.MemoryStream();
                context.Request.InputStream.CopyTo(body);
                if (body.Length == 0)
                    Error(context, 422, "Unprocessable Entity", "Empty file");
                else
                    Collections.Json(context, data.Insert("media", new JObject
                    {
                        ["uuid"] = Guid.NewGuid().ToString(),
                        ["fileName"] = context.Request.Headers["Content-Disposition"]?.Split('=').Last(),
                        ["content"] = Convert.ToBase64String(body.ToArray()),
                    }), 201);
            }
            else if (resource == "warehouse/category" && method == "GET")
                Page(context, "categories", data["categories"]);
            else if (resource == "warehouse/product" && p.Length == 3 && method == "GET")
            {
                var product = data.Get("products", p[2]);
                if (product == null)
                    Error(context, 404, "Not Found", "Product " + p[2] + " does not exist");
                else
                    Collections.Json(context, product);
            }
            else if (resource == "warehouse/product" && method == "GET")
                Page(context, "products", data["products"]);
            else if (resource == "warehouse/product")
                Products(context, method, JArray.Parse(Collections.Body(context)).Cast<JObject>().ToList());
            else
                Error(context, 404, "Not Found", method + " " + String.Join("/", p));
        }

        // A page of items by offset and limit, with the count of all.
        void Page(HttpListenerContext context, string name, List<JObject> items)
        {
            int offset, limit;
            int.TryParse(context.Request.QueryString["offset"], out offset);
            if (!int.TryParse(context.Request.QueryString["limit"], out limit) || limit <= 0)
                limit = 512;
            Collections.Json(context, new JObject { [name] = new JArray(items.Skip(offset).Take(limit)), ["totalCount"] = items.Count });
        }

        // A status from the status map; the same status again answers 304.
        void Status(HttpListenerContext context, JObject order, JObject request)
        {
            var status = (string)request["status"];
            if (data.Get("status", status ?? "") == null)
                Error(context, 422, "Unprocessable Entity", "Unknown status " + status, "status");
            else if ((string)order["status"] == status)
                context.Response.StatusCode = 304;
            else
            {
                order["status"] = (int)request["status"];
                Collections.Json(context, new JObject { ["status"] = order["status"] });
            }
        }

        // A shipment (needs tracking) or a document (needs number; its media, when given, must exist), kept on the order.
        void Add(HttpListenerContext context, JObject order, string list, JObject item)
        {
            var field = list == "orderShipments" ? "tracking" : "number";
            var media = (string)item["media"];
            if (String.IsNullOrWhiteSpace((string)item[field]))
                Error(context, 422, "Unprocessable Entity", "This value should not be blank.", field);
            else if (media != null && data.Get("media", media, "uuid") == null)
                Error(context, 422, "Unprocessable Entity", "Unknown media " + media, "media");
            else
            {
                var items = (JArray)(order[list] ?? (order[list] = new JArray()));
                item["id"] = items.Count + 1;
                items.Add(item);
                Collections.Json(context, item, 201);
            }
        }

        // POST adds products (sku and name required), PATCH and PUT change the given fields of products by id;
        // a batch with a bad item changes nothing.
        void Products(HttpListenerContext context, string method, List<JObject> items)
        {
            foreach (var item in items)
            {
                var missing = method == "POST" ? new[] { "sku", "name" }.FirstOrDefault(f => String.IsNullOrWhiteSpace((string)item[f])) : null;
                if (missing != null)
                {
                    Error(context, 422, "Unprocessable Entity", "This value should not be blank.", missing);
                    return;
                }
                if (method != "POST" && data.Get("products", item["id"] ?? "") == null)
                {
                    Error(context, 404, "Not Found", "Product " + item["id"] + " does not exist", "id");
                    return;
                }
            }
            var changed = items.Select(i => method == "POST" ? data.Insert("products", i) : data.Update("products", i["id"], i)).ToList();
            Collections.Json(context, new JObject { ["products"] = new JArray(changed), ["totalCount"] = changed.Count }, method == "POST" ? 201 : 200);
        }

        static void Error(HttpListenerContext context, int status, string message, string description, string field = null)
        {
            Collections.Json(context, new JObject { ["message"] = message, ["code"] = status, ["description"] = description, ["field"] = field }, status);
        }
    }
}
