/*
 * Relay command sending a product or variant Id, told apart by is_variant.
 */
namespace Broker.BrokerCommands
{
    public class GetProductUrlCommand : Command
    {
        public long Id;
        public bool is_variant;
    }
}
