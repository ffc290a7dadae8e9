/*
 * Maps the orders list reply, and Order is shared with the single-order reply, so both paths read
 * the same shapes. Each order nests its customer, addresses, note attributes, line items and
 * shipping lines. Amounts come both as plain decimals and as price sets that hold shop money and
 * presentment money. The status property is computed from the cancel and close timestamps and is
 * marked JsonIgnore, so it is neither written to nor read from JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Shopify.Client.Types.Orders
{
    /// <summary>
    /// Reply of orders.json; Order is also the order of orders/{id}.json.
    /// </summary>
    public class GetOrders
    {
        public IEnumerable<Order> orders { get; set; }

        public class Order
        {
            /// <summary>
            /// These values are produced only by the status getter below; none of them comes from
            /// the JSON.
            /// </summary>
            public enum Status { open, closed, cancelled }

            public long id { get; set; }
            public string name { get; set; }
            public string note { get; set; }
            public string email { get; set; }
            // A guest order has no customer and may have no billing address; these stay empty then.
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public OrderCustomer customer { get; set; } = new OrderCustomer();
            /// <summary>
            /// These are kept as plain strings, so any status text the reply sends is carried
            /// through unchanged instead of being mapped to fixed values.
            /// </summary>
            public string financial_status { get; set; }
            public string fulfillment_status { get; set; }
            public DateTime created_at { get; set; }
            public DateTime? closed_at { get; set; }
            public DateTime? cancelled_at { get; set; }
            public string currency { get; set; }
            public string presentment_currency { get; set; }
            /// <summary>
            /// total_price is a plain decimal, while the price sets below carry amounts in both
            /// shop money and presentment money, the currencies named by currency and
            /// presentment_currency.
            /// </summary>
            public decimal total_price { get; set; }
            public PriceSet total_price_set { get; set; }
            public PriceSet total_discounts_set { get; set; }
            public IEnumerable<string> payment_gateway_names { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public Address billing_address { get; set; } = new Address();
            /// <summary>
            /// Unlike billing_address, this has no initialiser and no null handling, so it is null
            /// when the reply omits it or sends null; check it before use.
            /// </summary>
            public Address shipping_address { get; set; }
            public IEnumerable<NoteAttribute> note_attributes { get; set; }
            public IEnumerable<LineItem> line_items { get; set; }
            public IEnumerable<ShippingLine> shipping_lines { get; set; }

            /// <summary>
            /// Shopify sends no status: an order is cancelled once cancelled_at is set, closed
            /// (archived) once closed_at is set, otherwise open.
            /// </summary>
            [JsonIgnore]
            public Status status
            {
                // Cancelled takes precedence over closed. An order with both cancelled_at and
                // closed_at set reports cancelled, one with only closed_at reports closed, and
                // only with neither set is it open.
                get { return cancelled_at.HasValue ? Status.cancelled : closed_at.HasValue ? Status.closed : Status.open; }
            }
        }

        public class OrderCustomer
        {
            public long? id { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public string email { get; set; }
            public string phone { get; set; }
        }

        public class Address
        {
            public string first_name { get; set; }
            public string last_name { get; set; }
            public string company { get; set; }
            public string address1 { get; set; }
            public string address2 { get; set; }
            public string zip { get; set; }
            public string city { get; set; }
            public string country_code { get; set; }
            public string phone { get; set; }
        }

        public class NoteAttribute
        {
            public string name { get; set; }
            public string value { get; set; }
        }

        public class LineItem
        {
            public long id { get; set; }
            public long? product_id { get; set; }
            public string title { get; set; }
            public string name { get; set; }
            public string variant_title { get; set; }
            public string sku { get; set; }
            public int quantity { get; set; }
            /// <summary>
            /// This is nullable, so a reply without a fulfillable quantity leaves null rather than
            /// 0, whereas quantity is a plain int that defaults to 0.
            /// </summary>
            public int? fulfillable_quantity { get; set; }
            public decimal price { get; set; }
            public PriceSet price_set { get; set; }
            public IEnumerable<TaxLine> tax_lines { get; set; }
            /// <summary>
            /// A missing discount stays null here rather than reading as zero.
            /// </summary>
            public decimal? total_discount { get; set; }
            public PriceSet total_discount_set { get; set; }
        }

        public class ShippingLine
        {
            public string title { get; set; }
            public decimal price { get; set; }
            public PriceSet price_set { get; set; }
            public IEnumerable<TaxLine> tax_lines { get; set; }
        }

        /// <summary>
        /// Line items and shipping lines share this type, and only the title and rate of each tax
        /// line are mapped.
        /// </summary>
        public class TaxLine
        {
            public string title { get; set; }
            public decimal rate { get; set; }
        }

        /// <summary>
        /// Either money may be null when the reply omits it, so check each one before reading its
        /// amount.
        /// </summary>
        public class PriceSet
        {
            public Money shop_money { get; set; }
            public Money presentment_money { get; set; }
        }

        public class Money
        {
            /// <summary>
            /// A missing or null amount stays null rather than 0, so callers must handle it.
            /// </summary>
            public decimal? amount { get; set; }
        }
    }
}
