// Stands in for the remote broker relay the SOLVONIX-family shops run (the Broker's SOLVONIX connector, settings BrokerUrl
// and BrokerSecret): each command is a POST of {command, platform, secret, data} as JSON, answered with the result as JSON,
// or with an error status and {"error": "..."}. Orders and products are kept in memory, seeded from orders.json and
// products.json (arrays in the shape of the Broker's Order and Product) in its data folder; the secret it accepts is the
// text of secret.txt there; the store's settings, when asked, are the object in settings.json. It answers the order and
// product commands and the settings; any other command gets 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Relay : IStubService
    {
        readonly List<JObject> orders;
        readonly List<JObject> products;
        readonly string secret;
        readonly JObject settings;

        public Relay(string dir)
        {
            orders = Load(Path.Combine(dir, "orders.json"));
            products = Load(Path.Combine(dir, "products.json"));
            var secretFile = Path.Combine(dir, "secret.txt");
            secret = File.Exists(secretFile) ? File.ReadAllText(secretFile).Trim() : null;
            var settingsFile = Path.Combine(dir, "settings.json");
            settings = File.Exists(settingsFile) ? JObject.Parse(File.ReadAllText(settingsFile)) : null;
        }

        static List<JObject> Load(string file)
        {
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).Cast<JObject>().ToList() : new List<JObject>();
        }

        public void Serve(HttpListenerContext context, string path)
        {
            JObject request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                request = JObject.Parse(reader.ReadToEnd());
            object result;
            if (secret == null || (string)request["secret"] != secret)
                result = Error(context, 403, "Nieprawidłowy klucz");
            else
                lock (orders)
                    result = Answer((string)request["command"], (string)request["platform"], (JObject)request["data"]) ?? Error(context, 400, "Nieobsługiwana komenda " + request["command"]);
            StubHost.Reply(context, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result)));
        }

        static object Error(HttpListenerContext context, int status, string message)
        {
            context.Response.StatusCode = status;
            return new { error = message };
        }

        object Answer(string command, string platform, JObject data)
        {
            switch (command)
            {
                case "TestCommand":
                    return new { ApiVersion = "1", StoreName = platform, StoreVersion = "relay" };
                case "GetContextSettingsCommand":
                    return settings;
                case "GetOrderListCommand":
                    var statuses = List(data["order_statuses"]).Select(s => (string)s).ToList();
                    var listed = orders.Where(o => statuses.Count == 0 || statuses.Contains((string)o["Status"]?["id"]));
                    if ((int)data["limit"] > 0)
                        listed = listed.Take((int)data["limit"]);
                    return new
                    {
                        Orders = listed.Select(o =>
                        {
                            var item = Pick(o, "id", "sub_id", "date", "Status", "currency", "total", "total_currency", "document", "notes", "imported");
                            item["customer_name"] = String.Format("{0} {1}", o["CustomerPayment"]?["first_name"], o["CustomerPayment"]?["last_name"]).Trim();
                            return item;
                        })
                    };
                case "GetOrdersCommand":
                    return Found(orders, List(data["order_ids"]), "Orders", "zamówienia");
                case "GetOrderStatusesCommand":
                    return new { Statuses = orders.Select(o => o["Status"]).Where(s => s != null && s.HasValues).GroupBy(s => (string)s["id"]).Select(g => g.First()) };
                case "SetOrdersAsImportedCommand":
                    return Each(data["OrderImportFlags"], "id", orders, (o, flag) => { o["imported"] = true; o["document"] = flag["notes1"]; });
                case "SetOrderStatusCommand":
                    return Each(data["OrderStatusFlags"], "order_id", orders, (o, flag) => o["Status"] = new JObject { ["id"] = flag["status"], ["name"] = flag["status"] });
                case "SetOrderShippingNumberCommand":
                    return Each(new JArray(data), "order_id", orders, (o, flag) => o["tracking_number"] = flag["shipping_number"]).Results[0];
                case "GetProductsListCommand":
                    return new { ProductListItem = products.Select(p => Pick(p, "id", "parent_id", "is_variant", "symbol", "name")) };
                case "GetProductsCommand":
                    return Found(products, List(data["product_ids"]).Concat(List(data["variant_ids"])), "Products", "produktu");
                case "UpdateProductsCommand":
                    var fields = new Dictionary<string, string> { { "update_name", "name" }, { "update_desc", "description" }, { "update_price", "Price" }, { "update_quantity", "quantity" }, { "update_ean", "ean" }, { "update_weight", "weight" }, { "update_status", "enabled" } };
                    return Each(data["Products"], "id", products, (p, update) =>
                    {
                        foreach (var field in fields.Where(f => (bool)data[f.Key]))
                            p[field.Value] = update[field.Value];
                    });
                case "CreateProductsCommand":
                    return new
                    {
                        Results = List(data["Products"]).Select(p =>
                        {
                            var product = (JObject)p.DeepClone();
                            product["id"] = products.Select(x => (long)x["id"]).DefaultIfEmpty().Max() + 1;
                            products.Add(product);
                            return new Result { id = (long?)p["local_id"] ?? 0, success = true, message = product["id"].ToString() };
                        }).ToList()
                    };
            }
            return null;
        }

        class Result
        {
            public long id;
            public bool success;
            public string message;
        }

        class ResultList
        {
            public List<Result> Results = new List<Result>();
        }

        // Applies change to the item each entry names by its key ("id", "order_id"), one result per entry.
        static ResultList Each(JToken entries, string key, List<JObject> items, Action<JObject, JToken> change)
        {
            var results = new ResultList();
            foreach (var entry in List(entries))
            {
                var id = (long)entry[key];
                var item = items.FirstOrDefault(i => (long)i["id"] == id);
                if (item != null)
                    change(item, entry);
                results.Results.Add(new Result { id = id, success = item != null, message = item != null ? null : "Brak pozycji o ID " + id });
            }
            return results;
        }

        // The named fields the item has (a missing one is left out, so it keeps the connector's default).
        static JObject Pick(JObject item, params string[] names)
        {
            return new JObject(names.Where(n => item[n] != null).Select(n => new JProperty(n, item[n])));
        }

        // A list the connector sent, or none when it sent null.
        static IEnumerable<JToken> List(JToken token)
        {
            return token as JArray ?? new JArray();
        }

        // The items with the ids asked for under name, and an error line for each id not found.
        static object Found(List<JObject> items, IEnumerable<JToken> ids, string name, string what)
        {
            var wanted = ids.Select(i => (long)i).ToList();
            return new JObject
            {
                [name] = new JArray(items.Where(i => wanted.Contains((long)i["id"]))),
                ["Errors"] = new JArray(wanted.Where(id => !items.Any(i => (long)i["id"] == id)).Select(id => JObject.FromObject(new { id, error = String.Format("Brak {0} o ID {1}", what, id) }))),
            };
        }
    }
}
