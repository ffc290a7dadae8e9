/*
 * Relay command sending product symbol assignments, which Execute serializes under data.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class AssignProductSymbolCommand : Command
    {
        public List<ProductSymbolAssignment> assignments;
    }
}
