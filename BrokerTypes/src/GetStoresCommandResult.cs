using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    /// <summary>Stores, warehouses or price groups.</summary>
    public class GetStoresCommandResult
    {
        public List<IdNamePair> Stores { get; set; } = new List<IdNamePair>();
    }
}
