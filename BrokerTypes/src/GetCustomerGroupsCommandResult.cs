/*
 * Returns customer groups as id-name pairs in a list that starts empty.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetCustomerGroupsCommandResult
    {
        public List<IdNamePair> CustomerGroups { get; set; } = new List<IdNamePair>();
    }
}
