/*
 * Shape of one checkout form as read by Json.NET. The nested classes mirror the JSON objects for
 * buyer, payment, delivery, invoice and line items. lastOrderDate derives a single order date from
 * the lines or the update time, and Tax.GetRate turns the text rate of a line into a number.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AllegroClient.REST_Types
{
    /// <summary>
    /// GET /order/checkout-forms/{id}: one checkout form. Dates are read as UTC.
    /// </summary>
    public class GetOrderDetailsResult
    {
        /// <summary>
        /// Reuses the offer amount shape (a decimal amount and a currency) so checkout forms and
        /// offers share it.
        /// </summary>
        public class Amount : GetSaleOffersResult.Amount { }

        public string id { get; set; }
        public string messageToSeller { get; set; }
        public Note note { get; set; }
        public Buyer buyer { get; set; }
        public Payment payment { get; set; }
        public Summary summary { get; set; }
        public Invoice invoice { get; set; }
        public Fulfillment fulfillment { get; set; }
        public Delivery delivery { get; set; }
        /// <summary>
        /// Starts empty, so a form without lineItems still gives a usable list.
        /// </summary>
        public List<Lineitem> lineItems { get; set; } = new List<Lineitem>();
        public DateTime? updatedAt { get; set; }

        /// <summary>
        /// Latest purchase time of the lines, else the last update of the form.
        /// </summary>
        [JsonIgnore]
        public DateTime lastOrderDate => lineItems?.Max(l => l.boughtAt) ?? updatedAt ?? DateTime.MinValue;

        public class Note { public string text { get; set; } }

        public class Address
        {
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string companyName { get; set; }
            public string phoneNumber { get; set; }
            public string street { get; set; }
            public string postCode { get; set; }
            public string zipCode { get; set; }
            public string city { get; set; }
            public string countryCode { get; set; }
            /// <summary>
            /// Filled only when the address carries a naturalPerson or company object; otherwise
            /// null.
            /// </summary>
            public NaturalPerson naturalPerson { get; set; }
            public Company company { get; set; }
        }

        public class NaturalPerson
        {
            public string firstName { get; set; }
            public string lastName { get; set; }
        }

        public class Company
        {
            public string name { get; set; }
            public string taxId { get; set; }
        }

        public class Buyer
        {
            public string email { get; set; }
            public string login { get; set; }
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string companyName { get; set; }
            public string phoneNumber { get; set; }
            public Address address { get; set; }
        }

        public class Payment
        {
            public string id { get; set; }
            public string type { get; set; }
            public string provider { get; set; }
            public DateTime? finishedAt { get; set; }
            public Amount paidAmount { get; set; }
        }

        public class Summary { public Amount totalToPay { get; set; } }

        public class Invoice
        {
            public bool required { get; set; }
            /// <summary>
            /// The address to invoice when required is set; null if the form has none.
            /// </summary>
            public Address address { get; set; }
        }

        public class Fulfillment { public string status { get; set; } }

        public class Delivery
        {
            public Address address { get; set; }
            public Method method { get; set; }
            public PickupPoint pickupPoint { get; set; }
            public Amount cost { get; set; }
            /// <summary>
            /// Null when the form gives no package count.
            /// </summary>
            public int? calculatedNumberOfPackages { get; set; }
        }

        public class Method
        {
            public string name { get; set; }
        }

        public class PickupPoint
        {
            public string id { get; set; }
            public string name { get; set; }
            public Address address { get; set; }
        }

        public class Lineitem
        {
            public string id { get; set; }
            public LineOffer offer { get; set; }
            public int quantity { get; set; }
            public Amount price { get; set; }
            public Tax tax { get; set; }
            /// <summary>
            /// Used by lastOrderDate; null when the line has no purchase time.
            /// </summary>
            public DateTime? boughtAt { get; set; }
            /// <summary>
            /// Null, not empty, when the JSON has no selected services.
            /// </summary>
            public List<AdditionalService> selectedAdditionalServices { get; set; }

            public class LineOffer
            {
                public string id { get; set; }
                public string name { get; set; }
                /// <summary>
                /// Carries the offer's external id, the same shape as on an offer.
                /// </summary>
                public GetSaleOffersResult.External external { get; set; }
            }

            public class AdditionalService
            {
                public string definitionId { get; set; }
                public string name { get; set; }
                public Amount price { get; set; }
                public int quantity { get; set; }
            }

            public class Tax
            {
                /// <summary>
                /// Kept as text; turn it into a number with GetRate.
                /// </summary>
                public string rate { get; set; }

                /// <summary>
                /// The rate comes as text ("23.00"); a missing or unreadable rate gives defaultRate.
                /// </summary>
                public static decimal GetRate(string rate, decimal defaultRate)
                {
                    decimal r;
                    // Parsed with the invariant culture, so "23.00" gives 23; null or "abc" gives
                    // defaultRate.
                    return decimal.TryParse(rate, NumberStyles.Number, CultureInfo.InvariantCulture, out r) ? r : defaultRate;
                }
            }
        }
    }
}
