/*
 * Product-option list page; its items declare no properties.
 */
namespace ShoperREST.Shoper.Types
{
    public class ProductOptions
    {
        public class List { }

        public class ProductOptionsList : PagedList<List> { }
    }
}
