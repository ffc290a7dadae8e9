/*
 * Holds one row of a product list: id, optional parent id, variant, pack and checked flags,
 * symbol, model, name and the list variant_ids.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class ProductListItem
    {
        public long id { get; set; }
        public long? parent_id { get; set; }
        public bool is_variant { get; set; }
        public bool is_pack { get; set; }
        public bool is_checked { get; set; }
        public string symbol { get; set; }
        public string model { get; set; }
        public string name { get; set; }
        public List<long> variant_ids { get; set; }
    }
}
