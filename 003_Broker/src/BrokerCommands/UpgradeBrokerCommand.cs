/*
 * Relay command sending a list of file items under data as they are.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class UpgradeBrokerCommand : Command
    {
        public List<UpgradeBrokerCommandItem> Files;
    }
}
