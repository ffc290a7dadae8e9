/*
 * A category record; parent is null when the JSON gives none.
 */
namespace SellasistClient.REST.Types.Categories
{
    public class GetResult
    {
        public int id { get; set; }
        public int? parent { get; set; }
        public string title { get; set; }
    }
}
