/*
 * Holds a single-product reply, read for the product's identity, texts, variant ids and image
 * sources.
 */
using System.Collections.Generic;

namespace Shopify.Client.Types.Products
{
    /// <summary>
    /// Reply of products/{id}.json.
    /// </summary>
    public class Get
    {
        public Product product { get; set; }

        public class Product
        {
            public long id { get; set; }
            public string title { get; set; }
            public string handle { get; set; }
            public string vendor { get; set; }
            public string body_html { get; set; }
            /// <summary>
            /// Variants and images map only their id and src respectively.
            /// </summary>
            public IEnumerable<Variant> variants { get; set; }
            public IEnumerable<Image> images { get; set; }
        }

        public class Variant
        {
            public long id { get; set; }
        }

        public class Image
        {
            public string src { get; set; }
        }
    }
}
