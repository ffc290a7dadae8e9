/*
 * Plain classes that Newtonsoft.Json maps to and from the JSON bodies of the Erpbox REST API, used
 * by ErpboxRestClient.Send for both requests and responses. Property names are lower camel case so
 * they line up with the JSON keys without attributes. Most types are only read from responses, but
 * Product is also sent. Its members are nullable so that, with the client's serializer settings
 * ignoring null values, a create, PATCH or PUT body carries only the fields chosen for it.
 */
using System;
using System.Collections.Generic;

namespace Erpbox
{
    /// <summary>
    /// Bodies of the Erpbox REST API (/rest/auth, /rest/api/orders, /rest/api/warehouse, /rest/api/media).
    /// </summary>
    public class ApiTypes
    {
        /// <summary>
        /// Response of /rest/auth/token/. RefreshToken copies all three members into the context.
        /// </summary>
        public class Token
        {
            public string accessToken { get; set; }
            /// <summary>
            /// A null expiry makes the next non-forced RefreshToken call refresh, because skipping
            /// needs a known expiry time.
            /// </summary>
            public DateTime? accessTokenExpireAt { get; set; }
            public string refreshToken { get; set; }
        }

        /// <summary>
        /// Error body: {message, code, description, errors[], field}.
        /// </summary>
        public class Error
        {
            /// <summary>
            /// GetMessage joins message, description, field and then each entry of errors with ":
            /// ", skipping blank ones. When none of them has text, the raw body is shown instead.
            /// </summary>
            public string message { get; set; }
            public string description { get; set; }
            public List<string> errors { get; set; }
            public string field { get; set; }
        }

        /// <summary>
        /// An entry of the /map/ dictionaries (statuses, payments, platforms).
        /// </summary>
        public class MapItem
        {
            /// <summary>
            /// Orders carry this id in status, paymentType and platformId. The client shows name to
            /// the user; key and description go only into an order's platform extended properties.
            /// </summary>
            public int id { get; set; }
            public string key { get; set; }
            public string name { get; set; }
            public string description { get; set; }
        }

        public class OrderList
        {
            public List<Order> orders { get; set; } = new List<Order>();
            /// <summary>
            /// The count for the whole query, not for this page. Paging loops stop once they hold
            /// this many items or get an empty page.
            /// </summary>
            public int totalCount { get; set; }
        }

        public class Order
        {
            /// <summary>
            /// A string id. The client derives the numeric Broker id from it with
            /// Order.ComputeSubIdHashCode and keeps the string itself as sub_id.
            /// </summary>
            public string id { get; set; }
            public int status { get; set; }
            public string idExternal { get; set; }
            public bool isInvoice { get; set; }
            public string customerLogin { get; set; }
            public int? paymentType { get; set; }
            public string originalCurrency { get; set; }
            public decimal originalAmountTotalWithTax { get; set; }
            public List<OrderItem> orderItems { get; set; } = new List<OrderItem>();
            /// <summary>
            /// When the invoice or delivery address is null, this customer address is used in its
            /// place to build that customer.
            /// </summary>
            public Address addressCustomer { get; set; }
            public Address addressDelivery { get; set; }
            public Address addressInvoice { get; set; }
            public List<OrderNote> orderNotes { get; set; }
            public List<Document> orderDocuments { get; set; }
            public DateTime? orderedAt { get; set; }
            public DateTime? createdAt { get; set; }
            public int? platformId { get; set; }
            public int? platformAccountId { get; set; }
        }

        public class OrderItem
        {
            /// <summary>
            /// Only TypeShipping is ever tested, so the client treats every other type value as a
            /// product line.
            /// </summary>
            public const int TypeProduct = 1;
            public const int TypeShipping = 2;

            public long? id { get; set; }
            public string sku { get; set; }
            public string ean { get; set; }
            public string originalName { get; set; }
            /// <summary>
            /// Gross unit price. A null tax becomes a VAT rate of 0 on the Broker position.
            /// </summary>
            public decimal originalPriceWithTax { get; set; }
            public decimal quantity { get; set; }
            public decimal? tax { get; set; }
            public int type { get; set; }
        }

        public class Address
        {
            /// <summary>
            /// A single full-name field. ToCustomer splits it at the first space into first and
            /// last name.
            /// </summary>
            public string name { get; set; }
            public string phone { get; set; }
            public string email { get; set; }
            public string streetName { get; set; }
            public string streetNumber { get; set; }
            public string city { get; set; }
            public string zipCode { get; set; }
            public string country { get; set; }
            /// <summary>
            /// Becomes the order's pickup point. Together with parcelName, when that is set, it
            /// also forms the note on the shipping line.
            /// </summary>
            public string parcelIdExternal { get; set; }
            public string parcelName { get; set; }
            public string companyTaxNumber { get; set; }
            public string companyName { get; set; }
        }

        public class OrderNote
        {
            public string comment { get; set; }
        }

        public class Document
        {
            public string number { get; set; }
        }

        public class Media
        {
            public string uuid { get; set; }
        }

        public class CategoryList
        {
            public List<Category> categories { get; set; } = new List<Category>();
        }

        public class Category
        {
            public int id { get; set; }
            public string name { get; set; }
            /// <summary>
            /// Only the first parent id is used. A null or empty list gives parent 0.
            /// </summary>
            public List<int> parentIds { get; set; }
        }

        public class ProductList
        {
            public List<Product> products { get; set; } = new List<Product>();
            public int totalCount { get; set; }
        }

        public class Product
        {
            /// <summary>
            /// Null in create bodies, where sku carries the symbol instead. Update bodies set this
            /// id and leave sku null.
            /// </summary>
            public long? id { get; set; }
            public string sku { get; set; }
            public string ean { get; set; }
            public string name { get; set; }
            /// <summary>
            /// Nullable so that a field not selected for an update stays null and is dropped from
            /// the serialized body.
            /// </summary>
            public decimal? quantity { get; set; }
            public decimal? priceWithTax { get; set; }
            public decimal? tax { get; set; }
            /// <summary>
            /// 1 is read as enabled (and as checked in product lists). ToApiProduct writes 1 or 0.
            /// </summary>
            public int? status { get; set; }
            public decimal? weight { get; set; }
            public string description { get; set; }
            public string shortDescription { get; set; }
            public List<int> categories { get; set; }
            public List<string> images { get; set; }
        }
    }
}
