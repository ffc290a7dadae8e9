// Stands in for the IAI shop's API gates (the Broker's IAI connector, client IAIHTTP, setting IAI_ShopUrl): every call is a
// JSON POST to api/?gate=<area>/<method>/<version>/json of {authenticate{userLogin, authenticateKey}, params{...}}, answered
// with {errors{faultCode, faultString}, resultsNumberPage, Results[...]}. The key is sha1(yyyyMMdd + sha1(password)) of a user
// in users.json ({userLogin, password}); a wrong one gets faultCode 1, a list with nothing in it faultCode 2. Data, from
// DIR/iai/: orders.json (orders in the orders/get record shape), products.json ({productId, ..., sizes[{sizeId, index,
// codeExtern, stocks[{stock_id, productSizeQuantity}]}]}); stock documents and order documents are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class IAI : IStubService
    {
        readonly Collections data;

        public IAI(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var request = JObject.Parse(Collections.Body(context));
            var parts = (context.Request.QueryString["gate"] ?? "").Split('/');
            var gate = String.Join("/", parts.Take(parts.Length - 2));
            var parameters = request["params"] as JObject ?? new JObject();
            JObject answer;
            if (!data["users"].Any(u => (string)u["userLogin"] == (string)request["authenticate"]?["userLogin"]
                && Sha1(DateTime.Now.ToString("yyyyMMdd") + Sha1((string)u["password"])) == (string)request["authenticate"]?["authenticateKey"]))
                answer = Fault(1, "Błędny login lub klucz autoryzacji");
            else
                lock (data)
                    answer = Answer(gate, parameters);
            Collections.Json(context, answer);
        }

        static string Sha1(string text)
        {
            using (var sha = SHA1.Create())
                return String.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
        }

        static JObject Fault(int code, string message)
        {
            return new JObject { ["errors"] = new JObject { ["faultCode"] = code, ["faultString"] = message } };
        }

        // The answer with its results; no results is faultCode 2.
        static JObject Results(IEnumerable<JToken> results, int pages = 1)
        {
            var list = new JArray(results);
            var answer = list.Count == 0 ? Fault(2, "Brak wyników") : Fault(0, "");
            answer["resultsNumberPage"] = pages;
            answer["Results"] = list;
            return answer;
        }

        // One result per item of an update gate: faultCode 0, or the item's fault.
        static JObject Item(string fault)
        {
            return fault == null ? new JObject { ["faultCode"] = 0 } : new JObject { ["faultCode"] = 3, ["faultString"] = fault };
        }

        static List<string> Texts(JToken token)
        {
            return token == null ? null : token.Select(t => (string)t).ToList();
        }

        JObject Answer(string gate, JObject p)
        {
            switch (gate)
            {
                case "orders/get":
                    var statuses = Texts(p["ordersStatuses"]);
                    var serials = Texts(p["ordersSerialNumbers"]);
                    var sources = Texts(p["orderSource"]?["auctionsParams"]?["auctionsServicesNames"]);
                    var orders = data["orders"].Where(o => (statuses == null || statuses.Contains((string)o["orderDetails"]?["orderStatus"]))
                        && (serials == null || serials.Contains((string)o["orderSerialNumber"]))
                        && (sources == null || sources.Contains((string)o["orderDetails"]?["orderSourceResults"]?["auctionsServiceName"]))).ToList();
                    int limit = Math.Min((int?)p["resultsLimit"] ?? 100, 100), page = (int?)p["resultsPage"] ?? 0;
                    return Results(orders.Skip(page * limit).Take(limit), (orders.Count + limit - 1) / limit);
                case "orders/update":
                    return Results(p["orders"].Select(o =>
                    {
                        var order = data.Get("orders", o["orderSerialNumber"], "orderSerialNumber");
                        if (order == null)
                            return Item("Nie znaleziono zamówienia " + o["orderSerialNumber"]);
                        foreach (var field in new[] { "orderStatus", "apiFlag" }.Where(f => o[f] != null))
                            order["orderDetails"][field] = o[field];
                        // The note for the outside program is what orders/get gives as the order's note.
                        if (o["apiNoteToOrder"] != null)
                            order["orderDetails"]["orderNote"] = o["apiNoteToOrder"];
                        return Item(null);
                    }));
                case "orders/documents/add":
                    return Results(p["documents"].Select(d =>
                    {
                        var order = data.Get("orders", d["orderSerialNumber"], "orderSerialNumber");
                        if (order == null || String.IsNullOrEmpty((string)d["pdfBase64"]))
                            return Item(order == null ? "Nie znaleziono zamówienia " + d["orderSerialNumber"] : "Pusty dokument");
                        var documents = order["documents"] as JArray ?? new JArray();
                        documents.Add(d);
                        order["documents"] = documents;
                        return Item(null);
                    }));
                case "products/getIdBySizecode":
                    var field = (string)p["type"] == "codeExtern" ? "codeExtern" : "index";
                    var codes = Texts(p["codes"]);
                    return Results(data["products"].SelectMany(pr => pr["sizes"].Where(s => codes.Contains((string)s[field]))
                        .Select(s => new JObject { ["code"] = s[field], ["productId"] = pr["productId"], ["sizeId"] = s["sizeId"] })));
                case "products/update":
                    return Results(p["products"].Select(pr => Item(data.Update("products", pr["productId"], (JObject)pr, "productId") == null ? "Nie znaleziono produktu " + pr["productId"] : null)));
                case "productsStocks/get":
                    return Results(p["products"].Select(s => new JObject { ["productId"] = s["productId"], ["sizeId"] = s["sizeId"], ["quantity"] = Stock(s, (int)p["stockId"])?["productSizeQuantity"] ?? 0 }));
                case "productsStocks/update":
                    return Results(p["products"].Select(pr =>
                    {
                        foreach (var size in pr["sizes"])
                            foreach (var stock in size["stocks"])
                            {
                                var line = Stock(new JObject { ["productId"] = pr["productId"], ["sizeId"] = size["sizeId"] }, (int)stock["stock_id"], true);
                                if (line == null)
                                    return Item("Nie znaleziono rozmiaru " + pr["productId"] + "/" + size["sizeId"]);
                                line["productSizeQuantity"] = stock["productSizeQuantity"];
                            }
                        return Item(null);
                    }));
                case "stocksDocuments/add":
                    if ((string)p["type"] != "pz" && (string)p["type"] != "rw")
                        return Fault(3, "Nieobsługiwany typ dokumentu " + p["type"]);
                    return Results(new[] { data.Insert("documents", new JObject { ["type"] = p["type"], ["stockId"] = p["stockId"], ["products"] = new JArray(), ["confirmed"] = false }) });
                case "stocksDocuments/addProducts":
                case "stocksDocuments/confirm":
                    var document = data.Get("documents", p["documentId"]);
                    if (document == null || (bool)document["confirmed"])
                        return Fault(3, document == null ? "Nie znaleziono dokumentu " + p["documentId"] : "Dokument jest już zatwierdzony");
                    if (gate == "stocksDocuments/addProducts")
                    {
                        foreach (var line in p["products"])
                            ((JArray)document["products"]).Add(line);
                        return Results(new[] { document });
                    }
                    // A confirmed receipt (pz) adds its quantities to the stock, an issue (rw) takes them off.
                    foreach (var line in document["products"])
                    {
                        var stock = Stock(line, (int)document["stockId"], true);
                        if (stock == null)
                            return Fault(3, "Nie znaleziono rozmiaru " + line["productId"] + "/" + line["sizeId"]);
                        stock["productSizeQuantity"] = (decimal)(stock["productSizeQuantity"] ?? 0) + ((string)document["type"] == "pz" ? 1 : -1) * (decimal)line["quantity"];
                    }
                    document["confirmed"] = true;
                    return Results(new[] { document });
                default:
                    return Fault(3, "Nieznana bramka " + gate);
            }
        }

        // The stock line of {productId, sizeId} in the stock, added when asked to; null when there is no such size.
        JObject Stock(JToken ident, int stockId, bool add = false)
        {
            var size = data.Get("products", ident["productId"], "productId")?["sizes"]?.FirstOrDefault(s => (string)s["sizeId"] == (string)ident["sizeId"]) as JObject;
            if (size == null)
                return null;
            var stocks = size["stocks"] as JArray ?? (JArray)(size["stocks"] = new JArray());
            var stock = stocks.FirstOrDefault(s => (int)s["stock_id"] == stockId) as JObject;
            if (stock == null && add)
                stocks.Add(stock = new JObject { ["stock_id"] = stockId, ["productSizeQuantity"] = 0 });
            return stock;
        }
    }
}
