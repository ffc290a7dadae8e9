using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    /// <summary>
    /// One page of a Shoper list reply: {"list":[...],"pages":N}.
    /// </summary>
    public class PagedList<T>
    {
        public IEnumerable<T> list { get; set; } = new T[0];
        public int pages { get; set; }
    }
}
