/*
 * Order types read from and sent to the shop API. OrdersList pages List items, and each item nests
 * its positions, a billing and a delivery Address, auction and shipping extras, and custom fields.
 * Equality of List rests on order_id alone, so callers can drop duplicate orders. Patch_Order is
 * the body for changing an order's status and custom fields.
 */
using System;
using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    public class Orders
    {
        /// <summary>
        /// One order; two orders with the same order_id are equal, so Distinct drops an order read
        /// on two pages.
        /// </summary>
        public class List
        {
            public long order_id { get; set; }
            /// <summary>
            /// Reuses OrderPositions.List, so positions nested in an order have the same shape as
            /// those read from the positions list.
            /// </summary>
            public OrderPositions.List[] positions { get; set; }
            public int status_id { get; set; }
            public bool is_paid { get; set; }
            public int currency_id { get; set; }
            public decimal currency_rate { get; set; }
            public DateTime date { get; set; }
            public Address billing_address { get; set; }
            public Address delivery_address { get; set; }
            public string email { get; set; }
            public string notes { get; set; }
            public string notes_priv { get; set; }
            public decimal sum { get; set; }
            public IEnumerable<Additional_Fields> additional_fields { get; set; }
            /// <summary>
            /// Nullable, so an order whose reply has no user id gets null here rather than 0.
            /// </summary>
            public int? user_id { get; set; }
            public int payment_id { get; set; }
            public string pickup_point { get; set; }
            public Auction auction { get; set; }
            public int shipping_id { get; set; }
            /// <summary>
            /// shipping_cost and shipping_tax_value are nullable, so a null in the reply can be
            /// told apart from a zero cost.
            /// </summary>
            public decimal? shipping_cost { get; set; }
            public decimal? shipping_tax_value { get; set; }
            public Shipping_Additional_Fields shipping_additional_fields { get; set; }
            public string delivery_date { get; set; }

            /// <summary>
            /// Compares only order_id, so two orders can be equal while other fields differ;
            /// Distinct keeps the first of them it sees.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is List other && other.order_id == order_id;
            }

            /// <summary>
            /// Hashes order_id alone to stay consistent with Equals; two copies of order 1042, for
            /// example, get the same hash and compare equal.
            /// </summary>
            public override int GetHashCode()
            {
                return order_id.GetHashCode();
            }
        }

        public class Address
        {
            public string firstname { get; set; }
            public string lastname { get; set; }
            public string company { get; set; }
            public string phone { get; set; }
            public string postcode { get; set; }
            public string city { get; set; }
            public string street1 { get; set; }
            public string street2 { get; set; }
            public string country_code { get; set; }
            public string tax_identification_number { get; set; }
        }

        public class Auction
        {
            public string payment_method { get; set; }
        }

        public class Shipping_Additional_Fields
        {
            public string machine { get; set; }
        }

        /// <summary>
        /// The API names the field's value "value"; field_value reads and writes the same value.
        /// </summary>
        public class Additional_Fields
        {
            public int field_id { get; set; }
            public string value { get; set; }
            /// <summary>
            /// JsonIgnore keeps field_value out of the JSON, so the field is written only once, as
            /// value.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public string field_value { get { return value; } set { this.value = value; } }
        }

        /// <summary>
        /// Here additional_fields is a string-to-string map, unlike the Additional_Fields list read
        /// from an order.
        /// </summary>
        public class Patch_Order
        {
            public int status_id { get; set; }
            public Dictionary<string, string> additional_fields { get; set; }
        }

        public class OrdersList : PagedList<List> { }
    }
}
