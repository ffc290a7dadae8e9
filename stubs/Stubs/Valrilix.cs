// Stands in for the Valrilix shop's SOAP service (the Valrilix connector, settings ValrilixServiceUrl and ValrilixApiKey):
// POST {ValrilixServiceUrl}/Api.asmx, SOAP 1.1 document/literal wrapped in the namespace http://valrilix.pl/soapapi,
// the key in the ApiKey HTTP header, checked against the api_key entries of auth.json in its data folder (any other
// key gets a SOAP fault). Order states, orders and products (each with its OptionsList) are the arrays of states.json,
// orders.json and products.json there, with the service's element names as fields, kept in memory. It answers
// OrdersStatesList, OrdersList (InStateId, OrdersId, Page from 1, PageSize; 0 pages nothing), ProductsList (BaseSKU,
// BaseEAN), ProductAdd, AddBasicOption, OptionsStockAndPriceUpdate (by UpdateBySKU or UpdateByEAN), ProductUpdate
// (by ProductId) and OrderUpdate (NewStateId); fields sent empty (nil) stay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Valrilix : IStubService
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/", Api = "http://valrilix.pl/soapapi",
            Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        // Array fields and the element name of their items.
        static readonly Dictionary<string, string> Items = new Dictionary<string, string>
        {
            { "Items", "OrderItem" }, { "OptionsList", "ProductOption" }, { "ImagesList", "ProductImage" }, { "InStateId", "int" },
            { "OrdersId", "int" }, { "CategoryId", "int" }, { "RemoveCategoryId", "int" }, { "requests", "OptionUpdateRequest" },
            { "products", "ProductUpdateStruct" }
        };

        readonly Collections data;

        public Valrilix(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            if (path != "Api.asmx" || context.Request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 404;
                return;
            }
            var call = XDocument.Parse(Collections.Body(context)).Root.Element(Soap + "Body").Elements().First();
            var argument = call.Elements().FirstOrDefault();
            XElement answer;
            try
            {
                if (data.Get("auth", context.Request.Headers["ApiKey"] ?? "", "api_key") == null)
                    throw new ArgumentException("Nieprawidłowy klucz API");
                lock (data)
                    answer = Answer(call.Name.LocalName, argument == null ? null : Read(argument));
            }
            catch (ArgumentException ex)
            {
                context.Response.StatusCode = 500;
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message));
            }
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
                new XElement(Soap + "Body", answer));
            StubHost.Reply(context, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting)));
        }

        XElement Answer(string operation, JToken argument)
        {
            object result;
            switch (operation)
            {
                case "OrdersStatesList":
                    result = Many("OrderState", data["states"]);
                    break;
                case "OrdersList":
                    result = Many("Order", Page(argument, data["orders"].Where(o => Has(argument["InStateId"], o["StateId"]) && Has(argument["OrdersId"], o["OrderId"]))));
                    break;
                case "ProductsList":
                    result = Many("Product", Page(argument, data["products"].Where(p => Same(argument["BaseSKU"], p["BaseSKU"]) && Same(argument["BaseEAN"], p["BaseEAN"]))));
                    break;
                case "ProductAdd":
                    var product = (JObject)argument.DeepClone();
                    product["OptionsList"] = new JArray();
                    result = (string)data.Insert("products", product, "ProductId")["ProductId"];
                    break;
                case "AddBasicOption":
                    var owner = data.Get("products", argument["ProductId"], "ProductId") ?? throw new ArgumentException("Nie znaleziono produktu " + argument["ProductId"]);
                    var option = (JObject)argument.DeepClone();
                    option["OptionId"] = Options().Select(o => (long)o["OptionId"]).DefaultIfEmpty().Max() + 1;
                    ((JArray)owner["OptionsList"]).Add(option);
                    result = Fields(option);
                    break;
                case "OptionsStockAndPriceUpdate":
                    result = Many("OptionUpdateResponse", argument.Select(UpdateOption));
                    break;
                case "ProductUpdate":
                    result = Many("ProductUpdateResponse", argument.Select(UpdateProduct));
                    break;
                case "OrderUpdate":
                    var order = data.Get("orders", argument["OrderId"], "OrderId") ?? throw new ArgumentException("Nie znaleziono zamówienia " + argument["OrderId"]);
                    if ((string)argument["NewStateId"] != null && data.Get("states", argument["NewStateId"], "StateId") == null)
                        throw new ArgumentException("Nieznany status " + argument["NewStateId"]);
                    Set(order, argument, "NewStateId", "StateId");
                    return new XElement(Api + "OrderUpdateResponse");
                default:
                    throw new ArgumentException("Nieznana operacja " + operation);
            }
            return new XElement(Api + operation + "Response", new XElement(Api + operation + "Result", result));
        }

        IEnumerable<JObject> Options()
        {
            return data["products"].SelectMany(p => (p["OptionsList"] ?? new JArray()).Children<JObject>());
        }

        JObject UpdateOption(JToken request)
        {
            var option = Options().FirstOrDefault(o => (string)request["UpdateBySKU"] != null ? Same(request["UpdateBySKU"], o["SKU"]) : Same(request["UpdateByEAN"], o["EAN"]));
            if (option == null)
                return new JObject { ["ItemWasFound"] = false, ["SKU"] = request["UpdateBySKU"], ["EAN"] = request["UpdateByEAN"] };
            var changed = Set(option, request, "PriceGross", "PriceGross");
            var stockChanged = Set(option, request, "Stock", "Stock");
            return new JObject { ["ItemWasFound"] = true, ["ProductId"] = option["ProductId"], ["OptionId"] = option["OptionId"], ["SKU"] = option["SKU"],
                ["EAN"] = option["EAN"], ["StockChanged"] = stockChanged, ["FieldsChanged"] = changed };
        }

        JObject UpdateProduct(JToken request)
        {
            var product = data.Get("products", request["ProductId"], "ProductId");
            if (product == null)
                return new JObject { ["ItemWasFound"] = false, ["ProductId"] = request["ProductId"] };
            var changed = new[] { "Name", "ProducerName", "FullHtmlDescription", "ShortDescription", "Weight" }
                .Select(f => Set(product, request, f, f)).ToList();
            return new JObject { ["ItemWasFound"] = true, ["ProductId"] = product["ProductId"], ["BaseSKU"] = product["BaseSKU"], ["BaseEAN"] = product["BaseEAN"],
                ["FieldsChanged"] = changed.Any(c => c), ["HtmlDescriptionChanged"] = changed[2] };
        }

        // Copies a field that the request sends with a value; true when it was sent.
        static bool Set(JObject item, JToken request, string from, string to)
        {
            var value = request[from];
            if (value == null || value.Type == JTokenType.Null)
                return false;
            item[to] = value.DeepClone();
            return true;
        }

        // An empty or missing filter list lets everything through.
        static bool Has(JToken filter, JToken value)
        {
            return filter == null || !filter.Any() || filter.Any(f => (string)f == (string)value);
        }

        static bool Same(JToken filter, JToken value)
        {
            return (string)filter == null || (string)filter == (string)value;
        }

        static IEnumerable<JObject> Page(JToken query, IEnumerable<JObject> items)
        {
            int size = (int)query["PageSize"], page = Math.Max((int)query["Page"], 1);
            return size > 0 ? items.Skip((page - 1) * size).Take(size) : items;
        }

        static IEnumerable<XElement> Many(string item, IEnumerable<JObject> values)
        {
            return values.Select(v => new XElement(Api + item, Fields(v)));
        }

        // A JSON item as the elements of its fields; an array field holds one element per item.
        static IEnumerable<XElement> Fields(JObject item)
        {
            return item.Properties().Where(p => p.Value.Type != JTokenType.Null).Select(p => new XElement(Api + p.Name, p.Value is JArray
                ? p.Value.Select(i => i is JObject ? new XElement(Api + Items[p.Name], Fields((JObject)i)) : new XElement(Api + Items[p.Name], Text(i)))
                : p.Value is JObject ? (object)Fields((JObject)p.Value) : Text(p.Value)));
        }

        static string Text(JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Boolean: return (bool)value ? "true" : "false";
                case JTokenType.Date: return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
                default: return ((JValue)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        // A request element as JSON: text as a string, xsi:nil as null, an array field as an array, anything else an object.
        static JToken Read(XElement element)
        {
            if ((string)element.Attribute(Xsi + "nil") == "true")
                return JValue.CreateNull();
            if (!element.HasElements)
                return Items.ContainsKey(element.Name.LocalName) ? new JArray() : (JToken)element.Value;
            if (Items.ContainsKey(element.Name.LocalName))
                return new JArray(element.Elements().Select(Read));
            return new JObject(element.Elements().Select(e => new JProperty(e.Name.LocalName, Read(e))));
        }
    }
}
