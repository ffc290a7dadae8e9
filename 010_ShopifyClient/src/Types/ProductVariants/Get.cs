/*
 * Holds the single-variant reply. price and weight are nullable, so a variant sent without them
 * reads as null, while a missing inventory_quantity or taxable falls back to 0 or false.
 */
namespace Shopify.Client.Types.ProductVariants
{
    /// <summary>
    /// Reply of variants/{id}.json.
    /// </summary>
    public class Get
    {
        public Variant variant { get; set; }

        public class Variant
        {
            public long product_id { get; set; }
            public string sku { get; set; }
            public string option1 { get; set; }
            public int inventory_quantity { get; set; }
            public decimal? price { get; set; }
            public bool taxable { get; set; }
            public decimal? weight { get; set; }
            public string barcode { get; set; }
        }
    }
}
