/*
 * Holds the reply of an inventory item lookup, pairing each inventory item id with its SKU so that
 * items can be matched by code.
 */
using System.Collections.Generic;

namespace Shopify.Client.Types.Inventory
{
    /// <summary>
    /// Reply of inventory_items.json?ids=...
    /// </summary>
    public class GetInventory
    {
        public IEnumerable<Inventory_Items> inventory_items { get; set; }

        public class Inventory_Items
        {
            public long id { get; set; }
            public string sku { get; set; }
        }
    }
}
