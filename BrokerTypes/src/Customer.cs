/*
 * Holds a customer's identity, contact and address fields as plain strings. IsEmpty tells whether
 * any name or address text is present.
 */
namespace Broker.BrokerTypes
{
    /// <summary>The payer or the recipient of an order.</summary>
    public class Customer
    {
        public string id { get; set; }
        public string symbol { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string name { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string vat_id { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        public string city { get; set; }
        public string country_iso_code { get; set; }

        /// <summary>True when neither a name nor an address is filled.</summary>
        public bool IsEmpty()
        {
            // Whitespace-only values count as empty. Email, phone, vat_id, symbol, id and country
            // are ignored, so a customer with only an email is still empty.
            return string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(first_name) && string.IsNullOrWhiteSpace(last_name)
                && string.IsNullOrWhiteSpace(address) && string.IsNullOrWhiteSpace(postcode) && string.IsNullOrWhiteSpace(city);
        }
    }
}
