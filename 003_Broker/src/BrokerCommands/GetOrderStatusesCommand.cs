/*
 * Fieldless relay command; renaming the class changes the command name that is sent.
 */
namespace Broker.BrokerCommands
{
    public class GetOrderStatusesCommand : Command
    {
    }
}
