/*
 * Order status reply types: a page of statuses, each with status_id and per-locale translations.
 */
namespace ShoperREST.Shoper.Types
{
    public class Statuses
    {
        public class List : Translatable<Translation>
        {
            public int status_id { get; set; }
        }

        public class StatusesList : PagedList<List> { }
    }
}
