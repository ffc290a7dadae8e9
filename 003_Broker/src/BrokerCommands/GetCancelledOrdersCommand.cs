/*
 * Relay command asking for cancelled orders with the given statuses, up to limit.
 */
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class GetCancelledOrdersCommand : Command
    {
        public int limit;
        public List<string> order_statuses;
    }
}
