/*
 * Payment method reply types: a page of payments, each with payment_id, name and per-locale
 * translations.
 */
namespace ShoperREST.Shoper.Types
{
    public class Payments
    {
        public class List : Translatable<Translation>
        {
            public int payment_id { get; set; }
            public string name { get; set; }
        }

        public class PaymentsList : PagedList<List> { }
    }
}
