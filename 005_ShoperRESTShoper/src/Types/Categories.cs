/*
 * Category reply types: each item has its category_id and per-locale translations, and
 * CategoriesList is a page of them.
 */
namespace ShoperREST.Shoper.Types
{
    public class Categories
    {
        public class List : Translatable<Translation>
        {
            public int category_id { get; set; }
        }

        public class CategoriesList : PagedList<List> { }
    }
}
