namespace Broker.BrokerTypes
{
    /// <summary>A product (its id on the platform) and the symbol to give it.</summary>
    public class ProductSymbolAssignment
    {
        public long product_id { get; set; }
        public string symbol { get; set; }
    }
}
