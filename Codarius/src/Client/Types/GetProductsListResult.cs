namespace Codarius.Client.Types
{
    /// <summary>
    /// GET /api/v1/products?page=N&amp;limit=M: one page of items.
    /// </summary>
    public static class GetProductsListResult
    {
        public class Item
        {
            public long id { get; set; }
            public string code { get; set; }
            public string name { get; set; }
        }
    }
}
