/*
 * Relay command with no fields, so its data goes out as an empty object.
 */
namespace Broker.BrokerCommands
{
    public class GetContextSettingsCommand : Command
    {
    }
}
