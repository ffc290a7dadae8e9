/*
 * Fieldless relay command; the request carries only name, platform, secret and empty data.
 */
namespace Broker.BrokerCommands
{
    public class GetShippingMethodsCommand : Command
    {
    }
}
