/*
 * Returns order statuses as id-name pairs in a list that starts empty.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetOrderStatusesCommandResult
    {
        public List<IdNamePair> Statuses { get; set; } = new List<IdNamePair>();
    }
}
