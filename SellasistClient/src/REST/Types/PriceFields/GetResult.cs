namespace SellasistClient.REST.Types.PriceFields
{
    /// <summary>
    /// An additional product price field (GET /additional_price_fields).
    /// </summary>
    public class GetResult
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
