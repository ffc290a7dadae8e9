/*
 * Relay command sending a shipping number and provider for the order order_id.
 */
namespace Broker.BrokerCommands
{
    public class SetOrderShippingNumberCommand : Command
    {
        public long order_id;
        public string shipping_number;
        public string provider;
    }
}
