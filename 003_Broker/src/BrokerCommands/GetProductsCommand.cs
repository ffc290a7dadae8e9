/*
 * Relay command asking for products by product and variant ids, optionally with descriptions and
 * images.
 */
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class GetProductsCommand : Command
    {
        public List<long> product_ids;
        public List<long> variant_ids;
        public bool include_descriptions;
        public bool include_images;
        public int store_id;
    }
}
