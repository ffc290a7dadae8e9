namespace Codarius.Client.Types
{
    /// <summary>
    /// GET /api/v1/payment-methods: a list of items.
    /// </summary>
    public static class GetPaymentMethodsResult
    {
        public class Item
        {
            public string code { get; set; }
            public Translations translations { get; set; }
        }
    }
}
