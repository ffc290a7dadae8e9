/*
 * Relay command sending order invoices as a list under data.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class UploadInvoicesCommand : Command
    {
        public List<OrderInvoice> OrderInvoices;
    }
}
