/*
 * Declares UpgradeBrokerCommandItem as a type that carries no members.
 */
namespace Broker.BrokerTypes
{
    public class UpgradeBrokerCommandItem
    {
    }
}
