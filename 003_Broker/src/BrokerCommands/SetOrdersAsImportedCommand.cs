/*
 * Relay command sending import flags for orders, serialized as a JSON array.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class SetOrdersAsImportedCommand : Command
    {
        public List<OrderImportFlag> OrderImportFlags;
    }
}
