// Stands in for the Telvatro shop's SOAP web API that 011_MeldaRo calls at {TelvatroServiceUrl}/backend.php/{module}/soap
// (served here as /telvatro/backend.php/{module}/soap): SOAP 1.1 rpc/encoded, namespace urn:StWebApi, one SOAPAction for
// every operation, so each call is told by the name of its body element. doLogin checks the pair in credentials.json
// and gives a session hash; every other call must carry it in _session_hash. A wrong pair, a missing session, an unknown
// id or code get a SOAP fault (an unknown id or code: "Błędny numer ID.", as the client expects).
// Collections (JSON arrays in its data folder): orders (the fields of GetOrder, with their "products" and "payments"
// lines), order_statuses, users, payment_types, products, options, images, taxes, categories, producers, currencies,
// prices. Lists are paged by _offset/_limit; orders are filtered by order_status_id and by their last change
// (updated_at, else created_at) within _modified_from.._modified_to; an order's change sets its updated_at.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Telvatro : IStubService
    {
        static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Enc = "http://schemas.xmlsoap.org/soap/encoding/";
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        static readonly XNamespace Api = "urn:StWebApi";

        readonly Collections data;
        readonly HashSet<string> sessions = new HashSet<string>();

        public Telvatro(string dir)
        {
            data = new Collections(dir);
        }

        class Fault : Exception
        {
            public Fault(string message) : base(message) { }
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var body = XDocument.Parse(Collections.Body(context)).Root.Element(Env + "Body");
            var call = body.Elements().First();
            var part = call.Elements().First();
            var href = (string)part.Attribute("href");
            if (href != null)
                part = body.Elements().First(e => (string)e.Attribute("id") == href.TrimStart('#'));
            var request = part.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            XElement answer;
            try
            {
                lock (data)
                    answer = new XElement(Api + call.Name.LocalName + "Response", Answer(call.Name.LocalName, request));
            }
            catch (Fault fault)
            {
                context.Response.StatusCode = 500;
                answer = new XElement(Env + "Fault", new XElement("faultcode", "SOAP-ENV:Server"), new XElement("faultstring", fault.Message));
            }
            var envelope = new XElement(Env + "Envelope",
                new XAttribute(XNamespace.Xmlns + "SOAP-ENV", Env), new XAttribute(XNamespace.Xmlns + "SOAP-ENC", Enc),
                new XAttribute(XNamespace.Xmlns + "xsi", Xsi), new XAttribute(XNamespace.Xmlns + "ns1", Api),
                new XAttribute(Env + "encodingStyle", Enc.NamespaceName), new XElement(Env + "Body", answer));
            StubHost.Reply(context, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting)));
        }

        XElement Answer(string operation, Dictionary<string, string> request)
        {
            string value;
            Func<string, string> field = name => request.TryGetValue(name, out value) ? value : null;
            if (operation == "doLogin")
            {
                if (!data["credentials"].Any(c => (string)c["username"] == field("username") && (string)c["password"] == field("password")))
                    throw new Fault("Błędny login lub hasło.");
                var hash = Guid.NewGuid().ToString("N");
                sessions.Add(hash);
                return Struct(operation, new JObject { ["hash"] = hash });
            }
            if (field("_session_hash") == null || !sessions.Contains(field("_session_hash")))
                throw new Fault("Sesja wygasła lub jest nieprawidłowa.");
            var id = field("id");
            var now = DateTime.Now.ToString("s");
            switch (operation)
            {
                case "clearCache":
                    return Struct(operation, new JObject());
                case "GetOrderList":
                    DateTime from = field("_modified_from") == null ? DateTime.MinValue : DateTime.Parse(field("_modified_from"), null, DateTimeStyles.RoundtripKind);
                    DateTime to = field("_modified_to") == null ? DateTime.MaxValue : DateTime.Parse(field("_modified_to"), null, DateTimeStyles.RoundtripKind);
                    return Page(operation, request, data.List("orders", new Dictionary<string, string> { { "order_status_id", field("order_status_id") } })
                        .Where(o => (DateTime)(o["updated_at"] ?? o["created_at"]) >= from && (DateTime)(o["updated_at"] ?? o["created_at"]) <= to)
                        .Select(o => new JObject(o) { ["order_user_data_billing_full_name"] = (o["order_user_data_billing_name"] + " " + o["order_user_data_billing_surname"]).Trim() }));
                case "GetOrder":
                    return Struct(operation, Find("orders", id));
                case "GetOrderProductList":
                    return Page(operation, request, Find("orders", field("order_id"))["products"] ?? new JArray());
                case "GetOrderPayment":
                    return Page(operation, request, Find("orders", field("order_id"))["payments"] ?? new JArray());
                case "UpdateOrder":
                    Find("orders", id);
                    return Struct(operation, data.Update("orders", id, new JObject { ["merchant_notes"] = field("merchant_notes"), ["updated_at"] = now }));
                case "UpdateOrderStatus":
                    Find("orders", id);
                    Find("order_statuses", field("order_status_id"));
                    return Struct(operation, data.Update("orders", id, new JObject { ["order_status_id"] = field("order_status_id"), ["updated_at"] = now }));
                case "GetUser":
                    return Struct(operation, Find("users", id));
                case "GetOrderStatusList":
                    return Page(operation, request, data["order_statuses"]);
                case "GetPaymentTypeList":
                    return Page(operation, request, data["payment_types"]);
                case "GetCategoryList":
                    return Page(operation, request, data["categories"]);
                case "GetCurrencyList":
                    return Page(operation, request, data["currencies"]);
                case "GetProducerList":
                    return Page(operation, request, data["producers"]);
                case "GetTaxList":
                    return Page(operation, request, data["taxes"]);
                case "GetProductList":
                    return Page(operation, request, data["products"]);
                case "AddProducer":
                    return Struct(operation, data.Insert("producers", new JObject { ["name"] = field("name") }));
                case "GetProductOptionsList":
                    return Page(operation, request, data.List("options", new Dictionary<string, string> { { "code", field("product_code") }, { "product_id", field("product_id") } }));
                case "GetProductByCode":
                    return Struct(operation, ByCode(field("code")));
                case "GetProduct":
                    return Struct(operation, Find("products", id));
                case "AddProduct":
                    var added = data.Insert("products", new JObject());
                    return Struct(operation, SetProduct(added, request));
                case "UpdateProductByCode":
                    return Struct(operation, SetProduct(ByCode(field("code")), request));
                case "UpdateProduct":
                    return Struct(operation, SetProduct(Find("products", id), request));
                case "UpdateProductOption":
                    var option = Find("options", field("option_id"));
                    option.Merge(Fields(request, "stock", "man_code", "old_price", "price", "is_stock_enabled"));
                    return Struct(operation, option);
                case "AssignProductToCategory":
                    var product = Find("products", id);
                    Find("categories", field("category_id"));
                    product["categories"] = new JArray((product["categories"] ?? new JArray()).Concat(new[] { new JValue(field("category_id")) }).Distinct(JToken.EqualityComparer));
                    return Struct(operation, product);
                case "GetProductImageList":
                    return Page(operation, request, data.List("images", new Dictionary<string, string> { { "product_id", field("product_id") } }));
                case "AddProductImage":
                    Find("products", field("product_id"));
                    return Struct(operation, data.Insert("images", Fields(request, "product_id", "image", "image_filename", "is_default")));
                case "DeleteProductImage":
                    data["images"].Remove(Find("images", id));
                    return Struct(operation, new JObject { ["id"] = id });
                case "GetProductPriceList":
                    return Page(operation, request, data.List("prices", new Dictionary<string, string> { { "product_id", field("product_id") } }));
                case "DeleteProductPrice":
                    data["prices"].RemoveAll(p => (string)p["product_id"] == field("product_id") && (string)p["currency_id"] == field("currency_id"));
                    return Struct(operation, new JObject());
                case "AddProductPrice":
                    Find("currencies", field("currency_id"));
                    return Struct(operation, data.Insert("prices", Fields(request, "product_id", "currency_id", "price", "tax_id")));
            }
            throw new Fault("Nieznana operacja " + operation);
        }

        JObject Find(string name, string id)
        {
            var item = id == null ? null : data.Get(name, id);
            if (item == null)
                throw new Fault("Błędny numer ID.");
            return item;
        }

        JObject ByCode(string code)
        {
            var product = data.List("products", new Dictionary<string, string> { { "code", code ?? "" } }).FirstOrDefault();
            if (product == null)
                throw new Fault("Błędny numer ID.");
            return product;
        }

        static JObject Fields(Dictionary<string, string> request, params string[] names)
        {
            return new JObject(names.Where(request.ContainsKey).Select(n => new JProperty(n, request[n])));
        }

        // Writes the product fields the request carries; the tax gives the VAT rate, and the net or gross price that was
        // not sent follows from the one that was.
        JObject SetProduct(JObject product, Dictionary<string, string> request)
        {
            product.Merge(Fields(request, "name", "code", "description", "short_description", "active", "tax_id", "producer_id", "category_id", "man_code",
                "stock", "weight", "width", "height", "depth", "price", "price_brutto", "old_price", "old_price_brutto", "wholesale_a_netto", "wholesale_b_netto", "wholesale_c_netto", "url"));
            if (request.ContainsKey("tax_id"))
                product["vat"] = Find("taxes", request["tax_id"])["vat"];
            var rate = 1 + ((double?)product["vat"] ?? 0) / 100;
            if (request.ContainsKey("price_brutto") && !request.ContainsKey("price"))
                product["price"] = Math.Round(double.Parse(request["price_brutto"], CultureInfo.InvariantCulture) / rate, 2);
            if (request.ContainsKey("price") && !request.ContainsKey("price_brutto"))
                product["price_brutto"] = Math.Round(double.Parse(request["price"], CultureInfo.InvariantCulture) * rate, 2);
            return product;
        }

        // The items from _offset, at most _limit of them, as a SOAP-encoded array.
        static XElement Page(string operation, Dictionary<string, string> request, IEnumerable<JToken> items)
        {
            string offset, limit;
            var page = items.Skip(request.TryGetValue("_offset", out offset) ? int.Parse(offset) : 0);
            if (request.TryGetValue("_limit", out limit))
                page = page.Take(int.Parse(limit));
            var list = page.ToList();
            var type = "ns1:" + operation + "Response";
            return new XElement(operation + "Response", new XAttribute(Xsi + "type", "SOAP-ENC:Array"), new XAttribute(Enc + "arrayType", type + "[" + list.Count + "]"),
                list.Select(i => Struct("item", (JObject)i, type)));
        }

        // An item's plain fields as the struct the operation answers.
        static XElement Struct(string operation, JObject item, string type = null)
        {
            return new XElement(type == null ? operation + "Response" : operation, new XAttribute(Xsi + "type", type ?? "ns1:" + operation + "Response"),
                item.Properties().Where(p => p.Value is JValue && p.Value.Type != JTokenType.Null).Select(p => new XElement(p.Name, Text(p.Value))));
        }

        static string Text(JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Date: return ((DateTime)value).ToString("s");
                case JTokenType.Boolean: return (bool)value ? "true" : "false";
                case JTokenType.String: return (string)value;
                default: return value.ToString(Formatting.None);
            }
        }
    }
}
