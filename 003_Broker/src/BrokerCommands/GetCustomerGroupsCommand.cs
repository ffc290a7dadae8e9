/*
 * Fieldless relay command for customer groups; only name, platform and secret matter.
 */
namespace Broker.BrokerCommands
{
    public class GetCustomerGroupsCommand : Command
    {
    }
}
