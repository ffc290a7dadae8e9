// Stands in for Baselinker's connector.php (the Broker's Baselinker connector, client BaselinkerHTTP, setting
// Baselinker_Endpoint): each call is a form POST of method and parameters (JSON) with the token in the X-BLToken header,
// answered with {"status": "SUCCESS", ...} or {"status": "ERROR", "error_code", "error_message"}. The token it accepts is
// the text of token.txt in its data folder. Data, from DIR/baselinker/: orders.json (orders in the getOrders shape),
// statuses.json, payments.json, packages.json, invoices.json (each line with its order_id), inventories.json,
// warehouses.json, price_groups.json, products.json ({id, inventory_id, sku, ean, tax_rate, text_fields, prices{group id:
// price}, stock{"bl_1": quantity}}); kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Baselinker : IStubService
    {
        readonly Collections data;
        readonly string token;

        public Baselinker(string dir)
        {
            data = new Collections(dir);
            var file = Path.Combine(dir, "token.txt");
            token = File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var form = Collections.Form(Collections.Body(context)).ToDictionary(f => f.Key, f => f.Value);
            JObject answer;
            if (path != "connector.php")
                answer = Error("ERROR_UNKNOWN_ADDRESS", "Nieznany adres " + path);
            else if (token == null || context.Request.Headers["X-BLToken"] != token)
                answer = Error("ERROR_BAD_TOKEN", "Nieprawidłowy token");
            else
                lock (data)
                    answer = Answer(form.ContainsKey("method") ? form["method"] : "", JObject.Parse(form.ContainsKey("parameters") ? form["parameters"] : "{}"));
            Collections.Json(context, answer);
        }

        static JObject Error(string code, string message)
        {
            return new JObject { ["status"] = "ERROR", ["error_code"] = code, ["error_message"] = message };
        }

        static JObject Success(string name, JToken value)
        {
            return new JObject { ["status"] = "SUCCESS", [name] = value };
        }

        // The lines of a collection that belong to one order.
        JArray OfOrder(string name, JObject p, string more = null)
        {
            return new JArray(data.List(name, new Dictionary<string, string> { ["order_id"] = (string)p["order_id"], ["series_id"] = more }));
        }

        JObject Answer(string method, JObject p)
        {
            switch (method)
            {
                case "getOrders":
                    // With date_confirmed_from the orders come by confirmation date, otherwise by the date added; 100 at most.
                    var by = p["date_confirmed_from"] != null ? "date_confirmed" : "date_add";
                    var from = (long?)p["date_confirmed_from"] ?? (long?)p["date_from"] ?? 0;
                    // Of the getOrders parameters, this stub reads only order_id, status_id,
                    // date_from, date_confirmed_from and get_unconfirmed_orders; others that
                    // Baselinker accepts, such as id_from or filter_email, are ignored here and do
                    // not narrow the orders.
                    var orders = data.List("orders", new Dictionary<string, string> { ["order_id"] = (string)p["order_id"], ["order_status_id"] = (string)p["status_id"] })
                        .Where(o => ((bool?)p["get_unconfirmed_orders"] ?? false) || ((long?)o["date_confirmed"] ?? 0) > 0)
                        .Where(o => ((long?)o[by] ?? 0) >= from).OrderBy(o => (long?)o[by] ?? 0).Take(100);
                    return Success("orders", new JArray(orders));
                case "getOrderStatusList":
                    return Success("statuses", new JArray(data["statuses"]));
                case "getOrderPaymentsHistory":
                    return Success("payments", OfOrder("payments", p));
                case "getOrderPackages":
                    return Success("packages", OfOrder("packages", p));
                case "getInvoices":
                    return Success("invoices", OfOrder("invoices", p, (string)p["series_id"]));
                case "setOrderStatus":
                case "setOrderFields":
                case "createPackageManual":
                    var order = data.Get("orders", p["order_id"], "order_id");
                    if (order == null)
                        return Error("ERROR_ORDER_NOT_FOUND", "Nie znaleziono zamówienia " + p["order_id"]);
                    if (method == "setOrderStatus")
                    {
                        if (data.Get("statuses", p["status_id"]) == null)
                            return Error("ERROR_STATUS_NOT_FOUND", "Nie znaleziono statusu " + p["status_id"]);
                        order["order_status_id"] = p["status_id"];
                    }
                    else if (method == "setOrderFields")
                        order.Merge(new JObject(p.Properties().Where(f => f.Name != "order_id")));
                    else
                    {
                        if (String.IsNullOrEmpty((string)p["package_number"]))
                            return Error("ERROR_PACKAGE_NUMBER", "Brak numeru przesyłki");
                        var package = data.Insert("packages", new JObject { ["order_id"] = order["order_id"], ["courier_code"] = p["courier_code"], ["courier_package_nr"] = p["package_number"] }, "package_id");
                        order["delivery_package_nr"] = p["package_number"];
                        return new JObject { ["status"] = "SUCCESS", ["package_id"] = package["package_id"], ["package_number"] = p["package_number"] };
                    }
                    return new JObject { ["status"] = "SUCCESS" };
                case "getInventories":
                    return Success("inventories", new JArray(data["inventories"]));
                case "getInventoryWarehouses":
                    return Success("warehouses", new JArray(data["warehouses"]));
                case "getInventoryPriceGroups":
                    return Success("price_groups", new JArray(data["price_groups"]));
            }
            // The inventory's product methods.
            if (!method.StartsWith("getInventoryProducts") && !method.StartsWith("updateInventoryProducts"))
                return Error("ERROR_UNKNOWN_METHOD", "Nieznana metoda " + method);
            if (data.List("inventories", new Dictionary<string, string> { ["inventory_id"] = (string)p["inventory_id"] ?? "" }).Count == 0)
                return Error("ERROR_INVENTORY_NOT_FOUND", "Nie znaleziono katalogu " + p["inventory_id"]);
            var products = data.List("products", new Dictionary<string, string> { ["inventory_id"] = (string)p["inventory_id"] });
            switch (method)
            {
                case "getInventoryProductsList":
                    var page = (int?)p["page"] ?? 1;
                    // Only page is read here; the filter_ parameters that Baselinker's
                    // getInventoryProductsList narrows its list with, such as filter_ean,
                    // filter_sku or filter_name, are ignored in this stub, so every product of the
                    // inventory is listed.
                    return Success("products", new JObject(products.Skip((page - 1) * 1000).Take(1000).Select(pr => new JProperty((string)pr["id"], new JObject
                    {
                        ["id"] = pr["id"], ["ean"] = pr["ean"], ["sku"] = pr["sku"], ["name"] = pr["text_fields"]?["name"], ["prices"] = pr["prices"], ["stock"] = pr["stock"]
                    }))));
                case "getInventoryProductsData":
                    var ids = p["products"].Select(i => (string)i).ToList();
                    return Success("products", new JObject(products.Where(pr => ids.Contains((string)pr["id"])).Select(pr => new JProperty((string)pr["id"], pr))));
                case "updateInventoryProductsStock":
                case "updateInventoryProductsPrices":
                    // Each product's values go under stock (warehouse id) or prices (price group id); an unknown product,
                    // warehouse or price group is a warning.
                    var field = method == "updateInventoryProductsStock" ? "stock" : "prices";
                    var known = method == "updateInventoryProductsStock"
                        ? data["warehouses"].Select(w => w["warehouse_type"] + "_" + w["warehouse_id"]).ToList()
                        : data["price_groups"].Select(g => (string)g["price_group_id"]).ToList();
                    var warnings = new JObject();
                    int counter = 0;
                    foreach (var item in ((JObject)p["products"]).Properties())
                    {
                        var product = products.FirstOrDefault(pr => (string)pr["id"] == item.Name);
                        var unknown = ((JObject)item.Value).Properties().Where(v => !known.Contains(v.Name)).Select(v => v.Name).ToList();
                        if (product == null || unknown.Any())
                        {
                            warnings[item.Name] = product == null ? "Nie znaleziono produktu" : "Nieznane: " + String.Join(", ", unknown);
                            continue;
                        }
                        var values = product[field] as JObject ?? (JObject)(product[field] = new JObject());
                        values.Merge(item.Value);
                        counter++;
                    }
                    return new JObject { ["status"] = "SUCCESS", ["counter"] = counter, ["warnings"] = warnings };
                default:
                    return Error("ERROR_UNKNOWN_METHOD", "Nieznana metoda " + method);
            }
        }
    }
}
