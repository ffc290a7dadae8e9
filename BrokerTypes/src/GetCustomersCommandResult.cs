/*
 * Declares an empty result class with no fields or methods.
 */
namespace Broker.BrokerTypes
{
    public class GetCustomersCommandResult
    {
    }
}
