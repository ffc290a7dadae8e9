/*
 * Serves both as the body sent to create a product and as the reply read back. The constructor
 * creates an empty product so that callers can fill its fields directly. The ids are nullable so
 * they can be left unset while the request is built and then read from the reply.
 */
namespace Shopify.Client.Types.Products
{
    /// <summary>
    /// Request and reply of POST products.json.
    /// </summary>
    public class CreateProduct
    {
        public CreateProduct()
        {
            product = new Product();
        }

        public Product product { get; set; }

        public class Product
        {
            public long? id { get; set; }
            public string title { get; set; }
            public bool published { get; set; }
            public string vendor { get; set; }
            public string body_html { get; set; }
            public Image[] images { get; set; }
            public Variant[] variants { get; set; }
        }

        public class Image
        {
            public string attachment { get; set; }
        }

        public class Variant
        {
            public long? id { get; set; }
            public long? inventory_item_id { get; set; }
            public string sku { get; set; }
            public bool taxable { get; set; }
            public decimal price { get; set; }
            /// <summary>
            /// compare_at_price can be left unset as null, while price is a plain decimal that is 0
            /// unless it is assigned.
            /// </summary>
            public decimal? compare_at_price { get; set; }
            public int inventory_quantity { get; set; }
            public string barcode { get; set; }
        }
    }
}
