namespace Broker.BrokerTypes
{
    /// <summary>A new status (id or name) for an order.</summary>
    public class OrderStatusFlag
    {
        public long order_id { get; set; }
        public string sub_id { get; set; }
        public string status { get; set; }
    }
}
