/*
 * Producer list page; its items declare no properties.
 */
namespace ShoperREST.Shoper.Types
{
    public class Producers
    {
        public class List { }

        public class ProducersList : PagedList<List> { }
    }
}
