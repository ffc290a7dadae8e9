/*
 * Product image types. ProductList is a page of a product's images, each with gfx_id, unic_name
 * and extension. ProductImage is the upload body, with product_id, file name, content and
 * per-locale image names.
 */
using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    public class ProductImages
    {
        public class ProductList : PagedList<ProductList.List>
        {
            public class List
            {
                public int gfx_id { get; set; }
                public string unic_name { get; set; }
                public string extension { get; set; }
            }
        }

        /// <summary>
        /// The product-images/insert request; content is the image in base64.
        /// </summary>
        public class ProductImage
        {
            public int product_id { get; set; }
            public string file { get; set; }
            public string content { get; set; }
            public Dictionary<string, Translation> translations { get; set; }

            /// <summary>
            /// Inside ProductImage this nested type hides the shared Translation type and carries
            /// only a name.
            /// </summary>
            public class Translation
            {
                public string name { get; set; }
            }
        }
    }
}
