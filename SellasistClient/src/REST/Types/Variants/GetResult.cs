/*
 * A variant from the paged variants list, linked by product_id to its product.
 */
namespace SellasistClient.REST.Types.Variants
{
    public class GetResult
    {
        public long id { get; set; }
        public long product_id { get; set; }
        public string symbol { get; set; }
        public string ean { get; set; }
    }
}
