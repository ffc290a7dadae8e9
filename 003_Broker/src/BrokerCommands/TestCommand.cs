/*
 * Fieldless relay command that sends only its name, platform, secret and empty data.
 */
namespace Broker.BrokerCommands
{
    public class TestCommand : Command
    {
    }
}
