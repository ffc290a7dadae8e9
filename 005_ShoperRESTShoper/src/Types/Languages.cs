/*
 * Language reply types: a page of languages, each pairing its lang_id with a locale.
 */
namespace ShoperREST.Shoper.Types
{
    public class Languages
    {
        public class List
        {
            public int lang_id { get; set; }
            public string locale { get; set; }
        }

        public class LanguagesList : PagedList<List> { }
    }
}
