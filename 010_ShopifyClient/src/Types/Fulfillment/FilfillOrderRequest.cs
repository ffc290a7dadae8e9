/*
 * Builds the body of a fulfillment request, where line items are grouped under the fulfillment
 * order they belong to, each with the quantity to fulfil. The constructor and the list
 * initialisers create every level empty, so callers can add groups and items straight away without
 * null checks.
 */
using System.Collections.Generic;

namespace Shopify.Client.Types.Fulfillment
{
    /// <summary>
    /// Request of POST fulfillments.json: the fulfillment-order line items to fulfil.
    /// </summary>
    public class FilfillOrderRequest
    {
        public FilfillOrderRequest()
        {
            fulfillment = new Fulfillment();
        }

        public Fulfillment fulfillment { get; set; }

        public class Fulfillment
        {
            public List<LineItemsByFulfillmentOrder> line_items_by_fulfillment_order { get; set; } = new List<LineItemsByFulfillmentOrder>();

            public class LineItemsByFulfillmentOrder
            {
                public long fulfillment_order_id { get; set; }
                public List<FulfillmentOrderLineItem> fulfillment_order_line_items { get; set; } = new List<FulfillmentOrderLineItem>();
            }

            public class FulfillmentOrderLineItem
            {
                public long id { get; set; }
                /// <summary>
                /// The quantity of this line item to fulfil in this request; id names the line item
                /// within the fulfillment order.
                /// </summary>
                public int quantity { get; set; }
            }
        }
    }
}
