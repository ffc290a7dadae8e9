/*
 * Maps a Codarius order as read by CodariusClient.GetOrder and GetOrdersList. Nested types hold
 * the addresses, the customer, the payment-method codes, the line items with their full variants,
 * and the adjustments.
 */
using System;
using System.Collections.Generic;

namespace Codarius.Client.Types
{
    /// <summary>
    /// GET /api/v1/orders/{id}; GET /api/v1/orders returns a list of the same. Amounts come as
    /// integer cents; the _x members give them in the currency unit.
    /// </summary>
    public class GetOrderResult
    {
        public long id { get; set; }
        public string number { get; set; }
        public string state { get; set; }
        public string currencyCode { get; set; }
        /// <summary>
        /// Non-nullable, so an order without this value gets DateTime's default.
        /// </summary>
        public DateTime checkoutCompletedAt { get; set; }
        public string notes { get; set; }
        public long itemsTotal { get; set; }
        /// <summary>
        /// Example: itemsTotal 12345 gives 123.45; dividing by 100m keeps the result decimal, while
        /// dividing the long by 100 would drop the cents.
        /// </summary>
        public decimal _itemsTotal { get { return itemsTotal / 100m; } }
        public long total { get; set; }
        public decimal _total { get { return total / 100m; } }
        public bool differentBillingAddress { get; set; }
        public Address shippingAddress { get; set; }
        public Address billingAddress { get; set; }
        public Customer customer { get; set; }
        public List<Payment> payments { get; set; }
        public List<Item> items { get; set; }
        public List<Adjustment> adjustments { get; set; }

        public class Address
        {
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string company { get; set; }
            public string phoneNumber { get; set; }
            public string street { get; set; }
            public string postcode { get; set; }
            public string city { get; set; }
            public string countryCode { get; set; }
            public string taxIdentificationNumber { get; set; }
        }

        public class Customer
        {
            public long id { get; set; }
            public string email { get; set; }
        }

        public class Payment
        {
            public PaymentMethod method { get; set; }

            public class PaymentMethod
            {
                public string code { get; set; }
            }
        }

        public class Item
        {
            public long id { get; set; }
            public int quantity { get; set; }
            public long total { get; set; }
            public decimal _total { get { return total / 100m; } }
            /// <summary>
            /// Reuses GetVariantResult, so each item carries its variant's code, tax category,
            /// channel prices, weight and barcode.
            /// </summary>
            public GetVariantResult variant { get; set; }
        }

        /// <summary>
        /// type "shipping" is the delivery fee; other types are discounts or extra costs.
        /// </summary>
        public class Adjustment
        {
            public long id { get; set; }
            public string type { get; set; }
            public string label { get; set; }
            /// <summary>
            /// A long, so a negative amount comes through with its sign; _amount converts it like
            /// the order totals.
            /// </summary>
            public long amount { get; set; }
            public decimal _amount { get { return amount / 100m; } }
        }
    }
}
