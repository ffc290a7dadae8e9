/*
 * Relay command assigning invoice_number to the order order_id.
 */
namespace Broker.BrokerCommands
{
    public class SetOrderInvoiceNumberCommand : Command
    {
        public long order_id;
        public string invoice_number;
    }
}
