/*
 * Talks to the IAI shop through JSON gates for orders, invoices, product fields and stock. Each
 * request is built as an anonymous parameter object and sent through Call, which adds the day's
 * key, posts to the address from GateUrl and throws on a whole-request fault. Update gates report
 * per item, and ItemFault reads those reports by position. Products are matched to IAI product and
 * size ids by GetProductsIds; the quantity methods take that list from the caller, then either set
 * quantities through Send in pages of page_size or move stock with receipt and issue documents.
 * Results are gathered per local id, with unknown products reported through NotFound instead of
 * thrown.
 */
using Broker.BrokerTypes;
using IAIHTTP.com.iai.orders.get;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace IAIHTTP.IAI
{
    /// <summary>
    /// Client of the IAI shop gates (https://{IAI_ShopUrl}/api/?gate=area/method/version/json).
    /// Every request is a JSON POST {authenticate{userLogin, authenticateKey}, params{...}}; every
    /// answer carries errors{faultCode, faultString} and Results[].
    /// </summary>
    public class IAIHTTPClient : IDisposable
    {
        /// <summary>
        /// Gate paths that GateUrl puts after '?gate=' and before '/json'; each public method picks
        /// the gate of its area.
        /// </summary>
        const string gate_orders_get = "orders/get/107";
        const string gate_orders_update = "orders/update/107";
        const string gate_orders_documents_add = "orders/documents/add/107";
        const string gate_products_ids = "products/getIdBySizecode/107";
        const string gate_products_update = "products/update/107";
        const string gate_stocks_get = "productsStocks/get/107";
        const string gate_stocks_update = "productsStocks/update/107";
        const string gate_documents_add = "stocksDocuments/add/107";
        const string gate_documents_products = "stocksDocuments/addProducts/107";
        const string gate_documents_confirm = "stocksDocuments/confirm/107";
        /// <summary>
        /// Largest page the orders gate returns.
        /// </summary>
        const int page_size = 100;
        /// <summary>
        /// Language id that LangData puts in every multilingual field, so names and descriptions
        /// are written in this one language only.
        /// </summary>
        const string lang = "pol";

        /// <summary>
        /// Read on every request, so a change to its values takes effect on the next call.
        /// </summary>
        Context context;

        public IAIHTTPClient(Context context)
        {
            this.context = context;
        }

        public void Dispose()
        {
        }

        #region Gate

        string GateUrl(string gate)
        {
            var url = (context.shop_url ?? "").Trim().TrimEnd('/');
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                url = "https://" + url;
            return url + "/api/?gate=" + gate + "/json";
        }

        /// <summary>
        /// Lowercase hex of the SHA-1 of the UTF-8 bytes, two characters per byte, 40 in all;
        /// AuthenticateKey nests it twice.
        /// </summary>
        static string Sha1(string text)
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// The key changes daily: sha1(yyyyMMdd + sha1(password)).
        /// </summary>
        string AuthenticateKey()
        {
            // Recomputed on each call from the local date; a null password is hashed as the empty
            // string.
            return Sha1(DateTime.Now.ToString("yyyyMMdd") + Sha1(context.password ?? ""));
        }

        /// <summary>
        /// Sends one request and returns the answer; a fault other than 2 (no results) throws with
        /// the gate's message.
        /// </summary>
        JObject Call(string gate, object parameters)
        {
            // The member is written @params because params is a C# keyword; the JSON name stays
            // params.
            var request = new
            {
                authenticate = new { userLogin = context.user_name, authenticateKey = AuthenticateKey() },
                @params = parameters
            };
            // Null members are left out of the body, so optional values set to null, such as
            // orderSource, orderStatus or apiFlag, are not sent at all.
            string body = JsonConvert.SerializeObject(request, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            string answer;
            using (var wc = new WebClient())
            {
                // UTF-8 applies both to the body sent and to decoding the answer, matching the
                // charset in the header.
                wc.Encoding = Encoding.UTF8;
                wc.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                wc.Headers[HttpRequestHeader.Accept] = "application/json";
                // UploadString throws a WebException on an HTTP error status, so only successful
                // answers reach the fault check below.
                answer = wc.UploadString(GateUrl(gate), "POST", body);
            }
            var response = JObject.Parse(answer);
            // A missing errors object or faultCode counts as 0, which is success.
            int fault = response["errors"]?["faultCode"]?.Value<int?>() ?? 0;
            // With code 2 the answer is returned as it is, and its Results may be absent; callers
            // treat that as an empty list.
            if (fault != 0 && fault != 2)
                throw new Exception(string.Format("IAI {0}: [{1}] {2}", gate, fault, response["errors"]?["faultString"]));
            return response;
        }

        /// <summary>
        /// Message of the i-th result of an update gate, or null when that item went through.
        /// </summary>
        static string ItemFault(JObject response, int i)
        {
            // Results are matched by position, so the i-th result must belong to the i-th item
            // sent; a missing array or index gives null, which counts as success.
            var item = (response["Results"] as JArray)?.ElementAtOrDefault(i);
            int fault = item?["faultCode"]?.Value<int?>() ?? 0;
            return fault == 0 ? null : string.Format("[{0}] {1}", fault, item["faultString"]);
        }

        #endregion

        #region Orders

        /// <summary>
        /// Orders in the given statuses, page by page, until limit orders are read or the pages
        /// run out. IAI_OrderSourceFilter limits them to the named auction services.
        /// </summary>
        public IEnumerable<ResultType> GetOrderList(IEnumerable<string> statuses, int limit)
        {
            // With limit 0 or below the loop never runs and no request is made.
            var result = new List<ResultType>();
            // Names may be split by ',' or ';' with spaces around them; for example 'allegro;
            // ebay,' gives allegro and ebay, and empty entries are dropped.
            var sources = (context.order_source_filter ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            for (int page = 0; result.Count < limit; page++)
            {
                // Each page asks for at most 100 orders. With limit 250, pages 0, 1 and 2 are
                // read, and Take trims the third to the 50 still needed. With no sources,
                // orderSource is null and left out, so every source is returned.
                var response = Call(gate_orders_get, new
                {
                    ordersStatuses = statuses.ToArray(),
                    orderSource = sources.Any() ? new { auctionsParams = new { auctionsServicesNames = sources } } : null,
                    resultsPage = page,
                    resultsLimit = Math.Min(page_size, limit)
                });
                // Missing Results count as an empty page.
                var orders = response["Results"]?.ToObject<List<ResultType>>() ?? new List<ResultType>();
                result.AddRange(orders.Take(limit - result.Count));
                // Stops on an empty page or when the next page number reaches resultsNumberPage; a
                // missing page count is taken as 0, which stops after the first page.
                if (orders.Count == 0 || page + 1 >= (response["resultsNumberPage"]?.Value<int?>() ?? 0))
                    break;
            }
            return result;
        }

        /// <summary>
        /// Orders by serial number, in pages of 100 numbers.
        /// </summary>
        public IEnumerable<ResultType> GetOrdersById(List<long> ids)
        {
            var result = new List<ResultType>();
            // An empty id list makes no request, and 250 ids take three calls of 100, 100 and 50.
            for (int i = 0; i < ids.Count; i += page_size)
            {
                // resultsLimit equals the batch size so one page holds every requested number; no
                // further pages are read.
                var response = Call(gate_orders_get, new { ordersSerialNumbers = ids.Skip(i).Take(page_size).ToArray(), resultsLimit = page_size });
                result.AddRange(response["Results"]?.ToObject<List<ResultType>>() ?? new List<ResultType>());
            }
            return result;
        }

        /// <summary>
        /// The gates have no status list; these are IAI's fixed status codes.
        /// </summary>
        public IEnumerable<IdNamePair> GetOrderStatuses()
        {
            // Built anew on each call without any request to the shop.
            return new[]
            {
                new IdNamePair("new", "Nowe (nieobsłużone)"),
                new IdNamePair("payment_waiting", "Oczekuje na płatność"),
                new IdNamePair("delivery_waiting", "Oczekuje na dostawę"),
                new IdNamePair("on_order", "W realizacji"),
                new IdNamePair("packed", "W trakcie kompletowania"),
                new IdNamePair("ready", "Gotowe do wysłania"),
                new IdNamePair("suspended", "Wstrzymane"),
                new IdNamePair("finished", "Wysłane"),
                new IdNamePair("finished_ext", "Obsłużone w programie zewnętrznym"),
                new IdNamePair("returned", "Zwrócone"),
                new IdNamePair("canceled", "Anulowane przez klienta"),
                new IdNamePair("false", "Fałszywe"),
                new IdNamePair("lost", "Zagubione"),
                new IdNamePair("joined", "Połączone")
            };
        }

        /// <summary>
        /// Changes the status (when given), flags the order as registered (markImported) and
        /// writes the note for the outside program (when given).
        /// </summary>
        public void UpdateOrder(long orderSerial, string status, bool markImported, string note)
        {
            // One order per call. A null status or note, or a false markImported, leaves that
            // member out of the body through Call's null handling.
            var response = Call(gate_orders_update, new
            {
                orders = new[] { new { orderSerialNumber = orderSerial, orderStatus = status, apiFlag = markImported ? "registered" : null, apiNoteToOrder = note } }
            });
            // The order's own fault is in Results[0]; a fault of the whole request has already
            // thrown inside Call.
            var fault = ItemFault(response, 0);
            if (fault != null) throw new Exception(fault);
        }

        /// <summary>
        /// Reads one order to prove the address and credentials; returns the gate version.
        /// </summary>
        public string Test()
        {
            // Only a fault other than 2 throws from Call, so a shop with no orders still passes.
            Call(gate_orders_get, new { resultsPage = 0, resultsLimit = 1 });
            return gate_orders_get;
        }

        /// <summary>
        /// Attaches each PDF to its order as a VAT invoice.
        /// </summary>
        public CommandResults UploadInvoices(List<OrderInvoice> invoices)
        {
            var results = new CommandResults();
            foreach (var invoice in invoices)
            {
                // Starts as a success and is overwritten by the item fault or the caught
                // exception, so one failing invoice does not stop the others.
                var result = new CommandResult { id = invoice.order_id, success = true };
                try
                {
                    // The PDF bytes go as Base64, and local_invoice_number becomes the document
                    // name.
                    var response = Call(gate_orders_documents_add, new
                    {
                        documents = new[] { new { orderSerialNumber = invoice.order_id, name = invoice.local_invoice_number, pdfBase64 = Convert.ToBase64String(invoice.pdfInvoce), type = "vat_invoice" } }
                    });
                    result.message = ItemFault(response, 0);
                    result.success = result.message == null;
                }
                catch (Exception ex)
                {
                    result.success = false;
                    result.message = ex.Message;
                }
                results.Results.Add(result);
            }
            return results;
        }

        #endregion

        #region Products

        /// <summary>
        /// Resolves each product's symbol (index or outside-system code, IdFieldShop) to the IAI
        /// product and size; a symbol the shop does not know is left out.
        /// </summary>
        public List<ProductSizeIdent> GetProductsIds(List<Product> products)
        {
            // Blank symbols are skipped and duplicates are sent once, so products sharing a symbol
            // all map to the same IAI size.
            var codes = products.Where(p => !string.IsNullOrWhiteSpace(p.symbol)).Select(p => p.symbol).Distinct().ToList();
            var found = new Dictionary<string, JToken>();
            for (int i = 0; i < codes.Count; i += page_size)
            {
                // type selects the code the shop matches against: codeExtern for SizeCodeExternal,
                // index otherwise.
                var response = Call(gate_products_ids, new
                {
                    codes = codes.Skip(i).Take(page_size).ToArray(),
                    type = context.sku_field == Context.SkuFields.SizeCodeExternal ? "codeExtern" : "index"
                });
                // Keyed by the code the shop returns; codes it does not return stay absent.
                foreach (var r in response["Results"] ?? new JArray())
                    found[(string)r["code"]] = r;
            }
            // The dictionary lookup is exact and case-sensitive, so a code returned in a form
            // other than the symbol sent leaves the product out.
            return products.Where(p => p.symbol != null && found.ContainsKey(p.symbol))
                .Select(p => new ProductSizeIdent { local_id = p.local_id.Value, productId = (int)found[p.symbol]["productId"], sizeId = (string)found[p.symbol]["sizeId"] })
                .ToList();
        }

        /// <summary>
        /// Products without an entry in ids, compared by local id, each get a failed result naming
        /// their symbol; callers use this to report what GetProductsIds left out.
        /// </summary>
        static IEnumerable<CommandResult> NotFound(IEnumerable<Product> products, List<ProductSizeIdent> ids)
        {
            return products.Where(p => !ids.Any(i => i.local_id == p.local_id.Value))
                .Select(p => new CommandResult { id = p.local_id.Value, success = false, message = string.Format("Nie znaleziono produktu o symbolu '{0}'", p.symbol) });
        }

        /// <summary>
        /// Gives, for example, {productNamesLangData:[{langId:'pol',productName:value}]}; a JObject
        /// lets the list and field names vary, which an anonymous type cannot.
        /// </summary>
        static object LangData(string list, string field, string value)
        {
            return new JObject { [list] = new JArray(new JObject { ["langId"] = lang, [field] = value }) };
        }

        /// <summary>
        /// Sends the chosen product fields (quantities go through UpdateQuantities*). One result
        /// per product, keyed by its local id.
        /// </summary>
        public IEnumerable<CommandResult> UpdateProducts(List<Product> products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_categories, bool update_weight, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer)
        {
            // Not-found products come first, followed by one result per sent product from Send.
            var ids = GetProductsIds(products);
            var results = NotFound(products, ids).ToList();
            var items = new List<Tuple<long, Dictionary<string, object>>>();
            foreach (var id in ids)
            {
                // ids were built from this list, so First finds the product whose local id was
                // resolved.
                var p = products.First(x => x.local_id.Value == id.local_id);
                // productId is always sent, and each flag adds only its own members, so fields
                // whose flag is false are absent from the request.
                var data = new Dictionary<string, object> { ["productId"] = id.productId };
                if (update_name) data["productNames"] = LangData("productNamesLangData", "productName", p.name);
                if (update_desc) data["productLongDescriptions"] = LangData("productLongDescriptionsLangData", "productLongDescription", p.description);
                if (update_short_desc) data["productDescriptions"] = LangData("productDescriptionsLangData", "productDescription", p.short_description);
                if (update_price && p.Price != null)
                {
                    // The retail price is sent gross, together with the VAT rate.
                    data["productRetailPrice"] = p.Price.price_gross;
                    data["productVat"] = p.Price.vat_rate;
                }
                // Only the first category is sent; a null or empty list leaves categoryId out.
                if (update_categories && p.categories != null && p.categories.Any()) data["categoryId"] = p.categories.First();
                // A null weight is sent as 0.
                if (update_weight) data["productWeight"] = p.weight.GetValueOrDefault();
                // enabled becomes the 'y' or 'n' visibility value.
                if (update_status) data["productVisible"] = p.enabled ? "y" : "n";
                if (update_attributes && p.attributes != null)
                    data["productParameters"] = p.attributes.Select(a => new { parameterName = a.id, parameterValue = a.name }).ToArray();
                // The EAN is written to the producer code of the size found for the symbol.
                if (update_ean) data["productSizes"] = new[] { new { sizeId = id.sizeId, productSizeCodeProducer = p.ean } };
                if (update_manufacturer) data["producerName"] = p.manufacturer;
                items.Add(Tuple.Create(id.local_id, data));
            }
            results.AddRange(Send(gate_products_update, items));
            return results;
        }

        /// <summary>
        /// Sends the items in pages of 100 as params.products; one result per item.
        /// </summary>
        IEnumerable<CommandResult> Send(string gate, List<Tuple<long, Dictionary<string, object>>> items)
        {
            var results = new List<CommandResult>();
            // A page whose call throws marks each of its items with that message, and later pages
            // are still sent; with 250 items, a failure in the second call fails only items 100 to
            // 199.
            for (int i = 0; i < items.Count; i += page_size)
            {
                var page = items.Skip(i).Take(page_size).ToList();
                try
                {
                    var response = Call(gate, new { products = page.Select(t => t.Item2).ToArray() });
                    // n is the item's index within the page, matching the positional lookup in
                    // ItemFault.
                    results.AddRange(page.Select((t, n) => new CommandResult { id = t.Item1, message = ItemFault(response, n) }));
                }
                catch (Exception ex)
                {
                    results.AddRange(page.Select(t => new CommandResult { id = t.Item1, message = ex.Message }));
                }
            }
            // success is set in one pass afterwards and is true exactly when no message was
            // recorded.
            results.ForEach(r => r.success = r.message == null);
            return results;
        }

        /// <summary>
        /// Sets each size's quantity in stock IAI_StockId.
        /// </summary>
        public IEnumerable<CommandResult> UpdateQuantities(List<Product> products, List<ProductSizeIdent> ids)
        {
            // One item per size, carrying the quantity for stock_id only.
            var items = ids.Select(id => Tuple.Create(id.local_id, new Dictionary<string, object>
            {
                ["productId"] = id.productId,
                ["sizes"] = new[] { new { sizeId = id.sizeId, stocks = new[] { new { stock_id = context.stock_id, productSizeQuantity = Quantity(products, id) } } } }
            })).ToList();
            // Not-found results come first, then Send's results in the order of ids.
            return NotFound(products, ids).Concat(Send(gate_stocks_update, items)).ToList();
        }

        static decimal Quantity(List<Product> products, ProductSizeIdent id)
        {
            // A null quantity is sent as 0. First needs a product with the id's local id, which
            // ids built by GetProductsIds from the same list have.
            return products.First(p => p.local_id.Value == id.local_id).quantity ?? 0;
        }

        /// <summary>
        /// Brings the stock to each product's quantity through documents: reads the current
        /// quantities, puts the rises on a receipt (pz) and the falls on an issue (rw), then
        /// confirms both.
        /// </summary>
        public IEnumerable<CommandResult> UpdateQuantitiesByDocuments(List<Product> products, List<ProductSizeIdent> ids)
        {
            var results = NotFound(products, ids).ToList();
            // Current stock keyed 'productId/sizeId', for example '12/3' for product 12, size 3.
            var current = new Dictionary<string, decimal>();
            try
            {
                for (int i = 0; i < ids.Count; i += page_size)
                {
                    var response = Call(gate_stocks_get, new { stockId = context.stock_id, products = ids.Skip(i).Take(page_size).Select(id => new { id.productId, id.sizeId }).ToArray() });
                    // A missing quantity counts as 0.
                    foreach (var r in response["Results"] ?? new JArray())
                        current[r["productId"] + "/" + r["sizeId"]] = r["quantity"]?.Value<decimal?>() ?? 0;
                }
                // diff is the target minus the current quantity, with a size the gate did not
                // return taken as 0; target 5 and current 8 give -3, which goes on the issue as 3.
                var diffs = ids.Select(id => new { id, diff = Quantity(products, id) - (current.TryGetValue(id.productId + "/" + id.sizeId, out var q) ? q : 0) }).ToList();
                // Sizes already at their target succeed without being sent.
                results.AddRange(diffs.Where(d => d.diff == 0).Select(d => new CommandResult { id = d.id.local_id, success = true }));
                foreach (var type in new[] { "pz", "rw" })
                {
                    // pz takes the positive differences, rw the negative ones.
                    var lines = diffs.Where(d => type == "pz" ? d.diff > 0 : d.diff < 0).ToList();
                    // No document is created when nothing moves in that direction.
                    if (!lines.Any()) continue;
                    try
                    {
                        // The three calls must run in this order, because the id of the new
                        // document from Results[0] is needed both to add the lines and to confirm
                        // it.
                        var document = Call(gate_documents_add, new { type, stockId = context.stock_id });
                        var documentId = (int)document["Results"][0]["id"];
                        // Quantities are sent as absolute values; the direction comes from the
                        // document type.
                        Call(gate_documents_products, new { type, documentId, products = lines.Select(d => new { d.id.productId, d.id.sizeId, quantity = Math.Abs(d.diff) }).ToArray() });
                        Call(gate_documents_confirm, new { type, documentId });
                        results.AddRange(lines.Select(d => new CommandResult { id = d.id.local_id, success = true }));
                    }
                    catch (Exception ex)
                    {
                        // A failure here fails only this document's lines, and the other document
                        // type is still tried.
                        results.AddRange(lines.Select(d => new CommandResult { id = d.id.local_id, success = false, message = ex.Message }));
                    }
                }
            }
            catch (Exception ex)
            {
                results.AddRange(ids.Select(id => new CommandResult { id = id.local_id, success = false, message = ex.Message }));
            }
            return results;
        }

        #endregion
    }

    /// <summary>
    /// Product and size in IAI for one Broker product (local_id) found by its symbol.
    /// </summary>
    public class ProductSizeIdent
    {
        /// <summary>
        /// Broker product id used to match results and quantities back to products.
        /// </summary>
        public long local_id { get; set; }
        public int productId { get; set; }
        /// <summary>
        /// Kept as the string the gate returns and sent back unchanged as sizeId.
        /// </summary>
        public string sizeId { get; set; }
    }
}
