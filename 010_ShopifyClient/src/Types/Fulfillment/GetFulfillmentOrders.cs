using System.Collections.Generic;

namespace Shopify.Client.Types.Fulfillment
{
    /// <summary>
    /// Reply of orders/{id}/fulfillment_orders.json.
    /// </summary>
    public class GetFulfillmentOrders
    {
        public IEnumerable<FulfillmentOrder> fulfillment_orders { get; set; }

        public class FulfillmentOrder
        {
            public long id { get; set; }
            public IEnumerable<LineItem> line_items { get; set; }
        }

        public class LineItem
        {
            public long id { get; set; }
            public int fulfillable_quantity { get; set; }
        }
    }
}
