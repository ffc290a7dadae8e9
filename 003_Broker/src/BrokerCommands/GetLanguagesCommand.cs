/*
 * Relay command asking for languages, sent with an empty data object.
 */
namespace Broker.BrokerCommands
{
    public class GetLanguagesCommand : Command
    {
    }
}
