/*
 * Relay command listing orders filtered by statuses and store ids, up to limit.
 */
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class GetOrderListCommand : Command
    {
        public int limit;
        public List<string> order_statuses;
        public List<int> store_ids;
    }
}
