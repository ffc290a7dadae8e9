// Stands in for the Codarius shop API (the Broker's Codarius connector, setting Codarius_ServiceUrl): the REST shape its
// client defines. POST api/oauth/v2/token (password grant, checked against users.json [{username, password}]) issues a
// Bearer token that every api/v1/ call must carry. api/v1/ serves tax-rates, taxons, orders (state[], limit),
// orders/{id}, payment-methods, products (page, limit; create, with images [] when none are sent), products/{code}
// (read, update) and products/{code}/variants[/{code}] (create; read, update) from the arrays in its data folder
// (tax-rates.json, taxons.json, orders.json, payment-methods.json, products.json, variants.json; a variant names its
// product in productCode), kept in memory. Amounts in answers are integer cents; prices in requests are decimals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Codarius : IStubService
    {
        readonly Collections data;
        readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();

        public Codarius(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var method = context.Request.HttpMethod;
            if (path == "api/oauth/v2/token" && method == "POST")
            {
                Token(context);
                return;
            }
            if (!path.StartsWith("api/v1/"))
            {
                Collections.Json(context, new { code = 404, message = "Not Found" }, 404);
                return;
            }
            if (!Authorized(context))
            {
                Collections.Json(context, new { error = "access_denied", error_description = "OAuth2 authentication required" }, 401);
                return;
            }
            var parts = path.Substring("api/v1/".Length).Split('/');
            var query = context.Request.QueryString;
            object answer = null;
            int status = 200;
            switch (parts[0])
            {
                case "tax-rates":
                case "taxons":
                case "payment-methods":
                    if (parts.Length == 1 && method == "GET")
                        answer = data.List(parts[0]);
                    break;
                case "orders":
                    if (parts.Length == 1 && method == "GET")
                    {
                        var states = query.GetValues("state[]") ?? new string[0];
                        int limit;
                        var orders = data.List("orders").Where(o => states.Length == 0 || states.Contains((string)o["state"]));
                        answer = int.TryParse(query["limit"], out limit) && limit > 0 ? orders.Take(limit) : orders;
                    }
                    else if (parts.Length == 2 && method == "GET")
                        answer = data.Get("orders", parts[1]);
                    break;
                case "products":
                    lock (data)
                        answer = Products(context, method, parts, ref status);
                    break;
            }
            if (answer == null)
                Collections.Json(context, new { code = 404, message = "Not Found" }, 404);
            else if (answer is string)
                Collections.Json(context, new { code = 422, message = "Validation Failed", errors = new[] { answer } }, 422);
            else
                Collections.Json(context, answer, status);
        }

        // products[/{code}[/variants[/{code}]]]; a string answer is a validation error.
        object Products(HttpListenerContext context, string method, string[] parts, ref int status)
        {
            if (parts.Length == 1 && method == "GET")
            {
                int page, limit;
                if (!int.TryParse(context.Request.QueryString["page"], out page) || page < 1) page = 1;
                if (!int.TryParse(context.Request.QueryString["limit"], out limit) || limit < 1) limit = 10;
                return data.List("products", null, (page - 1) * limit, limit);
            }
            if (parts.Length == 1 && method == "POST")
            {
                var body = JObject.Parse(Collections.Body(context));
                var invalid = Invalid("products", body);
                if (invalid != null)
                    return invalid;
                status = 201;
                body["images"] = body["images"] ?? new JArray();
                return data.Insert("products", ProductFields(body));
            }
            var product = data.Get("products", parts[1], "code");
            if (product == null)
                return null;
            if (parts.Length == 2 && method == "GET")
                return product;
            if (parts.Length == 2 && method == "PATCH")
                return data.Update("products", parts[1], ProductFields(JObject.Parse(Collections.Body(context))), "code");
            if (parts[2] != "variants")
                return null;
            var variants = data.List("variants", new Dictionary<string, string> { { "productCode", parts[1] } });
            if (parts.Length == 3 && method == "POST")
            {
                var body = VariantFields(JObject.Parse(Collections.Body(context)));
                var invalid = Invalid("variants", body);
                if (invalid != null)
                    return invalid;
                body["productCode"] = parts[1];
                body["productName"] = product["name"];
                status = 201;
                return data.Insert("variants", body);
            }
            var variant = variants.FirstOrDefault(v => (string)v["code"] == parts[3]);
            if (variant == null)
                return null;
            if (method == "GET")
                return variant;
            if (method == "PATCH")
            {
                variant.Merge(VariantFields(JObject.Parse(Collections.Body(context))));
                return variant;
            }
            return null;
        }

        // A new item's code must be given and not yet used in the collection.
        string Invalid(string collection, JObject body)
        {
            var code = (string)body["code"];
            if (String.IsNullOrEmpty(code))
                return "code: This value should not be blank.";
            return data.Get(collection, code, "code") != null ? "code: This code is already used." : null;
        }

        // A product as written (translations, attributes {code, type, value{name}}) in the shape it is read: name from
        // the pl_PL translation, attributes as {name, value[]}.
        static JObject ProductFields(JObject body)
        {
            var name = body.SelectToken("translations.pl_PL.name");
            if (name != null)
                body["name"] = name;
            var attributes = body["attributes"] as JArray;
            if (attributes != null)
                body["attributes"] = new JArray(attributes.Select(a => new JObject { ["name"] = a["type"], ["value"] = new JArray(a.SelectToken("value.name")) }));
            return body;
        }

        // A variant as written (price as a decimal, tax category by code) in the shape it is read: price in cents,
        // taxCategory {code}.
        static JObject VariantFields(JObject body)
        {
            var price = body.SelectToken("channelPricings.PL_WEB.price");
            if (price != null && price.Type != JTokenType.Null)
                body["channelPricings"]["PL_WEB"]["price"] = (long)Math.Round((decimal)price * 100, MidpointRounding.AwayFromZero);
            if (body["taxCategory"] != null && body["taxCategory"].Type == JTokenType.String)
                body["taxCategory"] = new JObject { ["code"] = body["taxCategory"] };
            return body;
        }

        // The password grant: a form of grant_type, username and password.
        void Token(HttpListenerContext context)
        {
            var form = Collections.Form(Collections.Body(context)).ToDictionary(f => f.Key, f => f.Value);
            string grant, username, password;
            form.TryGetValue("grant_type", out grant);
            form.TryGetValue("username", out username);
            form.TryGetValue("password", out password);
            if (grant != "password")
            {
                Collections.Json(context, new { error = "unsupported_grant_type", error_description = "Invalid grant_type parameter or parameter missing" }, 400);
                return;
            }
            if (!data.List("users").Any(u => (string)u["username"] == username && (string)u["password"] == password))
            {
                Collections.Json(context, new { error = "invalid_grant", error_description = "Invalid username and password combination" }, 400);
                return;
            }
            var token = Guid.NewGuid().ToString("N");
            lock (tokens)
                tokens[token] = DateTime.UtcNow.AddSeconds(3600);
            Collections.Json(context, new { access_token = token, expires_in = 3600, token_type = "bearer", scope = (string)null });
        }

        bool Authorized(HttpListenerContext context)
        {
            var header = context.Request.Headers["Authorization"] ?? "";
            DateTime expires;
            lock (tokens)
                return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out expires) && expires > DateTime.UtcNow;
        }
    }
}
