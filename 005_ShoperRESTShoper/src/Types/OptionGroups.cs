/*
 * Option-group list page; its items declare no properties.
 */
namespace ShoperREST.Shoper.Types
{
    public class OptionGroups
    {
        public class List { }

        public class OptionGroupsList : PagedList<List> { }
    }
}
