/*
 * Holds product list items. The parameterless constructor starts an empty list, while the other
 * copies the given sequence into a new list, throwing if it is null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Broker.BrokerTypes
{
    public class GetProductsListCommandResult
    {
        public List<ProductListItem> ProductListItem { get; set; }

        public GetProductsListCommandResult()
        {
            ProductListItem = new List<ProductListItem>();
        }

        public GetProductsListCommandResult(IEnumerable<ProductListItem> items)
        {
            ProductListItem = items.ToList();
        }
    }
}
