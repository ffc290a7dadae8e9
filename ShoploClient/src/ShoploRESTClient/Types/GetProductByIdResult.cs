using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShoploClient.ShoploRESTClient.Types
{
    /// <summary>
    /// Answer of GET /services/products/{id}: the key is "products" even for one product.
    /// </summary>
    public class GetProductByIdResult
    {
        public Product products { get; set; }

        public class Product
        {
            public int id { get; set; }
            public string name { get; set; }
            public string vendor { get; set; }
            public string url { get; set; }
            public string description { get; set; }
            public string short_description { get; set; }
            public decimal? tax { get; set; }
            public CategoryRef[] categories { get; set; }
            public GetVariantByIdResult.Variant[] variants { get; set; }
            public VariantProperty[] variant_properties { get; set; }
            /// <summary>
            /// An object keyed by image id, or [] when the product has no images.
            /// </summary>
            public JToken images { get; set; }

            /// <summary>
            /// The images by id; empty when the product has none.
            /// </summary>
            [JsonIgnore]
            public JObject images_jobject { get { return images as JObject ?? new JObject(); } }
        }

        public class CategoryRef
        {
            public int id { get; set; }
        }

        public class VariantProperty
        {
            public string name { get; set; }
            public int pos { get; set; }
        }

        public class Image
        {
            public string src { get; set; }
        }
    }
}
