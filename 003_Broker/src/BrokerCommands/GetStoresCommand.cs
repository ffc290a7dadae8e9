/*
 * Relay command with no parameters; data is sent as an empty JSON object.
 */
namespace Broker.BrokerCommands
{
    public class GetStoresCommand : Command
    {
    }
}
