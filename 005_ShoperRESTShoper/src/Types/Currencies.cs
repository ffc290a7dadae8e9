/*
 * Currency reply types: a page of currencies, each with its currency_id and name.
 */
namespace ShoperREST.Shoper.Types
{
    public class Currencies
    {
        public class List
        {
            public int currency_id { get; set; }
            public string name { get; set; }
        }

        public class CurrenciesList : PagedList<List> { }
    }
}
