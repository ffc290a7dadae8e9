/*
 * Shipping method page; shipping_id is kept as a string beside the per-locale translations.
 */
namespace ShoperREST.Shoper.Types
{
    public class ShippingMethods : PagedList<ShippingMethods.List>
    {
        public class List : Translatable<Translation>
        {
            public string shipping_id { get; set; }
        }
    }
}
