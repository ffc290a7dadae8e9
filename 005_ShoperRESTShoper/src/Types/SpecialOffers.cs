/*
 * Special offers page; each offer maps only its promo_id.
 */
namespace ShoperREST.Shoper.Types
{
    public class SpecialOffers : PagedList<SpecialOffers.List>
    {
        public class List
        {
            public int promo_id { get; set; }
        }
    }
}
