/*
 * Category record with a numeric id, a name and a numeric parent id.
 */
namespace Broker.BrokerTypes
{
    public class Category
    {
        public int id { get; set; }
        public string name { get; set; }
        public int parent_id { get; set; }
    }
}
