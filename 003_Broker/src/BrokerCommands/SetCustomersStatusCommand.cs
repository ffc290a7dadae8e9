/*
 * Relay command sending a list of customer status items to set.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class SetCustomersStatusCommand : Command
    {
        public List<SetCustomerStatusItem> Statuses;
    }
}
