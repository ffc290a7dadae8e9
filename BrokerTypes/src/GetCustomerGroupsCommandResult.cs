namespace Broker.BrokerTypes
{
    public class GetCustomerGroupsCommandResult
    {
    }
}
