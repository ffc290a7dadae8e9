/*
 * Returns the products read together with LineError entries. Both lists start empty, not null.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetProductsCommandResult
    {
        public List<Product> Products { get; set; } = new List<Product>();
        public List<LineError> Errors { get; set; } = new List<LineError>();
    }
}
