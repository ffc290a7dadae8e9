/*
 * Relay command sending one order Id, serialized as a JSON number.
 */
namespace Broker.BrokerCommands
{
    public class GetOrderUrlCommand : Command
    {
        public long Id;
    }
}
