/*
 * Declares an empty class with no fields or methods.
 */
namespace Broker.BrokerTypes
{
    public class CustomerDiscount
    {
    }
}
