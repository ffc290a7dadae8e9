/*
 * Relay command sending order status flags, serialized as a JSON array.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class SetOrderStatusCommand : Command
    {
        public List<OrderStatusFlag> OrderStatusFlags;
    }
}
