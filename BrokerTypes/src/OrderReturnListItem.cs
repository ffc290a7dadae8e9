/*
 * Holds one row of an order-return list: the order and the return as sub-id keys, date, status,
 * customer name, document, currency and totals.
 */
using System;

namespace Broker.BrokerTypes
{
    public class OrderReturnListItem
    {
        public RemoteOrSubId order_id { get; set; }
        public RemoteOrSubId return_id { get; set; }
        public DateTime date { get; set; }
        public IdNamePair Status { get; set; }
        public string customer_name { get; set; }
        public string document { get; set; }
        public string currency { get; set; }
        public decimal total { get; set; }
        public decimal? total_currency { get; set; }
    }
}
