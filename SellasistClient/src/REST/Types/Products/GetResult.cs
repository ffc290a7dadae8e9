/*
 * Holds the JSON shape of one product read by id: its descriptions, images, category references
 * and variants. Newtonsoft maps the snake_case API names straight onto these properties. The
 * nested Variant type is also used by the product list entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellasistClient.REST.Types.Products
{
    /// <summary>
    /// A product as GET /products/{id} returns it, with its variants.
    /// </summary>
    public class GetResult
    {
        public long id { get; set; }
        public string title { get; set; }
        public string symbol { get; set; }
        public string ean { get; set; }
        public string catalog_number { get; set; }
        public decimal price { get; set; }
        /// <summary>
        /// Nullable, so a missing or null vat stays null instead of becoming 0.
        /// </summary>
        public decimal? vat { get; set; }
        public int status { get; set; }
        public decimal? weight { get; set; }
        public int? category_id { get; set; }
        /// <summary>
        /// Each entry pairs a datacell name with its text; the client writes descriptions under the
        /// datacell names set in its context.
        /// </summary>
        public List<Description> description { get; set; }
        /// <summary>
        /// When the answer has images as null, the setter is skipped, so the property keeps its
        /// empty list instead of becoming null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Image> images { get; set; } = new List<Image>();
        /// <summary>
        /// Category references; when a product is written, the first of its categories is also sent
        /// as category_id.
        /// </summary>
        public List<CategoryRef> categories { get; set; }
        public List<Variant> variants { get; set; }

        public class Description
        {
            public string datacell_name { get; set; }
            public string content { get; set; }
        }

        public class Image
        {
            public string original { get; set; }
            public string thumb_url { get; set; }
        }

        public class CategoryRef
        {
            public int id { get; set; }
        }

        public class Variant
        {
            public long id { get; set; }
            public string symbol { get; set; }
            public string ean { get; set; }
            public string catalog_number { get; set; }
            /// <summary>
            /// The same API field as catalog_number.
            /// </summary>
            [JsonIgnore]
            public string catalog { get { return catalog_number; } }
            public decimal price { get; set; }
        }
    }
}
