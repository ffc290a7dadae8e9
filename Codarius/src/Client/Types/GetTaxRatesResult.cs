namespace Codarius.Client.Types
{
    /// <summary>
    /// GET /api/v1/tax-rates: a list of items.
    /// </summary>
    public static class GetTaxRatesResult
    {
        public class Item
        {
            public string code { get; set; }
            /// <summary>
            /// The rate as a fraction, 0.23 for 23%.
            /// </summary>
            public decimal amount { get; set; }
            public bool includedInPrice { get; set; }
        }
    }
}
