/*
 * Data shapes for Shoper attribute groups: one group's fields and a PagedList-based type for paged
 * list replies.
 */
namespace ShoperREST.Shoper.Types
{
    public class AttributeGroups
    {
        public class List
        {
            public int attribute_group_id { get; set; }
            public string name { get; set; }
            public int lang_id { get; set; }
            public int active { get; set; }
            public int filters { get; set; }
            public int[] categories { get; set; }
        }

        public class AttributeGroupsList : PagedList<List> { }
    }
}
