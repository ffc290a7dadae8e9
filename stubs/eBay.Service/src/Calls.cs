// Stand-in for the eBay SDK for .NET (eBay.Service.Call): each call posts a Trading API XML
// request to ApiContext.EPSServerUrl and reads the XML reply.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;

namespace eBay.Service.Call
{
    public abstract class ApiCall
    {
        internal const string Ns = "urn:ebay:apis:eBLBaseComponents";

        public ApiContext ApiContext { get; set; }
        public DetailLevelCodeTypeCollection DetailLevelList { get; set; } = new DetailLevelCodeTypeCollection();

        protected ApiCall(ApiContext apiContext)
        {
            ApiContext = apiContext;
        }

        /// <summary>An element of the request, or nothing when the value is null.</summary>
        protected static XElement E(string name, object value)
        {
            if (value is DateTime date)
                value = date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
            return value == null ? null : new XElement(XName.Get(name, Ns), value);
        }

        /// <summary>
        /// Sends "{callName}Request" with the user token (when set), the detail levels and the
        /// given content; an Ack of Failure throws ApiException.
        /// </summary>
        protected T Execute<T>(string callName, params object[] content) where T : AbstractResponseType
        {
            var root = new XElement(XName.Get(callName + "Request", Ns));
            var token = ApiContext.ApiCredential?.eBayToken;
            if (!string.IsNullOrEmpty(token))
                root.Add(E("RequesterCredentials", E("eBayAuthToken", token)));
            root.Add(DetailLevelList.Select(d => E("DetailLevel", d)));
            root.Add(content);

            // Trading calls go to EPSServerUrl as plain XML with X-EBAY-API headers, whereas the
            // eBay SDK sends them as SOAP to its API server URL and uses EPSServerUrl for picture
            // uploads.
            var request = (HttpWebRequest)WebRequest.Create(ApiContext.EPSServerUrl);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["X-EBAY-API-CALL-NAME"] = callName;
            request.Headers["X-EBAY-API-SITEID"] = ((int)ApiContext.Site).ToString();
            request.Headers["X-EBAY-API-COMPATIBILITY-LEVEL"] = ApiContext.Version;
            var account = ApiContext.ApiCredential?.ApiAccount;
            if (account != null)
            {
                request.Headers["X-EBAY-API-DEV-NAME"] = account.Developer;
                request.Headers["X-EBAY-API-APP-NAME"] = account.Application;
                request.Headers["X-EBAY-API-CERT-NAME"] = account.Certificate;
            }
            var body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting));
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                var result = (T)new XmlSerializer(typeof(T), Ns).Deserialize(stream);
                if (result.Ack == "Failure")
                    throw new ApiException(string.Join("; ", result.Errors.Select(e => e.LongMessage ?? e.ShortMessage)));
                return result;
            }
        }
    }

    public class GetOrdersCall : ApiCall
    {
        public PaginationType Pagination { get; set; }
        public OrderStatusCodeType OrderStatus { get; set; }
        public SortOrderCodeType SortingOrder { get; set; }
        public StringCollection OrderIDList { get; set; }

        public GetOrdersCall(ApiContext apiContext) : base(apiContext)
        {
        }

        XElement PaginationElement()
        {
            if (Pagination == null)
                return null;
            return E("Pagination", new[] { Pagination.EntriesPerPageSpecified ? E("EntriesPerPage", Pagination.EntriesPerPage) : null, E("PageNumber", Pagination.PageNumber) });
        }

        /// <summary>Orders created between the dates; past the last page the collection is empty.</summary>
        public OrderTypeCollection GetOrders(DateTime CreateTimeFrom, DateTime CreateTimeTo, TradingRoleCodeType OrderRole, OrderStatusCodeType OrderStatus)
        {
            return Execute<GetOrdersResponseType>("GetOrders",
                E("CreateTimeFrom", CreateTimeFrom), E("CreateTimeTo", CreateTimeTo), E("OrderRole", OrderRole),
                E("OrderStatus", OrderStatus), E("SortingOrder", SortingOrder), PaginationElement()).OrderArray ?? new OrderTypeCollection();
        }

        public OrderTypeCollection GetOrders(StringCollection OrderIDList)
        {
            return Execute<GetOrdersResponseType>("GetOrders",
                E("OrderIDArray", OrderIDList.Select(id => E("OrderID", id))), PaginationElement()).OrderArray ?? new OrderTypeCollection();
        }
    }

    public class CompleteSaleCall : ApiCall
    {
        public string OrderID { get; set; }
        public bool Paid { get; set; }
        public bool Shipped { get; set; }

        public CompleteSaleCall(ApiContext apiContext) : base(apiContext)
        {
        }

        /// <summary>Null arguments and ListingType Unknown are left out of the request.</summary>
        public void CompleteSale(string ItemID, string TransactionID, FeedbackInfoType FeedbackInfo, bool Shipped, bool Paid, ListingTypeCodeType ListingType, ShipmentType Shipment, string OrderID, string OrderLineItemID)
        {
            // FeedbackInfo and Shipment are accepted but never put into the request, unlike the
            // eBay SDK, which sends them when they are given.
            Execute<CompleteSaleResponseType>("CompleteSale",
                E("ItemID", ItemID), E("TransactionID", TransactionID), E("OrderID", OrderID), E("OrderLineItemID", OrderLineItemID),
                ListingType == ListingTypeCodeType.Unknown ? null : E("ListingType", ListingType), E("Paid", Paid), E("Shipped", Shipped));
        }
    }

    public class GetItemCall : ApiCall
    {
        public GetItemCall(ApiContext apiContext) : base(apiContext)
        {
        }

        public ItemType GetItem(string ItemID)
        {
            return Execute<GetItemResponseType>("GetItem", E("ItemID", ItemID)).Item;
        }
    }

    public class GetUserCall : ApiCall
    {
        public GetUserCall(ApiContext apiContext) : base(apiContext)
        {
        }

        public UserType GetUser()
        {
            return Execute<GetUserResponseType>("GetUser").User;
        }
    }

    public class FetchTokenCall : ApiCall
    {
        public FetchTokenCall(ApiContext apiContext) : base(apiContext)
        {
        }

        public string FetchToken(string SessionID)
        {
            return Execute<FetchTokenResponseType>("FetchToken", E("SessionID", SessionID)).eBayAuthToken;
        }
    }

    public class GetSessionIDCall : ApiCall
    {
        public GetSessionIDCall(ApiContext apiContext) : base(apiContext)
        {
        }

        public string GetSessionID(string RuName)
        {
            return Execute<GetSessionIDResponseType>("GetSessionID", E("RuName", RuName)).SessionID;
        }
    }
}

