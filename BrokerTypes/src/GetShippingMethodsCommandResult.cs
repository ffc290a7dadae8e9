/*
 * Returns shipping methods as id-name pairs in a list that starts empty.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetShippingMethodsCommandResult
    {
        public List<IdNamePair> ShippingMethods { get; set; } = new List<IdNamePair>();
    }
}
