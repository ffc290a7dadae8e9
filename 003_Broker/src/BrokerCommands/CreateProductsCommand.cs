/*
 * Relay command sending products, extended properties and individual prices; a null store_id is
 * sent as JSON null.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class CreateProductsCommand : Command
    {
        public List<Product> Products;
        public object ExtendedProperties;
        public List<IndividualPrice> IndividualPrices;
        public int? store_id;
    }
}
