/*
 * A storage from the storages list: integer id and title.
 */
namespace SellasistClient.REST.Types.Storages
{
    public class GetResult
    {
        public int id { get; set; }
        public string title { get; set; }
    }
}
