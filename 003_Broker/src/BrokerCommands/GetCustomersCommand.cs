/*
 * Relay command with no parameters; the command name alone selects the call.
 */
namespace Broker.BrokerCommands
{
    public class GetCustomersCommand : Command
    {
    }
}
