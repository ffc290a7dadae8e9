/*
 * Collects per-item CommandResult lines in a list that starts empty, not null.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class CommandResults
    {
        public List<CommandResult> Results { get; set; } = new List<CommandResult>();
    }
}
