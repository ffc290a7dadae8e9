/*
 * Relay command creating variable products, optionally for the one store given by store_id.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class CreateVariableProductsCommand : Command
    {
        public List<VariableProduct> Products;
        public int? store_id;
    }
}
