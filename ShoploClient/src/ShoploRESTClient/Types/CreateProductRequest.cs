/*
 * Holds a new product's fields in one nested Product, which the constructor creates so callers can
 * fill request.product right away. Variant property names and variants reuse the classes of the
 * product and variant answers, so objects read from one product can be sent for another.
 */
namespace ShoploClient.ShoploRESTClient.Types
{
    /// <summary>
    /// Body of POST /services/products (sent as product[...] form fields).
    /// </summary>
    public class CreateProductRequest
    {
        public Product product { get; set; }

        public CreateProductRequest()
        {
            product = new Product();
        }

        public class Product
        {
            public string title { get; set; }
            public string name { get; set; }
            public string description { get; set; }
            public string short_description { get; set; }
            public string vendor { get; set; }
            /// <summary>
            /// Nullable numbers let a field stay unset instead of carrying 0.
            /// </summary>
            public decimal? weight { get; set; }
            public decimal? quantity { get; set; }
            public decimal? price { get; set; }
            public decimal? price_regular { get; set; }
            public string tax { get; set; }
            public string tax_type { get; set; }
            public string require_shipping { get; set; }
            public GetProductByIdResult.VariantProperty[] variant_properties { get; set; }
            public GetVariantByIdResult.Variant[] variants { get; set; }
        }
    }
}
