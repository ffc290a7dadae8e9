/*
 * Returns the orders read together with LineError entries. Both lists start empty, not null.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetOrdersCommandResult
    {
        public List<Order> Orders { get; set; } = new List<Order>();
        public List<LineError> Errors { get; set; } = new List<LineError>();
    }
}
