/*
 * An order status from the statuses list: integer id and name.
 */
namespace SellasistClient.REST.Types.Statuses
{
    public class GetResult
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
