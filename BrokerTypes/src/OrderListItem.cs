using System;

namespace Broker.BrokerTypes
{
    /// <summary>An order as listed before it is fetched in full; _date is date as text.</summary>
    public class OrderListItem
    {
        public long id { get; set; }
        public string sub_id { get; set; }
        public DateTime date { get; set; }
        public string _date { get; set; }
        public IdNamePair Status { get; set; }
        public string customer_name { get; set; }
        public string currency { get; set; }
        public decimal total { get; set; }
        public decimal? total_currency { get; set; }
        public string document { get; set; }
        public string notes { get; set; }
        public bool imported { get; set; }

        /// <summary>True for an order in a currency other than PLN.</summary>
        public bool IsCurrency()
        {
            return Order.IsForeignCurrency(currency);
        }
    }
}
