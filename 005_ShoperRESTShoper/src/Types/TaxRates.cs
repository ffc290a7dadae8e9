/*
 * Tax rate reply types: a page of rates, each with tax_id, name and a decimal value.
 */
namespace ShoperREST.Shoper.Types
{
    public class TaxRates
    {
        public class List
        {
            public int tax_id { get; set; }
            public decimal value { get; set; }
            public string name { get; set; }
        }

        public class TaxRatesList : PagedList<List> { }
    }
}
