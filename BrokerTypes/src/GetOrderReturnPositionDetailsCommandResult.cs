/*
 * Pairs return positions with order position data. Both arrays default to null.
 */
namespace Broker.BrokerTypes
{
    public class GetOrderReturnPositionDetailsCommandResult
    {
        public OrderReturnPosition[] OrderReturnPositions { get; set; }
        public OrderPosition[] OrderPositonData { get; set; }
    }
}
