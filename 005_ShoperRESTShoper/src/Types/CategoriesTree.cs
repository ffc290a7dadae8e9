using System.Collections.Generic;
using System.Linq;

namespace ShoperREST.Shoper.Types
{
    /// <summary>
    /// The categories-tree reply: a JSON array of {id, children}.
    /// </summary>
    public class CategoriesTree
    {
        public class CategoriesTreeItem
        {
            public int id { get; set; }
            public string name { get; set; }
            public int parent_id { get; set; }
            public List<CategoriesTreeItem> children { get; set; }
        }

        /// <summary>
        /// Lists every item of the tree, each parent before its children, and sets parent_id on
        /// the way down; top-level items get the given parent_id (0 for the root).
        /// </summary>
        public static IEnumerable<CategoriesTreeItem> Flatten(List<CategoriesTreeItem> items, int parent_id)
        {
            List<CategoriesTreeItem> result = new List<CategoriesTreeItem>();
            foreach (CategoriesTreeItem item in items ?? Enumerable.Empty<CategoriesTreeItem>())
            {
                item.parent_id = parent_id;
                result.Add(item);
                result.AddRange(Flatten(item.children, item.id));
            }
            return result;
        }
    }
}
