// Stands in for the remote broker relay the SOLVONIX-family shops run (the Broker's SOLVONIX connector, settings BrokerUrl
// and BrokerSecret): each command is a POST of {command, platform, secret, data} as JSON, answered with the result as JSON,
// or with an error status and {"error": "..."}. Orders and products are kept in memory, seeded from orders.json and
// products.json (arrays in the shape of the Broker's Order and Product) in its data folder; the secret it accepts is the
// text of secret.txt there; the store's settings, when asked, are the object in settings.json (its ShopUrl is the shop
// address of the URL commands). The other kinds are the arrays customers.json, customer_groups.json, categories.json
// (with a store_id), languages.json, stores.json, warehouses.json, payment_methods.json and shipping_methods.json, and the
// files of upgrades are kept as upgrade_files, the JSON of UploadJSONCommand with its method as uploads. Every command of
// the relay connector is answered; another, or an upload that is no JSON, gets 400.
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
        readonly Collections kinds;

        public Relay(string dir)
        {
            orders = Load(Path.Combine(dir, "orders.json"));
            products = Load(Path.Combine(dir, "products.json"));
            var secretFile = Path.Combine(dir, "secret.txt");
            secret = File.Exists(secretFile) ? File.ReadAllText(secretFile).Trim() : null;
            var settingsFile = Path.Combine(dir, "settings.json");
            settings = File.Exists(settingsFile) ? JObject.Parse(File.ReadAllText(settingsFile)) : null;
            kinds = new Collections(dir);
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
                    try
                    {
                        result = Answer((string)request["command"], (string)request["platform"], (JObject)request["data"]) ?? Error(context, 400, "Nieobsługiwana komenda " + request["command"]);
                    }
                    catch (JsonReaderException ex)
                    {
                        result = Error(context, 400, "Nieprawidłowy JSON: " + ex.Message);
                    }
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
                    return new
                    {
                        Orders = ByStatus(data).Select(o =>
                        {
                            var item = Pick(o, "id", "sub_id", "date", "Status", "currency", "total", "total_currency", "document", "notes", "imported");
                            item["customer_name"] = String.Format("{0} {1}", o["CustomerPayment"]?["first_name"], o["CustomerPayment"]?["last_name"]).Trim();
                            return item;
                        })
                    };
                case "GetOrdersCommand":
                    return Found(orders, List(data["order_ids"]), "Orders", "zamówienia");
                case "GetOrderStatusesCommand":
                    return new { Statuses = Statuses() };
                case "SetOrdersAsImportedCommand":
                    return Each(data["OrderImportFlags"], "id", orders, (o, flag) => { o["imported"] = true; o["document"] = flag["notes1"]; });
                case "SetOrderStatusCommand":
                    return Each(data["OrderStatusFlags"], "order_id", orders, (o, flag) => o["Status"] = Statuses().FirstOrDefault(s => (string)s["id"] == (string)flag["status"])?.DeepClone() ?? new JObject { ["id"] = flag["status"], ["name"] = flag["status"] });
                case "SetOrderShippingNumberCommand":
                    return Each(new JArray(data), "order_id", orders, (o, flag) => o["tracking_number"] = flag["shipping_number"]).Results[0];
                case "GetProductsListCommand":
                    // With skip_variable_main_products a main product that has variants is left out; a store_id keeps that store's products.
                    var storeId = (int)data["store_id"];
                    return new
                    {
                        ProductListItem = products.Where(p => !(bool)data["skip_variable_main_products"] || !products.Any(v => (long?)v["parent_id"] == (long)p["id"]))
                            .Where(p => storeId == 0 || (int?)p["store_id"] == storeId).Select(p => Pick(p, "id", "parent_id", "is_variant", "is_pack", "symbol", "name"))
                    };
                case "GetProductsCommand":
                    // Descriptions and images only when asked for.
                    var hidden = new[] { "description", "short_description" }.Where(f => !(bool)data["include_descriptions"])
                        .Concat(new[] { "image_urls", "images" }.Where(f => !(bool)data["include_images"])).ToList();
                    return Found(products.Select(p => new JObject(p.Properties().Where(f => !hidden.Contains(f.Name)))).ToList(), List(data["product_ids"]).Concat(List(data["variant_ids"])), "Products", "produktu");
                case "UpdateProductsCommand":
                    var fields = new Dictionary<string, string> { { "update_name", "name" }, { "update_desc", "description" }, { "update_price", "Price" }, { "update_quantity", "quantity" }, { "update_ean", "ean" }, { "update_weight", "weight" }, { "update_status", "enabled" },
                        { "update_images", "image_urls images" }, { "update_categories", "categories" }, { "update_url", "url" }, { "update_attributes", "attributes" }, { "update_short_desc", "short_description" }, { "update_manufacturer", "manufacturer" } };
                    return Each(data["Products"], "id", products, (p, update) =>
                    {
                        foreach (var field in fields.Where(f => (bool)data[f.Key]).SelectMany(f => f.Value.Split(' ')))
                            p[field] = update[field];
                    });
                case "CreateProductsCommand":
                    return Create(data["Products"], p => { });
                case "CreateProductPacksCommand":
                    return Create(data["Packs"], p => p["is_pack"] = true);
                case "CreateVariableProductsCommand":
                    return Create(data["Products"], p => p["store_id"] = data["store_id"]);
                case "AssignProductSymbolCommand":
                    return Each(data["assignments"], "product_id", products, (p, a) => p["symbol"] = a["symbol"]);
                case "UpdateFinalVariantDataCommand":
                    // A product with variants gets their summed quantity and the price of its cheapest variant.
                    var results = new ResultList();
                    foreach (var main in products.Where(m => products.Any(v => (long?)v["parent_id"] == (long)m["id"])).ToList())
                    {
                        var variants = products.Where(v => (long?)v["parent_id"] == (long)main["id"]).ToList();
                        main["quantity"] = variants.Sum(v => (decimal?)v["quantity"] ?? 0);
                        main["Price"] = variants.Select(v => v["Price"]).Where(p => p != null && p.HasValues).OrderBy(p => (decimal)p["price_gross"]).FirstOrDefault()?.DeepClone() ?? main["Price"];
                        results.Results.Add(new Result { id = (long)main["id"], success = true });
                    }
                    return results;
                case "GetCancelledOrdersCommand":
                    return new ResultList { Results = ByStatus(data).Select(o => new Result { id = (long)o["id"], success = true, message = (string)o["Status"]?["name"] }).ToList() };
                case "UploadInvoicesCommand":
                    return Each(data["OrderInvoices"], "order_id", orders, (o, i) =>
                    {
                        Extended(o)["invoice_number"] = i["local_invoice_number"];
                        Extended(o)["invoice_file"] = i["pdfInvoce"];
                    });
                case "SetOrderInvoiceNumberCommand":
                    return Each(new JArray(data), "order_id", orders, (o, flag) => Extended(o)["invoice_number"] = flag["invoice_number"]).Results[0];
                case "GetProductUrlCommand":
                case "GetOrderUrlCommand":
                    return new Result { id = (long)data["Id"], success = true, message = String.Format("{0}/{1}/{2}", ((string)settings?["ShopUrl"])?.TrimEnd('/'), command == "GetOrderUrlCommand" ? "order" : "product", data["Id"]) };
                case "CreateCustomersCommand":
                    return new ResultList { Results = List(data["Customers"]).Select(c => CreateCustomer((JObject)c, data)).ToList() };
                case "GetCustomersCommand":
                    return new { Customers = kinds["customers"] };
                case "GetCustomerGroupsCommand":
                    return new { CustomerGroups = kinds["customer_groups"] };
                // The Broker's CustomerDiscount and SetCustomerStatusItem carry no fields, so no entry names a customer here.
                case "SetCustomersDiscountCommand":
                    return Each(data["CustomerDiscounts"], "customer_id", kinds["customers"], (c, d) => c["discount"] = d["discount"]);
                case "SetCustomersStatusCommand":
                    return Each(data["Statuses"], "customer_id", kinds["customers"], (c, s) => c["active"] = s["active"]);
                case "GetCategoriesCommand":
                    var store = (int)data["store_id"];
                    return new { Categories = kinds["categories"].Where(c => store == 0 || (int?)c["store_id"] == store).Select(c => Pick(c, "id", "name", "parent_id")) };
                case "GetLanguagesCommand":
                    return new { Languages = kinds["languages"] };
                case "GetStoresCommand":
                    return new { Stores = kinds["stores"] };
                case "GetWarehousesCommand":
                    return new { Stores = kinds["warehouses"] };
                case "GetPaymentMethodsCommand":
                    return new { Payments = kinds["payment_methods"] };
                case "GetShippingMethodsCommand":
                    return new { ShippingMethods = kinds["shipping_methods"] };
                case "UpgradeBrokerCommand":
                    return new ResultList { Results = List(data["Files"]).Select(f => new Result { id = (long)kinds.Insert("upgrade_files", (JObject)f)["id"], success = true }).ToList() };
                case "UploadJSONCommand":
                    var upload = kinds.Insert("uploads", new JObject { ["method"] = data["method"], ["json"] = JToken.Parse((string)data["json"]) });
                    return new ResultList { Results = { new Result { id = (long)upload["id"], success = true } } };
                case "GetEnvitonmentStatusCommand":
                    return new { Orders = orders.Count, Products = products.Count, Customers = kinds["customers"].Count, UpgradeFiles = kinds["upgrade_files"].Count };
            }
            return null;
        }

        // The orders whose status is one of order_statuses (all when none is given), at most limit of them (0: no limit).
        IEnumerable<JObject> ByStatus(JObject data)
        {
            var statuses = List(data["order_statuses"]).Select(s => (string)s).ToList();
            var listed = orders.Where(o => statuses.Count == 0 || statuses.Contains((string)o["Status"]?["id"]));
            return (int)data["limit"] > 0 ? listed.Take((int)data["limit"]) : listed;
        }

        // The statuses the orders have, each once.
        IEnumerable<JToken> Statuses()
        {
            return orders.Select(o => o["Status"]).Where(s => s != null && s.HasValues).GroupBy(s => (string)s["id"]).Select(g => g.First());
        }

        // Adds each entry as a new product (marked by mark) with the next free id; the result carries the entry's local_id.
        ResultList Create(JToken entries, Action<JObject> mark)
        {
            var results = new ResultList();
            foreach (var entry in List(entries))
            {
                var product = (JObject)entry.DeepClone();
                product["id"] = products.Select(x => (long)x["id"]).DefaultIfEmpty().Max() + 1;
                mark(product);
                products.Add(product);
                results.Results.Add(new Result { id = (long?)entry["local_id"] ?? 0, success = true, message = product["id"].ToString() });
            }
            return results;
        }

        // A customer is known by its symbol: a known one is refused unless overwrite is set, then its fields are replaced.
        // The tax id also goes to the field meta_field_nip names. The result carries the caller's id and the relay's one.
        Result CreateCustomer(JObject customer, JObject data)
        {
            long id;
            long.TryParse((string)customer["id"], out id);
            var known = kinds["customers"].FirstOrDefault(c => (string)c["symbol"] == (string)customer["symbol"]);
            if (known != null && !(bool)data["overwrite"])
                return new Result { id = id, success = false, message = String.Format("Klient o symbolu {0} już istnieje", customer["symbol"]) };
            var fields = (JObject)customer.DeepClone();
            fields.Remove("id");
            if (!String.IsNullOrEmpty((string)data["meta_field_nip"]))
                fields[(string)data["meta_field_nip"]] = customer["vat_id"];
            if (known == null)
                known = kinds.Insert("customers", fields);
            else
                known.Merge(fields);
            return new Result { id = id, success = true, message = known["id"].ToString() };
        }

        static JObject Extended(JObject order)
        {
            if (!(order["ExtendedProperties"] is JObject))
                order["ExtendedProperties"] = new JObject();
            return (JObject)order["ExtendedProperties"];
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
                var id = (long?)entry[key] ?? 0;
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
