/*
 * A supplier from the suppliers list: integer id and name.
 */
namespace SellasistClient.REST.Types.Suppliers
{
    public class GetResult
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
