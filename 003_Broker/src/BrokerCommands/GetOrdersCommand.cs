/*
 * Relay command sending order ids and the name of the VAT id field.
 */
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class GetOrdersCommand : Command
    {
        public List<long> order_ids;
        public string vat_id_field;
    }
}
