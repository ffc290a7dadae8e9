/*
 * Holds a product list reply that was requested with only id, variants and title, so each product
 * maps just those. Each variant adds its inventory item id, the same kind of id the inventory item
 * replies are keyed by.
 */
using System.Collections.Generic;

namespace Shopify.Client.Types.Products
{
    /// <summary>
    /// Reply of products.json?fields=id,variants,title.
    /// </summary>
    public class GetProducts
    {
        public IEnumerable<Product> products { get; set; }

        public class Product
        {
            public long id { get; set; }
            public string title { get; set; }
            public IEnumerable<Variant> variants { get; set; }
        }

        public class Variant
        {
            public long id { get; set; }
            public string title { get; set; }
            public long inventory_item_id { get; set; }
        }
    }
}
