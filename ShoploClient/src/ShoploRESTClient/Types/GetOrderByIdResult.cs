/*
 * Describes a Shoplo order as JSON deserializes it: the Order with its customer, billing and
 * shipping addresses, tracking data and item lines. Two helpers work on the received data.
 * Address.IsEmpty tells whether an address carries anything, and OrderItem.GetPropertiesFormatted
 * turns an item's properties into one display string. The System.Linq import serves both helpers.
 */
using System.Linq;

namespace ShoploClient.ShoploRESTClient.Types
{
    /// <summary>
    /// Answer of GET /services/orders/{id}; Order is also an entry of the order list. Amounts are
    /// in hundredths (grosze).
    /// </summary>
    public class GetOrderByIdResult
    {
        public Order order { get; set; }

        public class Order
        {
            public long id { get; set; }
            public string order_number { get; set; }
            public int order_status { get; set; }
            public string created_at { get; set; }
            public string currency_code { get; set; }
            public string notes { get; set; }
            public string payment { get; set; }
            public decimal price { get; set; }
            public decimal price_after_discount { get; set; }
            public string delivery_name { get; set; }
            /// <summary>
            /// Nullable, unlike price and price_after_discount, so an absent delivery price stays
            /// null rather than reading as 0.
            /// </summary>
            public decimal? delivery_price { get; set; }
            public Customer customer { get; set; }
            public Address billing_address { get; set; }
            public Address shipping_address { get; set; }
            /// <summary>
            /// A single object, not an array, in spite of the plural name.
            /// </summary>
            public Fulfillment fulfillments { get; set; }
            public OrderItem[] order_items { get; set; }
        }

        public class Customer
        {
            public string id { get; set; }
            public string email { get; set; }
            public string name { get; set; }
            public string last_name { get; set; }
            public string full_name { get; set; }
            public string phone { get; set; }
        }

        public class Address
        {
            public string name { get; set; }
            public string address1 { get; set; }
            public string address2 { get; set; }
            public string city { get; set; }
            public string zip_code { get; set; }
            public string country_code { get; set; }
            public string tax_id { get; set; }

            /// <summary>
            /// The API sends the billing address even when every field is empty.
            /// </summary>
            public bool IsEmpty()
            {
                // country_code is left out of the check, so an address holding only a country code
                // still counts as empty. Null, "" and whitespace-only values all count as blank.
                return new[] { name, address1, address2, city, zip_code, tax_id }.All(string.IsNullOrWhiteSpace);
            }
        }

        public class Fulfillment
        {
            public string tracking_number { get; set; }
        }

        public class OrderItem
        {
            public long id { get; set; }
            public long product_id { get; set; }
            /// <summary>
            /// Nullable, so it stays null when the answer carries no variant id.
            /// </summary>
            public long? variant_id { get; set; }
            public string name { get; set; }
            public string sku { get; set; }
            public decimal quantity { get; set; }
            public decimal price { get; set; }
            public decimal? tax { get; set; }
            public decimal? price_tax { get; set; }
            public Property[] properties { get; set; }

            /// <summary>
            /// Properties as "title: value", joined with ", " (e.g. "Rozmiar: M, Kolor: czarny").
            /// </summary>
            public string GetPropertiesFormatted()
            {
                // A null properties array gives "". A null title or value is concatenated as
                // empty, so a property without a title becomes ": M".
                return string.Join(", ", (properties ?? new Property[0]).Select(p => p.title + ": " + p.value));
            }
        }

        public class Property
        {
            public string title { get; set; }
            public string value { get; set; }
        }
    }
}
