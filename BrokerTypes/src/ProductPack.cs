/*
 * Declares ProductPack as a type that carries no members.
 */
namespace Broker.BrokerTypes
{
    public class ProductPack
    {
    }
}
