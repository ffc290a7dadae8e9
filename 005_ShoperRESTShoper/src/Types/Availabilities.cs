namespace ShoperREST.Shoper.Types
{
    public class Availabilities : PagedList<Availabilities.List>
    {
        /// <summary>
        /// Paged list of availabilities whose items declare no fields.
        /// </summary>
        public class List { }
    }
}
