namespace Broker.BrokerTypes
{
    public class ProductSymbolAssignment
    {
    }
}
