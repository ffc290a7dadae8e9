/*
 * Newtonsoft.Json maps one order into nested classes: header fields, status, payment method and
 * currency, two addresses, cart lines, shipment, marketplace data, payment entries and extra
 * fields. Only bill_address, shipment_address and carts are pre-filled and guarded with
 * NullValueHandling.Ignore. Status, payment, shipment, external_data, payments and
 * additional_fields have no initializer and stay null when the JSON omits them or sends null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellasistClient.REST.Types.Orders
{
    /// <summary>
    /// An order as GET /orders and GET /orders/{id} return it. A missing address reads as an
    /// empty one, so an order without a billing or delivery address maps to empty customer
    /// fields.
    /// </summary>
    public class GetResult
    {
        public long id { get; set; }
        public DateTime date { get; set; }
        public string comment { get; set; }
        public string source { get; set; }
        public int invoice { get; set; }
        public Status status { get; set; }
        /// <summary>
        /// Amounts here are decimal, so cent values are kept exactly.
        /// </summary>
        public decimal total { get; set; }
        public Payment payment { get; set; }
        public string email { get; set; }
        public string tracking_number { get; set; }
        /// <summary>
        /// Ignore skips a JSON null, so the initializer's empty Address survives; without it an
        /// explicit null would overwrite it and readers would hit null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Address bill_address { get; set; } = new Address();
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Address shipment_address { get; set; } = new Address();
        /// <summary>
        /// The same guard applies to the cart list: a null in the JSON leaves an empty list, giving
        /// an order with zero lines.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Cart> carts { get; set; } = new List<Cart>();
        public Shipment shipment { get; set; }
        public ExternalData external_data { get; set; }
        public List<PaymentItem> payments { get; set; }
        public List<AdditionalField> additional_fields { get; set; }

        public class Status
        {
            public int id { get; set; }
            public string name { get; set; }
        }

        public class Payment
        {
            public string name { get; set; }
            public string currency { get; set; }
        }

        public class Address
        {
            public string name { get; set; }
            public string surname { get; set; }
            public string company_name { get; set; }
            public string company_nip { get; set; }
            public string phone { get; set; }
            public string postcode { get; set; }
            public string city { get; set; }
            public string street { get; set; }
            /// <summary>
            /// House and flat numbers are separate from street, so a single address line has to be
            /// joined from the three.
            /// </summary>
            public string home_number { get; set; }
            public string flat_number { get; set; }
            /// <summary>
            /// Country can still be null inside a non-null Address, the pre-filled empty one
            /// included.
            /// </summary>
            public Country country { get; set; }
        }

        public class Country
        {
            public string code { get; set; }
        }

        public class Cart
        {
            public long id { get; set; }
            public string name { get; set; }
            /// <summary>
            /// symbol, ean and catalog_number are the three identifiers that Context.ProductIdField
            /// names.
            /// </summary>
            public string symbol { get; set; }
            public string ean { get; set; }
            public string catalog_number { get; set; }
            public decimal quantity { get; set; }
            public decimal price { get; set; }
            /// <summary>
            /// Nullable, so a line without a rate reads as null, which is distinct from a rate of
            /// 0.
            /// </summary>
            public decimal? tax_rate { get; set; }
            public string additional_information { get; set; }
        }

        public class Shipment
        {
            public long id { get; set; }
            public string name { get; set; }
            public decimal total { get; set; }
        }

        public class ExternalData
        {
            public string external_id { get; set; }
            public string external_login { get; set; }
            public string external_paytype { get; set; }
            public string external_account { get; set; }
            public string external_type { get; set; }
            public string external_shipment_name { get; set; }
            public string external_site { get; set; }
            public string external_user_id { get; set; }
        }

        public class PaymentItem
        {
            public string payment_id { get; set; }
            public string payment_data { get; set; }
            public string name { get; set; }
        }

        public class AdditionalField
        {
            public string field_name { get; set; }
            public string field_value { get; set; }
        }
    }
}
