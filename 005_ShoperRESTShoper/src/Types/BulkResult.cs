using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    /// <summary>
    /// Reply of the bulk endpoint: errors is true when any item failed.
    /// </summary>
    public class BulkResult
    {
        public bool errors { get; set; }
        public IEnumerable<Item> items { get; set; } = new Item[0];

        public class Item
        {
            public string id { get; set; }
            public int code { get; set; }
            /// <summary>
            /// The sub-request's reply, e.g. the new id of an insert or an error object.
            /// </summary>
            public object body { get; set; }

            public bool HasError { get { return code < 200 || code >= 300; } }
        }
    }
}
