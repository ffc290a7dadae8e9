using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetOrderReturnListCommandResult
    {
        /// <summary>In the order the platform returned them.</summary>
        public List<OrderReturnListItem> OrderReturns { get; set; } = new List<OrderReturnListItem>();
        public bool BrokerHasMoreOrderReturnsElementsThanLimit { get; set; }
    }
}