namespace eBay.Service.Core.Soap
{
    /// <summary>The reply fields every call has: Ack (Success, Warning, Failure) and Errors.</summary>
    public class AbstractResponseType
    {
        /// <summary>
        /// Ack is a plain string that is compared with "Failure", whereas in the eBay SDK it is the
        /// AckCodeType enumeration.
        /// </summary>
        public string Ack;
        [XmlElement("Errors")] public System.Collections.Generic.List<ErrorType> Errors = new System.Collections.Generic.List<ErrorType>();
    }

    public class ErrorType
    {
        public string ShortMessage;
        public string LongMessage;
    }

    [XmlRoot("CompleteSaleResponse")]
    public class CompleteSaleResponseType : AbstractResponseType
    {
    }

    [XmlRoot("GetOrdersResponse")]
    public class GetOrdersResponseType : AbstractResponseType
    {
        [XmlArrayItem("Order")] public OrderTypeCollection OrderArray;
    }

    [XmlRoot("GetItemResponse")]
    public class GetItemResponseType : AbstractResponseType
    {
        public ItemType Item;
    }

    [XmlRoot("GetUserResponse")]
    public class GetUserResponseType : AbstractResponseType
    {
        public UserType User;
    }

    [XmlRoot("FetchTokenResponse")]
    public class FetchTokenResponseType : AbstractResponseType
    {
        public string eBayAuthToken;
    }

    [XmlRoot("GetSessionIDResponse")]
    public class GetSessionIDResponseType : AbstractResponseType
    {
        public string SessionID;
    }
}
