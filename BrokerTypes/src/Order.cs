using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Broker.BrokerTypes
{
    /// <summary>
    /// A shop order. id is numeric; platforms with string ids keep them in sub_id and derive id
    /// with ComputeSubIdHashCode.
    /// </summary>
    public class Order
    {
        public long id { get; set; }
        public string sub_id { get; set; }
        public DateTime date { get; set; }
        public IdNamePair Status { get; set; }
        public string currency { get; set; }
        public decimal total { get; set; }
        public decimal? total_currency { get; set; }
        public decimal? total_discount { get; set; }
        public bool want_invoice { get; set; }
        public string notes { get; set; }
        public string shop_notes { get; set; }
        public string order_source { get; set; }
        public string payment_method { get; set; }
        public decimal payment_amount { get; set; }
        public DateTime? payment_date { get; set; }
        public bool COD { get; set; }
        public string pickup_point { get; set; }
        public string tracking_number { get; set; }
        public Customer CustomerPayment { get; set; }
        public Customer CustomerShipping { get; set; }
        public List<OrderPosition> Positions { get; set; } = new List<OrderPosition>();
        public Dictionary<string, object> ExtendedProperties { get; set; } = new Dictionary<string, object>();
        public string ExtendedProperties_Json { get; set; }

        /// <summary>True for an order in a currency other than PLN.</summary>
        public bool IsCurrency()
        {
            return IsForeignCurrency(currency);
        }

        internal static bool IsForeignCurrency(string currency)
        {
            return !string.IsNullOrEmpty(currency) && !string.Equals(currency, "PLN", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A positive numeric id for a string sub id (with an optional prefix), the same in every
        /// process and run.
        /// </summary>
        public static long ComputeSubIdHashCode(string subId, string prefix = null)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes((prefix ?? "") + subId));
                return BitConverter.ToInt64(hash, 0) & long.MaxValue;
            }
        }
    }
}
