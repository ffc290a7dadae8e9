/*
 * Holds listed orders. The parameterless constructor starts an empty list, and the other copies
 * the given sequence into a new list, throwing on null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Broker.BrokerTypes
{
    public class GetOrderListCommandResult
    {
        public List<OrderListItem> Orders { get; set; }

        public GetOrderListCommandResult()
        {
            Orders = new List<OrderListItem>();
        }

        public GetOrderListCommandResult(IEnumerable<OrderListItem> orders)
        {
            Orders = orders.ToList();
        }
    }
}
