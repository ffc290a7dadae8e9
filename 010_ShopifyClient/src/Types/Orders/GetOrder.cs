namespace Shopify.Client.Types.Orders
{
    /// <summary>
    /// Reply of orders/{id}.json.
    /// </summary>
    public class GetOrder
    {
        public GetOrders.Order order { get; set; }
    }
}
