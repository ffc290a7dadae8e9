/*
 * A return line: a symbol, a quantity and its price.
 */
namespace Broker.BrokerTypes
{
    public class OrderReturnPosition
    {
        public string Symbol { get; set; }
        public decimal Quantity { get; set; }
        public Price Price { get; set; }
    }
}
