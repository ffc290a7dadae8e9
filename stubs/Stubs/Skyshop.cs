// Stands in for the Skyshop WebAPI the Skyshop connector calls (SkyshopClient, setting SkyshopServiceUrl):
// {SkyshopServiceUrl}/api/?APIkey=K&function=F&..., the parameters in the query (GET) or as form fields (POST), answered
// with JSON; lists are objects keyed "0", "1", ... paged with start/limit; a failed call gets {"error": "..."}.
// Data in DIR/skyshop/: shop.json (one entry per API key: APIkey, shop_name, version, api_version), orders.json,
// order_statuses.json, payment_methods.json and products.json, in the fields the client reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Skyshop : IStubService
    {
        readonly Collections data;

        public Skyshop(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            if (path.TrimEnd('/') != "api")
            {
                context.Response.StatusCode = 404;
                return;
            }
            var query = Form(context.Request.Url.Query.TrimStart('?'));
            var form = context.Request.HttpMethod == "POST" ? Form(Collections.Body(context)) : query;
            var shop = data.Get("shop", Value(query, "APIkey") ?? "", "APIkey");
            string error = "Nieprawidłowy klucz API";
            var answer = shop != null ? Answer(shop, Value(query, "function"), form, out error) : null;
            Collections.Json(context, answer ?? new JObject { ["error"] = error });
        }

        JToken Answer(JObject shop, string function, Dictionary<string, string> p, out string error)
        {
            error = null;
            switch (function)
            {
                case "getShopInfo":
                    var info = (JObject)shop.DeepClone();
                    info.Remove("APIkey");
                    return info;
                case "getOrderStatuses":
                    return Keyed(data.List("order_statuses"));
                case "getPaymentMethods":
                    return Keyed(data.List("payment_methods"));
                case "getOrders":
                    return Keyed(data.List("orders", new Dictionary<string, string> { { "order_status_id", Value(p, "status") } }, Int(p, "start"), Int(p, "limit")));
                case "getProducts":
                    return Keyed(data.List("products", null, Int(p, "start"), Int(p, "limit")));
                case "getOrder":
                    error = "Brak zamówienia o ID " + Value(p, "id");
                    return data.Get("orders", Value(p, "id"), "order_id");
                case "getProduct":
                    error = "Brak produktu o ID " + Value(p, "id");
                    var product = (JObject)data.Get("products", Value(p, "id"), "prod_id")?.DeepClone();
                    if (product != null && Value(p, "descriptions") != "1")
                    {
                        product.Remove("prod_desc");
                        product.Remove("prod_short_desc");
                    }
                    if (product != null && Value(p, "images") != "1")
                        product.Remove("images");
                    return product;
                case "setOrderStatus":
                    error = "Brak statusu " + Value(p, "status");
                    if (data.Get("order_statuses", Value(p, "status"), "status_id") == null)
                        return null;
                    error = "Brak zamówienia o ID " + Value(p, "id");
                    return Ok(data.Update("orders", Value(p, "id"), new JObject { ["order_status_id"] = Value(p, "status") }, "order_id"));
                case "updateProduct":
                    return UpdateProduct(p, out error);
            }
            error = "Nieznana funkcja " + function;
            return null;
        }

        // Sets price and/or amount of the product or variant with the symbol (or ean) given.
        JToken UpdateProduct(Dictionary<string, string> p, out string error)
        {
            var field = p.ContainsKey("ean") ? "ean" : "symbol";
            error = String.Format("Brak produktu o {0} '{1}'", field, Value(p, field));
            if (String.IsNullOrEmpty(Value(p, field)))
                return null;
            foreach (var product in data.List("products"))
            {
                var variant = (product["variants"] as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(v => (string)v["var_" + field] == Value(p, field));
                var prefix = variant != null ? "var_" : "prod_";
                var item = variant ?? ((string)product["prod_" + field] == Value(p, field) ? product : null);
                if (item == null)
                    continue;
                if (p.ContainsKey("price")) item[prefix + "price"] = Value(p, "price");
                if (p.ContainsKey("amount")) item[prefix + "amount"] = Value(p, "amount");
                return Ok(item);
            }
            return null;
        }

        static JToken Ok(JObject changed)
        {
            return changed == null ? null : new JObject { ["result"] = 1 };
        }

        // The list as the API gives it: an object keyed "0", "1", ...
        static JObject Keyed(List<JObject> items)
        {
            return new JObject(items.Select((item, i) => new JProperty(i.ToString(), item)));
        }

        static Dictionary<string, string> Form(string text)
        {
            return Collections.Form(text).GroupBy(f => f.Key).ToDictionary(g => g.Key, g => g.Last().Value);
        }

        static string Value(Dictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) ? value : null;
        }

        static int Int(Dictionary<string, string> p, string name)
        {
            int value;
            return int.TryParse(Value(p, name), out value) ? value : 0;
        }
    }
}
