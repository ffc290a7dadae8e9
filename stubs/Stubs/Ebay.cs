// Stands in for eBay's Trading API (the XML API at Ebay_ServerUrl that the eBay SDK stand-in calls): a POST of
// "<Call>Request" XML named in X-EBAY-API-CALL-NAME, answered with "<Call>Response" and its Ack. The
// RequesterCredentials token must be one in users.json [{UserID, eBayAuthToken}];
// a wrong one, an unknown call or id gets Ack Failure with the API's error. Calls: GetOrders (CreateTimeFrom/To,
// OrderStatus, SortingOrder, or OrderIDArray; Pagination), GetItem, CompleteSale (Paid, Shipped: kept on the
// order and shown by the next GetOrders). Orders and items are orders.json and items.json in its data folder, objects
// in the Trading API's element shape (repeated elements as arrays, "@currencyID" an attribute, "#text" the value),
// kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Ebay : IStubService
    {
        static readonly XNamespace Ns = "urn:ebay:apis:eBLBaseComponents";
        readonly Collections data;

        public Ebay(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var call = context.Request.Headers["X-EBAY-API-CALL-NAME"] ?? "";
            var request = XDocument.Parse(Collections.Body(context)).Root;
            var token = (string)request.Element(Ns + "RequesterCredentials")?.Element(Ns + "eBayAuthToken");
            var user = token == null ? null : data.Get("users", token, "eBayAuthToken");
            var response = new XElement(Ns + (call + "Response"), new XElement(Ns + "Timestamp", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")));
            object[] content;
            lock (data)
                content = user == null ? Error("931", "Auth token is invalid.", "Validation of the authentication token in API request failed.")
                    : Answer(call, request);
            response.Add(new XElement(Ns + "Ack", content.OfType<XElement>().Any(e => e.Name == Ns + "Errors") ? "Failure" : "Success"), content,
                new XElement(Ns + "Version", context.Request.Headers["X-EBAY-API-COMPATIBILITY-LEVEL"]));
            context.Response.StatusCode = 200;
            StubHost.Reply(context, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting)));
        }

        object[] Answer(string call, XElement request)
        {
            switch (call)
            {
                case "GetOrders":
                    return GetOrders(request);
                case "GetItem":
                    var item = data.Get("items", (string)request.Element(Ns + "ItemID"), "ItemID");
                    return item == null ? Error("17", "This item cannot be accessed.", "This item cannot be accessed because the listing has been deleted or you are not the seller.")
                        : new object[] { Xml("Item", item) };
                case "CompleteSale":
                    return CompleteSale(request);
            }
            return Error("2", "Unsupported API call.", "The API call \"" + call + "\" is invalid or not supported in this release.");
        }

        // By OrderIDArray, else by the creation time window and the order status (All: any), sorted by creation time;
        // then the page asked (100 a page unless EntriesPerPage says).
        object[] GetOrders(XElement request)
        {
            IEnumerable<JObject> orders;
            var ids = request.Element(Ns + "OrderIDArray");
            if (ids != null)
            {
                var wanted = ids.Elements(Ns + "OrderID").Select(e => e.Value).ToList();
                orders = data.List("orders").Where(o => wanted.Contains((string)o["OrderID"]));
            }
            else
            {
                var from = Time(request, "CreateTimeFrom") ?? DateTime.MinValue;
                var to = Time(request, "CreateTimeTo") ?? DateTime.MaxValue;
                var status = (string)request.Element(Ns + "OrderStatus") ?? "All";
                orders = data.List("orders").Where(o => status == "All" || (string)o["OrderStatus"] == status)
                    .Where(o => Created(o) >= from && Created(o) <= to);
                orders = (string)request.Element(Ns + "SortingOrder") == "Descending" ? orders.OrderByDescending(Created) : orders.OrderBy(Created);
            }
            var all = orders.ToList();
            var pagination = request.Element(Ns + "Pagination");
            var perPage = (int?)pagination?.Element(Ns + "EntriesPerPage") ?? 100;
            var page = (int?)pagination?.Element(Ns + "PageNumber") ?? 1;
            var pages = (all.Count + perPage - 1) / perPage;
            return new object[]
            {
                new XElement(Ns + "PaginationResult", new XElement(Ns + "TotalNumberOfPages", pages), new XElement(Ns + "TotalNumberOfEntries", all.Count)),
                new XElement(Ns + "HasMoreOrders", page < pages ? "true" : "false"),
                new XElement(Ns + "OrderArray", all.Skip((page - 1) * perPage).Take(perPage).Select(o => Xml("Order", o))),
            };
        }

        // Paid sets PaidTime and the status InProcess, Shipped also ShippedTime and the status Shipped.
        object[] CompleteSale(XElement request)
        {
            var id = (string)request.Element(Ns + "OrderID");
            var order = data.Get("orders", id ?? "", "OrderID");
            if (order == null)
                return Error("21916", "Invalid OrderID.", "The OrderID \"" + id + "\" is invalid.");
            var now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
            if ((bool?)request.Element(Ns + "Paid") == true)
            {
                order["PaidTime"] = order["PaidTime"] ?? (JToken)now;
                if ((string)order["OrderStatus"] != "Shipped")
                    order["OrderStatus"] = "InProcess";
            }
            if ((bool?)request.Element(Ns + "Shipped") == true)
            {
                order["ShippedTime"] = order["ShippedTime"] ?? (JToken)now;
                order["OrderStatus"] = "Shipped";
            }
            return new object[0];
        }

        static DateTime? Time(XElement request, string name)
        {
            var e = request.Element(Ns + name);
            return e == null ? (DateTime?)null : XmlConvert.ToDateTime(e.Value, XmlDateTimeSerializationMode.Utc);
        }

        static DateTime Created(JObject order)
        {
            return ((DateTime)order["CreatedTime"]).ToUniversalTime();
        }

        static object[] Error(string code, string shortMessage, string longMessage)
        {
            return new object[]
            {
                new XElement(Ns + "Errors", new XElement(Ns + "ShortMessage", shortMessage), new XElement(Ns + "LongMessage", longMessage),
                    new XElement(Ns + "ErrorCode", code), new XElement(Ns + "SeverityCode", "Error"), new XElement(Ns + "ErrorClassification", "RequestError")),
            };
        }

        // An object in the API's element shape as that element, in the API's namespace.
        static XElement Xml(string name, JObject value)
        {
            var element = JsonConvert.DeserializeXNode(new JObject { [name] = value }.ToString()).Root;
            foreach (var e in element.DescendantsAndSelf())
                e.Name = Ns + e.Name.LocalName;
            return element;
        }
    }
}
