/*
 * Option-value list page; its items declare no properties.
 */
namespace ShoperREST.Shoper.Types
{
    public class OptionValues
    {
        public class List { }

        public class OptionValuesList : PagedList<List> { }
    }
}
