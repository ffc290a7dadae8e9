namespace Codarius.Client.Types
{
    /// <summary>
    /// GET /api/v1/taxons: a list of items; a taxon's code is its id written as text.
    /// </summary>
    public static class GetTaxonsResult
    {
        public class Item
        {
            public int id { get; set; }
            public string code { get; set; }
            public string name { get; set; }
            public Item parent { get; set; }
        }
    }
}
