/*
 * Maps a Codarius variant: code, product name, tax category code, channel prices in cents, and
 * barcode. The weight is nullable and stays null when the shop sends none.
 */
namespace Codarius.Client.Types
{
    /// <summary>
    /// GET /api/v1/products/{code}/variants/{code}; also the variant of an order item.
    /// </summary>
    public class GetVariantResult
    {
        public long id { get; set; }
        public string code { get; set; }
        public string productName { get; set; }
        public TaxCategory taxCategory { get; set; }
        public ChannelPricings channelPricings { get; set; }
        public decimal? weight { get; set; }
        public string barcode { get; set; }

        public class TaxCategory
        {
            public string code { get; set; }
        }
    }
}
