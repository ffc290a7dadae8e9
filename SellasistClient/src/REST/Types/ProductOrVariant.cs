namespace SellasistClient.REST.Types
{
    /// <summary>
    /// A product or variant found by symbol; parent_id is the product of a variant.
    /// </summary>
    public class ProductOrVariant
    {
        public enum Type { product, variant }

        public Type type { get; set; }
        public long id { get; set; }
        public long parent_id { get; set; }
    }
}
